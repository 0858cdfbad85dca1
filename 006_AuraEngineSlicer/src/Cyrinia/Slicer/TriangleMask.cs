using System.Diagnostics.CodeAnalysis;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.Slicer
{
    /// <summary>
    /// Mask or model, entities with layup rules or priority
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TriangleMask : TriangleEntity, ITriangleMask
    {
        private int _priority;
        private MaskRule _maskRule;

        public int Priority { get => _priority; set => _priority = value; }
        public MaskRule MaskRule { get => _maskRule; set => _maskRule = value; }

        /// <summary>
        /// Only names the entity; Priority and MaskRule keep their default values until set.
        /// </summary>
        public TriangleMask(string name) : base(name)
        {
        }
    }
}
