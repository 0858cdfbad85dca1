/*
 * Pairs a settings enum value with a caption string, giving simple items for infill type, fiber
 * infill type, anisogrid rib placement and fiber print order choices.
 */
using Cyrinia.SettingsDB.Enums;

namespace Aura.Controls
{
    public class InfillTypeData
    {
        public InfillType InfillType { get; set; }
        public string InfillTypeCaption { get; set; }
    }

    public class FiberInfillTypeData
    {
        /// <summary>
        /// Named InfillType as in the class above, though its type is FiberInfillType.
        /// </summary>
        public FiberInfillType InfillType { get; set; }
        public string InfillTypeCaption { get; set; }
    }

    public class AnisogridRibPlacementData
    {
        public AnisogridRibPlacement AnisogridRibPlacement { get; set; }
        public string AnisogridRibPlacementCaption { get; set; }
    }

    public class FiberPrintOrderData
    {
        public FiberPrintOrder FiberPrintOrder { get; set; }
        public string FiberPrintOrderCaption { get; set; }
    }
}
