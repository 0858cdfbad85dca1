/*
 * Rebuilds ProjectInfo objects from DataRow values through the type's constructor. This is the
 * only overload that produces an object; creating a new ProjectInfo, parenting one or copying one
 * through this factory throws a plain Exception.
 */
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class ProjectInfoFactory : ISettingsFactory<ProjectInfo>
    {
        public ProjectInfo CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public ProjectInfo CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public ProjectInfo CreateSettings(DataRow row)
        {
            return new ProjectInfo(row);
        }

        public ProjectInfo CreateSettings(ProjectInfo settings)
        {
            throw new Exception();
        }

        public ProjectInfo CreateSettings(ProjectInfo settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
