/*
 * A mask mesh with its priority and the rule that supplies its mask type.
 */
using Cyrinia.SettingsDB.Settings;
using Cyrinia.Slicer;

namespace Cyrinia.SlicingEngine
{
    public class MaskPart
    {
        public Mesh Mesh { get; set; } = null!;
        public int Priority { get; set; }
        public MaskRule MaskRule { get; set; } = null!;
    }
}
