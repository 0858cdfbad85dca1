/*
 * Creates PrinterSettings objects from an isTemp flag, from a DataRow read from the database, or
 * as a copy of an existing instance.
 */
using System;
using System.Data;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Factory
{
    public class PrinterSettingsFactory : ISettingsFactory<PrinterSettings>
    {
        public PrinterSettings CreateSettings(bool isTemp)
        {
            return new PrinterSettings(isTemp);
        }

        /// <summary>
        /// This overload and the newParentGuid copy overload always throw a plain Exception; no
        /// parent-linked PrinterSettings can be made through this factory.
        /// </summary>
        public PrinterSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public PrinterSettings CreateSettings(DataRow row)
        {
            return new PrinterSettings(row);
        }

        public PrinterSettings CreateSettings(PrinterSettings settings)
        {
            return new PrinterSettings(settings);
        }

        public PrinterSettings CreateSettings(PrinterSettings settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
