/*
 * Describes one height band of a layup: start and end heights, a layup rule and an optional
 * priority. It is serialized with Newtonsoft.Json and raises PropertyChanged from each setter.
 * Millimeter heights are rounded to three decimals when set. The micrometer, height and non-null
 * priority views are derived and kept out of JSON. The copy constructor builds a new LayupRule
 * from the source's rule, so the copy does not hold the same rule object.
 */
using Cyrinia.Settings.Memento;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Cyrinia.Settings.LayupData {
  public sealed class RegionData : IRegionData, INotifyPropertyChanged
  {
    private double _startHeightMM;
    [JsonProperty]
    public double StartHeightMM
    {
      get => _startHeightMM;
      set
      {
        // Rounding to three decimals keeps micrometer precision, for example 1.23456 becomes
        // 1.235, and it keeps the exact comparisons in Equals consistent.
        _startHeightMM = Math.Round(value, 3);
        NotifyPropertyChanged();
      }
    }
    [JsonIgnore]
    public int StartHeightUM => (int)(StartHeightMM * Constants.Standards.MillimeterToMicrometerMultiplicator);

    /// <summary>
    /// The as cast yields null for any object that is not a RegionData, so the typed overload
    /// returns false.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      return Equals(obj as RegionData);
    }

    /// <summary>
    /// Doubles are compared exactly after rounding, and Priority is compared as a nullable, so null
    /// and 0 differ here even though TruePriority reads both as 0. This throws if this instance's
    /// LayupRule is null.
    /// </summary>
    public bool Equals(RegionData obj)
    {
      if (obj == null) return false;
      return
        StartHeightMM == obj.StartHeightMM &&
        EndHeightMM == obj.EndHeightMM &&
        LayupRule.Equals(obj.LayupRule) &&
        Priority == obj.Priority;
    }

    private double _endHeightMM;
    [JsonProperty]
    public double EndHeightMM
    {
      get => _endHeightMM;
      set
      {
        _endHeightMM = Math.Round(value, 3);
        NotifyPropertyChanged();
      }
    }
    [JsonIgnore]
    public int EndHeightUM => (int)(EndHeightMM * Constants.Standards.MillimeterToMicrometerMultiplicator);

    private ILayupRule _layupRule;
    [JsonProperty]
    [JsonConverter(typeof(MementoConverter<LayupRule>))]
    public ILayupRule LayupRule
    {
      get => _layupRule;
      set
      {
        _layupRule = value;
        NotifyPropertyChanged();
      }
    }

    private int? _priority;
    [JsonIgnore]
    public int TruePriority => _priority ?? 0;
    [JsonProperty]
    public int? Priority
    {
      get => _priority;
      set
      {
        _priority = value;
        NotifyPropertyChanged();
      }
    }

    public RegionData()
    {
      // A fresh rule makes sure Equals and consumers see a non-null LayupRule when nothing else
      // sets one.
      LayupRule = new LayupRule();
    }

    [ExcludeFromCodeCoverage]
    public RegionData(IRegionData regionData)
    {
      StartHeightMM = regionData.StartHeightMM;
      EndHeightMM = regionData.EndHeightMM;
      // Assigning through the setters applies the same rounding and notifications as normal edits.
      LayupRule = new LayupRule(regionData.LayupRule);
      Priority = regionData.Priority;
    }

    [ExcludeFromCodeCoverage]
    public IRegionData Clone()
    {
      return new RegionData(this);
    }

    /// <summary>
    /// AKA Thickness
    /// Amount of Height we need from Layup
    /// </summary>
    [JsonIgnore]
    public double HeightMM => Math.Round(EndHeightMM - StartHeightMM, 6);
    /// <summary>
    /// This subtracts already-truncated micrometer values, so it can differ by one from HeightMM
    /// scaled and truncated.
    /// </summary>
    [JsonIgnore]
    public int HeightUM => EndHeightUM - StartHeightUM;

    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged([CallerMemberName] string name = null)
    {
      // Copying the delegate to a local means a handler removed between the null check and the
      // call cannot cause a null invocation.
      var handlers = PropertyChanged;
      if (handlers == null) return;
      handlers(this, new PropertyChangedEventArgs(name));
    }
  }
}
