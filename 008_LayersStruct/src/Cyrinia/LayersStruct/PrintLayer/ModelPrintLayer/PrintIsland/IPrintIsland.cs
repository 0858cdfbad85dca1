/*
 * Describes one print island as a bundle of settable component lists, two outline queries that
 * return Clipper polygon sets, and three yes/no checks. Every component type listed here offers a
 * method that takes a Clipper polygon set and returns its own type.
 */
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
public interface IPrintIsland
{
    List<List<IntPoint>> GetOuter();
    List<List<IntPoint>> GetFullIsland();

    List<IInset0Plastic> Insets0Plastic { get; set; }
    List<IMicroInfill> MicroInfill { get; set; }
    List<IOverhangMicroInfill> OverhangMicroInfill { get; set; }
    List<IOverhangSolidInfill> OverhangSolidInfill { get; set; }
    List<IInsetXPlastic> InsetsXPlastic { get; set; }
    List<IInsetXFiber> InsetsXFiber { get; set; }
    List<ISolidInfill> SolidInfills { get; set; }
    /// <summary>
    /// Uses the same IMicroInfill type as MicroInfill, so an item's role depends only on which of
    /// the two lists holds it.
    /// </summary>
    List<IMicroInfill> SolidMicroInfills { get; set; }
    List<ICellularInfill> CellularInfills { get; set; }
    List<IFiberInfill> FiberInfill { get; set; }


    bool IsEmpty();
    bool HasReinforcedInsets();
    bool HasReinforcedInfills();

}
