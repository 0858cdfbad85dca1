/*
 * Read-only view of a profile's computed print parameters. Each path kind (brim, skirt, infill,
 * insets, support) exposes an EW in UM and filament PerMM amounts, and many also have FL variants
 * next to the regular ones. The interface declares only getters and methods, so code that holds it
 * can read these values but cannot change them.
 */
namespace Cyrinia.SettingsDB.Models;

public interface IProfilePP
{
    int BrimEWUM { get; }

    double BrimExtrusionFilamentPerMM { get; }

    int InfillPCellularEWUM { get; }

    double InfillPCellularExtrusionFilamentPerMM { get; }

    double InfillPCellularExtrusionFilamentPerMMFL { get; }

    int InfillPSolidEWUM { get; }

    int InfillPSolidEWUMFL { get; }

    double InfillPSolidExtrusionFilamentPerMM { get; }

    double InfillPSolidExtrusionFilamentPerMMFL { get; }

    int InfillFCellularEWUM { get; }

    double InfillFCellularExtrusionFilamentPerMM { get; }

    double InfillFCellularExtrusionFilamentPerMMFL { get; }

    /// <summary>
    /// Fiber amounts appear only on the InfillFCellular, InfillFSolid and InsetXF paths.
    /// </summary>
    double InfillFCellularExtrusionFiberPerMM{ get; }

    int InfillFSolidEWUM { get; }

    double InfillFSolidExtrusionFilamentPerMM { get; }

    double InfillFSolidExtrusionFilamentPerMMFL { get; }

    double InfillFSolidExtrusionFiberPerMM { get; }

    int Inset0EWUM { get; }

    int Inset0EWUMFL { get; }

    double Inset0ExtrusionFilamentPerMM { get; }

    /// <summary>
    /// NoSolid amounts exist only for the Inset0 and InsetXP FL filament values.
    /// </summary>
    double Inset0ExtrusionFilamentNoSolidPerMMFL { get; }

    double Inset0ExtrusionFilamentPerMMFL { get; }

    int InsetXFEWUM { get; }

    double InsetXFExtrusionFilamentPerMM { get; }

    double InsetXFExtrusionFilamentPerMMFL { get; }

    double InsetXFExtrusionFiberPerMM { get; }

    int InsetXPEWUM { get; }

    int InsetXPEWUMFL { get; }

    double InsetXPExtrusionFilamentPerMM { get; }

    double InsetXPExtrusionFilamentPerMMFL { get; }

    double InsetXPExtrusionFilamentNoSolidPerMMFL { get; }

    int SkirtEWUM { get; }

    double SkirtExtrusionFilamentPerMM { get; }

    int SelfSupportDistanceUM { get; }

    /// <summary>
    /// Support splits its EW into Regular and Interface values, and its filament amounts into Thin,
    /// Thick and Interface values.
    /// </summary>
    int SupportEWUMRegular { get; }

    int SupportEWUMInterface { get; }

    int SupportEWUMFL { get; }

    double SupportExtrusionFilamentThinPerMM { get; }

    double SupportExtrusionFilamentThickPerMM { get; }

    double SupportExtrusionFilamentInterfacePerMM { get; }

    double SupportExtrusionFilamentPerMMFL { get; }

    /// <summary>
    /// This member and the next are the only ones that take a layer index, so the Inset0 and InsetX
    /// plastic EW can vary from layer to layer.
    /// </summary>
    int GetEWUMInset0(int layerIndex);

    int GetInsetXPlasticEWUM(int layerIndex);
}
