/*
 * Holds raft options for a print path. These are a raft on/off flag, a margin around the part and
 * an air gap, both in millimetres with integer micrometre views, a fixed fan speed, and the infill
 * perimeter extension read from the injected solid infill settings. Only GenerateRaft raises
 * PropertyChanged; the other setters store silently.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.Entities.Infill;

namespace Cyrinia.Settings.PathTypeSettings.Raft
{
  [ExcludeFromCodeCoverage]
  public sealed class RaftSettings : IRaftSettings, INotifyPropertyChanged
  {
    private readonly IInfillPlasticSolidSettings infillSolidSettings;
    private bool generateRaft;
    private double extraDistanceAroundPart;
    private readonly int fanSpeedPercent;
    private double raftAirGap;

    public bool GenerateRaft
    {
      get
      {
        return this.generateRaft;
      }
      set
      {
        // Skipping equal values means listeners hear only real changes.
        if (this.generateRaft == value)
          return;
        this.generateRaft = value;
        this.OnPropertyChanged();
      }
    }

    public double ExtraDistanceAroundPart
    {
      get
      {
        return this.extraDistanceAroundPart;
      }
      set
      {
        this.extraDistanceAroundPart = value;
      }
    }

    public int ExtraDistanceAroundPartUM
    {
      get
      {
        // The int cast truncates toward zero, dropping any fractional micrometre; the same holds
        // for the other UM properties.
        return (int) (this.ExtraDistanceAroundPart * Constants.Standards.MillimeterToMicrometerMultiplicator);
      }
    }

    public int FanSpeedPercent
    {
      get
      {
        return this.fanSpeedPercent;
      }
    }

    public int InfillExtendIntoPerimeterUM
    {
      get
      {
        // Read live on each call, so later edits to the shared infill settings show here; a null
        // injection fails here, not in the constructor.
        return (int) (this.infillSolidSettings.ExtendIntoPerimeter * Constants.Standards.MillimeterToMicrometerMultiplicator);
      }
    }

    public double RaftAirGap
    {
      get
      {
        return this.raftAirGap;
      }
      set
      {
        this.raftAirGap = value;
      }
    }

    public int RaftAirGapUM
    {
      get
      {
        return (int) (this.RaftAirGap * Constants.Standards.MillimeterToMicrometerMultiplicator);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public RaftSettings(IInfillPlasticSolidSettings infillSolidSettings)
    {
      this.infillSolidSettings = infillSolidSettings;
      // Defaults go through setters that raise no event.
      this.ExtraDistanceAroundPart = 5.0;
      this.RaftAirGap = 0.2;
      this.fanSpeedPercent = 100;
    }

    private void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      // Copying to a local keeps a concurrent last unsubscribe from nulling the handler between
      // check and call.
      PropertyChangedEventHandler changedEventHandler = this.PropertyChanged;
      if (changedEventHandler == null)
        return;
      changedEventHandler((object) this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
