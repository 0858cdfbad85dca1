/*
 * Holds raft surface layer values behind IRaftSurfaceSettings. Most properties are get-only over
 * readonly fields, but SurfaceLayersCount and Speed also have setters, so only those two can
 * change after construction. It also keeps references typed as the global, raft middle and solid
 * infill settings.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Settings.Entities;
using Cyrinia.Settings.Entities.Infill;

namespace Cyrinia.Settings.PathTypeSettings.Raft
{
  [ExcludeFromCodeCoverage]
  public sealed class RaftSurfaceSettings : IRaftSurfaceSettings
  {
    private readonly IGlobalSettings globalSettings;
    private readonly IRaftMiddleSettings middleSettings;
    private readonly IInfillPlasticSolidSettings infillSolidSettings;
    /// <summary>
    /// Not readonly, because the SurfaceLayersCount setter writes it.
    /// </summary>
    private int surfaceLayersCount;
    private readonly int extrusionWidthUM;
    private readonly int lineSpacingUM;
    private readonly int thickness;
    /// <summary>
    /// Not readonly, for the same reason, because the Speed setter writes it.
    /// </summary>
    private double speed;
    private readonly double infillStartingAngle;
    private readonly double infillStepAngle;

    public int SurfaceLayersCount
    {
      get
      {
        return this.surfaceLayersCount;
      }
      // Stores the value as given with no range check, so zero or negative counts are kept.
      set
      {
        this.surfaceLayersCount = value;
      }
    }

    public int ExtrusionWidthUM
    {
      get
      {
        return this.extrusionWidthUM;
      }
    }

    public int LineSpacingUM
    {
      get
      {
        return this.lineSpacingUM;
      }
    }

    public int Thickness
    {
      get
      {
        return this.thickness;
      }
    }

    public double Speed
    {
      get
      {
        return this.speed;
      }
      set
      {
        this.speed = value;
      }
    }

    public double InfillStartingAngle
    {
      get
      {
        return this.infillStartingAngle;
      }
    }

    public double InfillStepAngle
    {
      get
      {
        return this.infillStepAngle;
      }
    }

    public RaftSurfaceSettings()
    {
    }
  }
}
