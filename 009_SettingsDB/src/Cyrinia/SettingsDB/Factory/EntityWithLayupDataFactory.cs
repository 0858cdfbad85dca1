/*
 * Builds EntityWithLayupData objects through the ISettingsFactory contract. Only the DataRow
 * overload returns an object, and it does so by handing the row to the type's own constructor.
 * Every other overload throws a plain Exception.
 */
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class EntityWithLayupDataFactory : ISettingsFactory<EntityWithLayupData>
    {
        public EntityWithLayupData CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public EntityWithLayupData CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public EntityWithLayupData CreateSettings(DataRow row)
        {
            // Any reading or checking of the row happens in the EntityWithLayupData constructor,
            // not here.
            return new EntityWithLayupData(row);
        }

        public EntityWithLayupData CreateSettings(EntityWithLayupData settings)
        {
            throw new Exception();
        }

        public EntityWithLayupData CreateSettings(EntityWithLayupData settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
