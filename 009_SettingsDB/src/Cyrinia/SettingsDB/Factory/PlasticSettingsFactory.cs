/*
 * Creates PlasticSettings objects from an isTemp flag, from a DataRow, or as a copy of another
 * instance, in the shape ISettingsFactory requires.
 */
using System;
using System.Data;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Factory
{
    public class PlasticSettingsFactory : ISettingsFactory<PlasticSettings>
    {
        public PlasticSettings CreateSettings(bool isTemp)
        {
            return new PlasticSettings(isTemp);
        }

        /// <summary>
        /// Both overloads that take a parent Guid always throw a plain Exception, so callers can
        /// use only the isTemp, DataRow and copy forms.
        /// </summary>
        public PlasticSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public PlasticSettings CreateSettings(DataRow row)
        {
            return new PlasticSettings(row);
        }

        public PlasticSettings CreateSettings(PlasticSettings settings)
        {
            return new PlasticSettings(settings);
        }

        public PlasticSettings CreateSettings(PlasticSettings settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
