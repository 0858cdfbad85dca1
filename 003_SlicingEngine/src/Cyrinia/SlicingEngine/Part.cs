/*
 * Holds a named part's mesh with its layup rules and mask parts, plus flags saying whether layup
 * and mask data are enabled.
 */
using Cyrinia.SettingsDB.Settings;
using Cyrinia.Slicer;

namespace Cyrinia.SlicingEngine
{
    public class Part
    {
        public string PartName { get; set; } = null!;
        public Mesh Mesh { get; set; } = null!;

        public List<LayupRule> LayupRules { get; set; } = null!;
        public List<MaskPart> MaskData { get; set; } = null!;
        public bool EnableLayupData { get; set; }
        public bool EnableMaskData { get; set; }
    }
}
