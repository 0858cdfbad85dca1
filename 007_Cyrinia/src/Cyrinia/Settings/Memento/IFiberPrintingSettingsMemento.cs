/*
 * Declares the FiberPrintOrder choices and the fiber printing overrides: extrusion multiplier,
 * z-hop after cut, three groups of speeds, arc limits, start, slow and tension lengths, plastic
 * after cut, and print order, each as a nullable settable value with a non-nullable True getter,
 * plus SetDefault.
 */
using System.ComponentModel;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// Members are 0, 1 and 2 in declaration order, so inserting or reordering them changes the numbers
/// of the existing ones.
/// </summary>
public enum FiberPrintOrder
{
    FiberFirst,
    FiberLast,
    FiberBeforeInset0
};

public interface IFiberPrintingSettingsMemento : INotifyPropertyChanged
{
    double? ExtrusionMultiplierP { get; set; }
    double TrueExtrusionMultiplierP { get;}
        
    bool? DoZHopAfterCut { get; set; }
    bool TrueDoZHopAfterCut { get; }

    /// <summary>
    /// Speeds come in three phases, start, normal and finish, each with a max, a min and a min
    /// limit; nothing here enforces min below max or any order between the phases.
    /// </summary>
    int? StartMaxSpeed { get; set; }
    int TrueStartMaxSpeed { get; }
        
    int? StartMinSpeed { get; set; }
    int TrueStartMinSpeed { get; }
        
    int? StartMinLimitSpeed { get; set; }
    int TrueStartMinLimitSpeed { get; }
        
    int? NormalMaxSpeed { get; set; }
    int TrueNormalMaxSpeed { get; }
        
    int? NormalMinSpeed { get; set; }
    int TrueNormalMinSpeed { get; }
        
    int? NormalMinLimitSpeed { get; set; }
    int TrueNormalMinLimitSpeed { get; }

    /// <summary>
    /// The finish group lists its min before its max, unlike the start and normal groups;
    /// declaration order has no effect on what the properties hold.
    /// </summary>
    int? FinishMinSpeed { get; set; }
    int TrueFinishMinSpeed { get; }
        
    int? FinishMaxSpeed { get; set; }
    int TrueFinishMaxSpeed { get; }
        
    int? FinishMinLimitSpeed { get; set; }
    int TrueFinishMinLimitSpeed { get; }
        
    /// <summary>
    /// MinRadius and MaxArcSegmentLength are doubles, and the interface fixes no units or ranges
    /// for them.
    /// </summary>
    double? MinRadius { get; set; }
    double TrueMinRadius { get; }
        
    double? MaxArcSegmentLength { get; set; }
    double TrueMaxArcSegmentLength { get; }
        
    /// <summary>
    /// StartLength, SlowLength and TensionLength are independent pairs, each with its own True
    /// value.
    /// </summary>
    double? StartLength { get; set; }
    double TrueStartLength { get; }
        
    double? SlowLength { get; set; }
    double TrueSlowLength { get; }
        
    double? TensionLength { get; set; }
    double TrueTensionLength { get; }
        
    double? PlasticAfterCutCoeff { get; set; }
    double TruePlasticAfterCutCoeff { get; }
        
    /// <summary>
    /// The property is named after the enum type it holds, and it can also be null, whereas its
    /// True form always holds a FiberPrintOrder value.
    /// </summary>
    FiberPrintOrder? FiberPrintOrder { get; set; }
    FiberPrintOrder TrueFiberPrintOrder { get; }
        
    void SetDefault();
}
