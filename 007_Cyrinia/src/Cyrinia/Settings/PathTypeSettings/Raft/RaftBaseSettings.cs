/*
 * Holds raft base layer values as get-only properties, each backed by a readonly field, and is
 * read through IRaftBaseSettings. Because the fields are readonly, these values can only be set in
 * a constructor, not through the properties.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Settings.Entities;

namespace Cyrinia.Settings.PathTypeSettings.Raft
{
  [ExcludeFromCodeCoverage]
  public sealed class RaftBaseSettings : IRaftBaseSettings, INotifyPropertyChanged
  {
    private readonly IGlobalSettings globalSettings;
    private readonly int ewUM;
    private readonly int infillLineSpacingUM;
    private readonly int macroLayerHeightUM;
    private readonly double speed;
    private readonly double infillStartingAngle;

    public int EWUM
    {
      get
      {
        return this.ewUM;
      }
    }

    public int InfillLineSpacingUM
    {
      get
      {
        return this.infillLineSpacingUM;
      }
    }

    public int MacroLayerHeightUM
    {
      get
      {
        return this.macroLayerHeightUM;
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

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Takes no arguments, and any readonly field it does not assign keeps its type's default
    /// value.
    /// </summary>
    public RaftBaseSettings()
    {
    }
  }
}
