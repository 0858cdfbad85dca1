/*
 * Supplies RecentProject objects to StoreFactory's recentProject store. Only the DataRow overload
 * works, passing the row to the RecentProject constructor. Every creation path that takes a temp
 * flag, a parent GUID or a source object throws a plain Exception.
 */
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class RecentlyProjectsFactory : ISettingsFactory<RecentProject>
    {
        public RecentProject CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public RecentProject CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public RecentProject CreateSettings(DataRow row)
        {
            return new RecentProject(row);
        }

        public RecentProject CreateSettings(RecentProject settings)
        {
            throw new Exception();
        }

        public RecentProject CreateSettings(RecentProject settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
