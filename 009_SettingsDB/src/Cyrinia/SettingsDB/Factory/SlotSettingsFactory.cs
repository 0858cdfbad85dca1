/*
 * Creates SlotSettings through the matching constructor in three ways: under a parent GUID with a
 * temp flag, from a DataRow, or as a copy moved to another parent GUID. The parentless and
 * same-parent copy overloads throw. StoreFactory passes this factory to its slot store.
 */
using Cyrinia.SettingsDB.Settings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class SlotSettingsFactory : ISettingsFactory<SlotSettings>
    {
        public SlotSettings CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public SlotSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            return new SlotSettings(parentGuid, isTemp);
        }

        public SlotSettings CreateSettings(DataRow row)
        {
            return new SlotSettings(row);
        }

        public SlotSettings CreateSettings(SlotSettings settings)
        {
            throw new Exception();
        }

        public SlotSettings CreateSettings(SlotSettings settings, Guid newParentGuid)
        {
            return new SlotSettings(settings, newParentGuid);
        }
    }
}
