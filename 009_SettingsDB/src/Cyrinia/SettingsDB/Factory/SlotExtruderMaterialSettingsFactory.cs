/*
 * Creates SlotExtruderMaterialSetting objects under a parent GUID with a temp flag, from a
 * DataRow, or as a copy placed under a different parent GUID. Each path calls the matching
 * constructor. The parentless overload and the plain copy overload throw. StoreFactory passes this
 * factory to its slotExtruderMaterial store.
 */
using Cyrinia.SettingsDB.Settings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class SlotExtruderMaterialSettingsFactory : ISettingsFactory<SlotExtruderMaterialSetting>
    {
        public SlotExtruderMaterialSetting CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        /// <summary>
        /// The temp flag goes straight to the constructor, and this factory does not check the
        /// parent GUID.
        /// </summary>
        public SlotExtruderMaterialSetting CreateSettings(Guid parentGuid, bool isTemp)
        {
            return new SlotExtruderMaterialSetting(parentGuid, isTemp);
        }

        public SlotExtruderMaterialSetting CreateSettings(DataRow row)
        {
            return new SlotExtruderMaterialSetting(row);
        }

        public SlotExtruderMaterialSetting CreateSettings(SlotExtruderMaterialSetting settings)
        {
            throw new Exception();
        }

        public SlotExtruderMaterialSetting CreateSettings(SlotExtruderMaterialSetting settings, Guid newParentGuid)
        {
            return new SlotExtruderMaterialSetting(settings, newParentGuid);
        }
    }
}
