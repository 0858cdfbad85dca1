/*
 * Exposes raft middle layer values through IRaftMiddleSettings as get-only properties over
 * readonly fields, so callers can read them but not change them after construction.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Settings.Entities;

namespace Cyrinia.Settings.PathTypeSettings.Raft
{
  [ExcludeFromCodeCoverage]
  public sealed class RaftMiddleSettings : IRaftMiddleSettings
  {
    private readonly IGlobalSettings globalSettings;
    private readonly int extrusionWidthUM;
    private readonly int lineSpacingUM;
    /// <summary>
    /// An int like the width and spacing fields, but named without their UM suffix.
    /// </summary>
    private readonly int thickness;
    private readonly double speed;
    private readonly double infillStartingAngle;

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
    }

    public double InfillStartingAngle
    {
      get
      {
        return this.infillStartingAngle;
      }
    }

    /// <summary>
    /// The only place the readonly fields may be assigned; any field left unset stays at its type's
    /// default.
    /// </summary>
    public RaftMiddleSettings()
    {
    }
  }
}
