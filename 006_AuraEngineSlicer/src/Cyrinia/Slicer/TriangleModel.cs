/*
 * Stores a named triangle entity's layup and mask switches with their rule and mask lists, and
 * picks the layup rule covering a given height from an array whose order the caller sets.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.Slicer
{
    /// <summary>Mask or model, entities with layup rules or a priority</summary>
    [ExcludeFromCodeCoverage]
    public class TriangleModel : TriangleEntity, ITriangleModel
    {
        private bool _enableLayupData;
        private bool _enableMaskData;
        private List<LayupRule> _layupRules;
        private List<ITriangleMask> _masks;

        public bool EnableLayupData { get => _enableLayupData; set => _enableLayupData = value; }
        public bool EnableMaskData { get => _enableMaskData; set => _enableMaskData = value; }
        public List<LayupRule> LayupRules { get => _layupRules; set => _layupRules = value; }
        public List<ITriangleMask> Masks { get => _masks; set => _masks = value; }

        public TriangleModel(string name) : base(name)
        {
        }

        /// <summary>
        /// Scans byPriority in order and returns the first rule whose inclusive range contains z,
        /// so earlier entries win overlaps; with [0,100] then [50,200], z=75 returns the first. The
        /// LayupRules list is not read here.
        /// </summary>
        public LayupRule GetLayerRuleInZ(double z, LayupRule[] byPriority)
        {
            // Disabled layup data or a missing array yields null without scanning.
            if (!EnableLayupData || byPriority == null)
                return null;

            foreach (var rule in byPriority)
            {
                if (rule.StartHeightUM <= z && z <= rule.EndHeightUM)
                    return rule;
            }

            // Reached when no range holds z or the array is empty.
            return null;
        }
    }
}
