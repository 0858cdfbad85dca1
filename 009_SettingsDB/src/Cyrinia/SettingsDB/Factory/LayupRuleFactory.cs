/*
 * Builds LayupRule objects either from a DataRow or as a copy of an existing rule, using the
 * matching constructor. Both overloads that take a parent GUID throw, as does the parentless one,
 * so this factory never attaches a rule to a parent.
 */
using Cyrinia.SettingsDB.Settings;
using System;
using System.Data;

namespace Cyrinia.SettingsDB.Factory
{
    public class LayupRuleFactory : ISettingsFactory<LayupRule>
    {
        public LayupRule CreateSettings(bool isTemp)
        {
            throw new Exception();
        }

        public LayupRule CreateSettings(Guid parentGuid, bool isTemp)
        {
            throw new Exception();
        }

        public LayupRule CreateSettings(DataRow row)
        {
            return new LayupRule(row);
        }

        /// <summary>
        /// Unlike the settings factories, this copy keeps no new parent, because the constructor
        /// gets only the source rule.
        /// </summary>
        public LayupRule CreateSettings(LayupRule settings)
        {
            return new LayupRule(settings);
        }

        public LayupRule CreateSettings(LayupRule settings, Guid newParentGuid)
        {
            throw new Exception();
        }
    }
}
