/*
 * Groups everything printed through one slot: the slicing type, the extruder and the materials it
 * used. Newtonsoft rebuilds it through the marked constructor.
 */
using Cyrinia.Aura.Models.Enums;
using Newtonsoft.Json;

namespace Cyrinia.Aura.Models.Entities.PrintData;

public class SlotPrintData
{
    public SlotSlicingType Type { get; private set; }

    public ExtruderPrintData Extruder { get; private set; }

    public List<MaterialPrintData> Materials { get; private set; }

    [JsonConstructor]
    public SlotPrintData(SlotSlicingType type, ExtruderPrintData extruder, List<MaterialPrintData> materials)
    {
        Type = type;

        Extruder = extruder;

        // The list is stored by reference, not copied, so changes the caller makes later show up
        // here.
        Materials = materials;
    }
}
