/*
 * Creates ExtruderCSettings in three ways: a new object under a parent GUID and temp flag, one
 * rebuilt from a DataRow, or a copy moved under another parent GUID. Each calls the matching
 * constructor. The parentless overload and the same-parent copy overload throw. StoreFactory
 * passes this factory to its extruderC store.
 */
using Cyrinia.SettingsDB.Settings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class ExtruderCSettingsFactory : ISettingsFactory<ExtruderCSettings>
    {
        public ExtruderCSettings CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public ExtruderCSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            return new ExtruderCSettings(parentGuid, isTemp);
        }

        public ExtruderCSettings CreateSettings(DataRow row)
        {
            return new ExtruderCSettings(row);
        }

        public ExtruderCSettings CreateSettings(ExtruderCSettings settings)
        {
            throw new Exception();
        }

        /// <summary>
        /// The copy always receives the new parent GUID. No overload here copies an object while
        /// keeping its old parent.
        /// </summary>
        public ExtruderCSettings CreateSettings(ExtruderCSettings settings, Guid newParentGuid)
        {
            return new ExtruderCSettings(settings, newParentGuid);
        }
    }
}
