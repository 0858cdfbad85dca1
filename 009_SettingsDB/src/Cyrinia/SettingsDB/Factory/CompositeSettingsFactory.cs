/*
 * Creates CompositeSettings objects for a database adapter: new ones from the isTemp flag, ones
 * loaded from a DataRow, and copies of an existing instance.
 */
using System;
using System.Data;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Factory
{
    public class CompositeSettingsFactory : ISettingsFactory<CompositeSettings>
    {
        public CompositeSettings CreateSettings(bool isTemp)
        {
            return new CompositeSettings(isTemp);
        }

        /// <summary>
        /// This overload and the one taking newParentGuid always throw a plain Exception, so only
        /// the three overloads without a Guid produce objects.
        /// </summary>
        public CompositeSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public CompositeSettings CreateSettings(DataRow row)
        {
            return new CompositeSettings(row);
        }

        public CompositeSettings CreateSettings(CompositeSettings settings)
        {
            return new CompositeSettings(settings);
        }

        public CompositeSettings CreateSettings(CompositeSettings settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
