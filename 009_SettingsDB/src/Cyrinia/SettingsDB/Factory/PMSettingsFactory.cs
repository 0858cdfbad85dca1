/*
 * Builds PMSettings from a DataRow or as a copy moved under a new parent GUID. The fresh-object
 * overloads and the plain copy overload throw. StoreFactory passes this factory to its pm store,
 * so the store gets only these two working creation paths.
 */
using Cyrinia.SettingsDB.Settings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class PMSettingsFactory : ISettingsFactory<PMSettings>
    {
        public PMSettings CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public PMSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public PMSettings CreateSettings(DataRow row)
        {
            return new PMSettings(row);
        }

        public PMSettings CreateSettings(PMSettings settings)
        {
            throw new Exception();
        }

        public PMSettings CreateSettings(PMSettings settings, Guid newParentGuid)
        {
            return new PMSettings(settings, newParentGuid);
        }
    }
}
