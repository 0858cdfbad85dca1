/*
 * Creates ExtruderPSettings under a parent GUID, from a DataRow, or as a copy moved under another
 * parent, using the matching constructor each time. The parentless and same-parent copy overloads
 * throw. StoreFactory passes this factory to its extruderP store.
 */
using Cyrinia.SettingsDB.Settings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class ExtruderPSettingsFactory : ISettingsFactory<ExtruderPSettings>
    {
        public ExtruderPSettings CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public ExtruderPSettings CreateSettings(Guid parentGuid, bool isTemp)
        {
            return new ExtruderPSettings(parentGuid, isTemp);
        }

        public ExtruderPSettings CreateSettings(DataRow row)
        {
            return new ExtruderPSettings(row);
        }

        public ExtruderPSettings CreateSettings(ExtruderPSettings settings)
        {
            throw new Exception();
        }

        /// <summary>
        /// Re-parenting is the only copy path that works; the single-argument copy overload throws.
        /// </summary>
        public ExtruderPSettings CreateSettings(ExtruderPSettings settings, Guid newParentGuid)
        {
            return new ExtruderPSettings(settings, newParentGuid);
        }
    }
}
