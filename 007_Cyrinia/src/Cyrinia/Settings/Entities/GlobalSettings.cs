/*
 * Holds global print settings copied once from the session profile's mementos when constructed.
 * Most values come from GlobalSettingsMemento and one from GlobalVariableSettingsMemento. The
 * micrometre properties are recomputed on every read from their millimetre values. Only the z-hop
 * and avoid-crossing flags can be changed after construction.
 */
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Entities;
public class GlobalSettings : IGlobalSettings
{
  public double FLEWCoeffToNormal { get; private set; }
  public double FLThickness { get; private set; }
  /// <summary>
  /// The int cast truncates toward zero, so a product of 199.9 gives 199. FiberFLThicknessUM and
  /// MacroLayerHeightUM round the same way.
  /// </summary>
  public int FLThicknessUM => (int)(FLThickness * Constants.Standards.MillimeterToMicrometerMultiplicator);
  public int FLSpeed { get; private set; }
  public double FiberFLEWCoeffToNormal { get; private set; }
  public double FiberFLThickness { get; private set; }
  public int FiberFLThicknessUM => (int)(FiberFLThickness * Constants.Standards.MillimeterToMicrometerMultiplicator);
  public double FiberFLSpeedCoeff { get; private set; }
  public double MacroLayerHeight { get; private set; }
  public int MacroLayerHeightUM => (int)(MacroLayerHeight * Constants.Standards.MillimeterToMicrometerMultiplicator);
  public double TrimGapRatio { get; private set; }

  /// <summary>
  /// This flag and DoAvoidCrossingPerimeters have public setters, so any holder of this object can
  /// change them and later readers see the new value.
  /// </summary>
  public bool DoZHopWhenRetract { get; set; }
  public bool DoAvoidCrossingPerimeters { get; set; }
  public bool GenerateWipeTower { get; private set; }
  public bool DoRetractOnlyWhenCrossingPerimeters { get; private set; }
  public bool DoRetractOnLayerChange { get; private set; }
  public bool DoCoastBeforeRetract { get; private set; }
  public bool DoWipeNozzle { get; private set; }
  public double MinLayerTimeForSlowing { get; private set; }

  /// <summary>
  /// Every value is copied here, so later changes to the mementos do not reach this object. A null
  /// session throws NullReferenceException.
  /// </summary>
  public GlobalSettings(ISessionMemento session)
  {
    FLEWCoeffToNormal = session.Profile.GlobalSettingsMemento.TrueFLEWCoeffToNormal;
    FLThickness = session.Profile.GlobalSettingsMemento.TrueFLThickness;
    FLSpeed = session.Profile.GlobalSettingsMemento.TrueFLSpeed;
    FiberFLEWCoeffToNormal = session.Profile.GlobalSettingsMemento.TrueFiberFLEWCoeffToNormal;
    FiberFLThickness = session.Profile.GlobalSettingsMemento.TrueFiberFLThickness;
    FiberFLSpeedCoeff = session.Profile.GlobalSettingsMemento.TrueFiberFLSpeedCoeff;
    DoRetractOnLayerChange = session.Profile.GlobalSettingsMemento.TrueDoRetractOnLayerChange;
    // This is the only value read from GlobalVariableSettingsMemento rather than
    // GlobalSettingsMemento.
    GenerateWipeTower = session.Profile.GlobalVariableSettingsMemento.TrueGenerateWipeTower;
    MacroLayerHeight = session.Profile.GlobalSettingsMemento.TrueMacroLayerHeight;
    DoWipeNozzle = session.Profile.GlobalSettingsMemento.TrueDoWipeNozzle;

    DoAvoidCrossingPerimeters = session.Profile.GlobalSettingsMemento.TrueDoAvoidCrossingPerimeters;
    DoRetractOnlyWhenCrossingPerimeters = session.Profile.GlobalSettingsMemento.TrueDoRetractOnlyWhenCrossingPerimeters;
    // Source and target names differ here and at DoCoastBeforeRetract, which reads
    // TrueDoCoastAtEnd.
    DoZHopWhenRetract = session.Profile.GlobalSettingsMemento.TrueDoZHop;
    TrimGapRatio = session.Profile.GlobalSettingsMemento.TrueTrimGapRatio;
    MinLayerTimeForSlowing = session.Profile.GlobalSettingsMemento.TrueMinLayerTimeForSlowing;
    DoCoastBeforeRetract = session.Profile.GlobalSettingsMemento.TrueDoCoastAtEnd;
  }
}
