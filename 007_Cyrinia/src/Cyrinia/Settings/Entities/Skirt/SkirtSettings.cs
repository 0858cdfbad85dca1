/*
 * Resolves skirt parameters for one extruder from a session. Speed, distance and first-layer
 * thickness are always read. If skirt generation is off, the constructor returns early and leaves
 * the profiles, brim data, extrusion width and loops unset. Otherwise it finds the extruder and
 * material profiles by extruder id and sets EWUM. The EWUM setter recalculates filament per
 * millimeter through the extrusion calculator, so both profiles must be assigned before that step.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Cyrinia.Settings.Entities.Skirt;
public class SkirtSettings : ISkirtSettings
{
  private readonly bool _generateSkirt;
  public bool GenerateSkirt => _generateSkirt;
  public double ExtrusionFilamentPerMM { get; private set; }
  private int _ewUM;
  public int EWUM
  {
    get => _ewUM;
    private set
    {
      // Equal values skip the recalculation, and the field starts at 0, so a calculated width of 0
      // leaves ExtrusionFilamentPerMM at its default of 0.
      if (_ewUM == value) return;
      _ewUM = value;
      CalculateExtrusionFilamentPerMM();
    }
  }
  public int Speed { get; private set; }
  public double Distance { get; private set; }
  public int DistanceUM => (int)(Distance * Constants.Standards.MillimeterToMicrometerMultiplicator);
  [ExcludeFromCodeCoverage]
  public int Loops { get; set; }
  public IExtruderP Extruder { get; private set; }

  private readonly int flThicknessUM;
  private readonly IExtruderPMemento extruderPProfile;
  private readonly IMaterialPMemento materialPProfile;
  private readonly IExtrusionCalculator extrusionCalculator;
  private readonly IBrimSettingsMemento brimProfile;
  private readonly bool generateBrim;
  private readonly ISessionMemento session;

  public SkirtSettings(ISessionMemento session, IExtruderP extruder, IExtrusionCalculator calculator)
  {
    this.session = session;
    extrusionCalculator = calculator;
    _generateSkirt = session.Profile.GlobalVariableSettingsMemento.TrueGenerateSkirt;
    Speed = session.Profile.GlobalSettingsMemento.TrueFLSpeed;
    flThicknessUM = session.Profile.GlobalSettingsMemento.TrueFLThickness.ToUM();
    Distance = session.Profile.SkirtSettingsMemento.TrueDistance;
    Extruder = extruder;
    if (!GenerateSkirt) return;

    brimProfile = session.Profile.BrimSettingsMemento;
    generateBrim = session.Profile.GlobalVariableSettingsMemento.TrueGenerateBrim;
    // SingleOrDefault throws if more than one extruder profile has this id; with no match the
    // field stays null and CalculateEWUM dereferences it.
    extruderPProfile = session.Printer.ExtrudersP.SingleOrDefault(p => p.TrueExtruderIndex == Extruder.Id);
    // Takes the first material entry whose Index matches the extruder id and ignores any later
    // duplicates; with no match, materialPProfile ends up null.
    var xmaterialP = session.ExtrudersPMaterials.FirstOrDefault(m => m.Index == extruder.Id);
    materialPProfile = xmaterialP == null ? null : xmaterialP.Material;
    // This must come after both profiles are set, because assigning EWUM triggers
    // CalculateExtrusionFilamentPerMM, which reads the material profile.
    CalculateEWUM();
    Loops = session.Profile.SkirtSettingsMemento.TrueLoops;
  }
  private void CalculateEWUM()
  {
    EWUM = extrusionCalculator.GetEWPlasticUM(1.35, extruderPProfile.TrueNozzleDiameter.ToUM());
  }
  private void CalculateExtrusionFilamentPerMM()
  {
    // The effective multiplier is material times skirt, for example 0.95 × 1.1 = 1.045, and the
    // first-layer thickness serves as the layer height.
    ExtrusionFilamentPerMM = extrusionCalculator.GetExtrusionPlasticPerMMPlasticExtruder(EWUM, materialPProfile.TrueExtrusionMultiplierP * session.Profile.SkirtSettingsMemento.TrueExtrusionMultiplierP, materialPProfile.TrueFilamentDiameter.ToUM(), flThicknessUM);
  }
}
