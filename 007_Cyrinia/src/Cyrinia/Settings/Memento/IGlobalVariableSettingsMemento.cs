/*
 * Variable global overrides as nullable settable values with non-nullable True getters: top and
 * bottom solid infill counts, brim, skirt, support and wipe tower switches, wipe tower position,
 * size and loop counts, plus a get-only wipe tower speed and SetDefault.
 */
using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

public interface IGlobalVariableSettingsMemento : INotifyPropertyChanged
{
    /// <summary>
    /// The two nullable counts come before both of their True getters, while the other members in
    /// this interface keep each pair adjacent.
    /// </summary>
    int? InfillSTopLayerCount { get; set; }
    int? InfillSBottomLayerCount { get; set; }

    int TrueInfillSTopLayerCount { get; }
    int TrueInfillSBottomLayerCount { get; }

    bool? GenerateBrim { get; set; }
    bool TrueGenerateBrim { get; }

    bool? GenerateSkirt { get; set; }
    bool TrueGenerateSkirt { get; }

    bool? GenerateSupport { get; set; }
    bool TrueGenerateSupport { get; }

    bool? GenerateWipeTower { get; set; }
    bool TrueGenerateWipeTower { get; }

    /// <summary>
    /// WipeTowerPrintSpeed is get-only and non-nullable, so it cannot be overridden through this
    /// interface.
    /// </summary>
    int WipeTowerPrintSpeed { get; }

    /// <summary>
    /// Wipe tower position, width and length are doubles, and the interface fixes no units for
    /// them.
    /// </summary>
    double? WipeTowerPosX { get; set; }
    double TrueWipeTowerPosX { get; }

    double? WipeTowerPosY { get; set; }
    double TrueWipeTowerPosY { get; }

    double? WipeTowerWidth { get; set; }
    double TrueWipeTowerWidth { get; }

    double? WipeTowerLength { get; set; }
    double TrueWipeTowerLength { get; }

    int? WTLoopsCount { get; set; }
    int TrueWTLoopsCount { get; }

    /// <summary>
    /// The True getter for WTBrimLoopsCount is named TrueBrimWTLoopsCount, so a rename must look
    /// for both names.
    /// </summary>
    int? WTBrimLoopsCount { get; set; }
    int TrueBrimWTLoopsCount { get; }

    void SetDefault();
        
}
