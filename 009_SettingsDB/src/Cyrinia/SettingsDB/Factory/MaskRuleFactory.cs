/*
 * Turns a DataRow into a MaskRule through the type's own constructor. That is the only overload
 * that returns a value. The new, parented and copy overloads all throw a plain Exception, so
 * MaskRule objects come only from stored rows.
 */
using Cyrinia.SettingsDB.Settings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class MaskRuleFactory : ISettingsFactory<MaskRule>
    {
        public MaskRule CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public MaskRule CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public MaskRule CreateSettings(DataRow row)
        {
            return new MaskRule(row);
        }

        public MaskRule CreateSettings(MaskRule settings)
        {
            throw new Exception();
        }

        public MaskRule CreateSettings(MaskRule settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
