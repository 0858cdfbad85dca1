/*
 * Holds overhang infill settings as nullable properties written to JSON, each backed by a
 * non-nullable True value that the working algorithm reads. Setters replace null with the
 * SOverhangInfill.Default value, numeric setters also replace out-of-range values with that
 * default, and a setter whose result matches the stored value returns without notifying. Changing
 * GenerateOverhangInfill also notifies NeedOverrideFanSpeed, whose getter depends on it. Both
 * constructors and SetDefault go through these setters, so copied, deserialized and reset values
 * get the same substitution.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// OptIn serializes only members marked JsonProperty, so the True values never appear in JSON.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class OverhangInfillSettingsMemento : IOverhangInfillSettingsMemento, INotifyPropertyChanged
{
  /// <summary> Действующее значение <see cref="GenerateOverhangInfill"/> для рабочего алгоритма. </summary>
  [JsonIgnore]
  public bool TrueGenerateOverhangInfill 
  { 
    get;
    private set;
  }
  /// <summary> Генерировать дополнительный заполнитель на свисающих слоях для улучшения печати мостов </summary>
  [JsonProperty] 
  public bool? GenerateOverhangInfill
  {
    get => TrueGenerateOverhangInfill;
    set
    {
      // A null value never equals a bool, so null always goes on to store the default and notify,
      // even when the stored value already equals that default.
      if (TrueGenerateOverhangInfill == value) 
        return;
      TrueGenerateOverhangInfill = value ?? SOverhangInfill.Default.GenerateOverhangInfill;
      RaiseChanges();
      // NeedOverrideFanSpeed's getter combines its stored flag with this flag, so its reported
      // value can change here.
      RaiseChanges(nameof(NeedOverrideFanSpeed));
    }
  }
  
  /// <summary> Действующее значение <see cref="NeedOverrideFanSpeed"/> для рабочего алгоритма. </summary>
  [JsonIgnore]
  public bool TrueNeedOverrideFanSpeed   
  {   
    get;
    private set;
  }
  /// <summary> Переопределять скорость вентилятора на заполнителе </summary>
  [JsonProperty] 
  public bool? NeedOverrideFanSpeed
  {
    // Reports true only when both flags are on: a stored override of true with generation off
    // reads as false. The stored override is kept, so turning generation back on restores it.
    get => (TrueNeedOverrideFanSpeed is not false) && TrueGenerateOverhangInfill;
    set
    {
      // Compares against the stored flag, not the combined getter value.
      if (TrueNeedOverrideFanSpeed == value) 
        return;
      TrueNeedOverrideFanSpeed = value ?? SOverhangInfill.Default.NeedOverrideFanSpeed;
      RaiseChanges();
    }
  }
  
  /// <summary> Действующее значение <see cref="InfillFlowMultiplier"/> для рабочего алгоритма. </summary>
  [JsonIgnore]
  public double TrueInfillFlowMultiplier 
  { 
    get;
    private set;
  }
  /// <summary> Множитель потока заполнителя </summary>
  [JsonProperty] 
  public double? InfillFlowMultiplier
  {
    get => TrueInfillFlowMultiplier;
    set
    {
      if (IsSameInfillFlowMultiplier(value, out var trueInfillFlowMultiplier))
        return;
      TrueInfillFlowMultiplier = trueInfillFlowMultiplier;
      RaiseChanges();
    }
  }
  
  /// <summary> Есть ли такой параметр</summary>
  private bool IsSameInfillFlowMultiplier(double? x, out double y)
  {
    y = x ?? SOverhangInfill.Default.InfillFlowMultiplier;
    // A value outside the range is replaced by the default, not clamped to the nearest bound.
    if (y < SOverhangInfill.Default.InfillFlowMultiplierMin || y > SOverhangInfill.Default.InfillFlowMultiplierMax) { y = SOverhangInfill.Default.InfillFlowMultiplier; }
    // Values closer than 0.0001 count as unchanged. For example, 1.00005 against a stored 1.0
    // gives a difference of 0.00005, so the setter returns and 1.0 stays.
    return Math.Abs(TrueInfillFlowMultiplier - y) < 0.0001;
  }  
  
  
  /// <summary> Действующее значение <see cref="InfillPrintSpeed"/> для рабочего алгоритма. </summary>
  [JsonIgnore]
  public int TrueInfillPrintSpeed 
  { 
    get;
    private set;
  }
  /// <summary> Скорость печати Заполнителя </summary>
  [JsonProperty] 
  public int? InfillPrintSpeed
  {
    get => TrueInfillPrintSpeed;
    set
    {
      if (IsSameInfillPrintSpeed(value, out var trueInfillPrintSpeed))
        return;
      TrueInfillPrintSpeed = trueInfillPrintSpeed;
      RaiseChanges();
    }
  }
  
  /// <summary> Есть ли такой параметр</summary>
  private bool IsSameInfillPrintSpeed(int? x, out int y)
  {
    y = x ?? SOverhangInfill.Default.InfillPrintSpeed;
    if (y > SOverhangInfill.Default.InfillPrintSpeedMax || y < SOverhangInfill.Default.InfillPrintSpeedMin)
      y = SOverhangInfill.Default.InfillPrintSpeed;
    // Whole numbers are compared exactly.
    return TrueInfillPrintSpeed == y;
  }
  
  
  /// <summary> Действующее значение <see cref="InfillFanSpeed"/> для рабочего алгоритма. </summary>
  [JsonIgnore]
  public int TrueInfillFanSpeed 
  { 
    get;
    private set;
  }
  /// <summary> Скорость вентилятора заполнителя </summary>
  [JsonProperty] 
  public int? InfillFanSpeed
  {
    get => TrueInfillFanSpeed;
    set
    {
      if (IsSameInfillFanSpeed(value, out var trueInfillFanSpeed))
        return;
      TrueInfillFanSpeed = trueInfillFanSpeed;
      RaiseChanges();
    }
  }
  
  /// <summary> Есть ли такой параметр</summary>
  private bool IsSameInfillFanSpeed(int? x, out int y)
  {
    y = x ?? SOverhangInfill.Default.InfillFanSpeed;
    if (y < SOverhangInfill.Default.InfillFanSpeedMin || y > SOverhangInfill.Default.InfillFanSpeedMax)
      y = SOverhangInfill.Default.InfillFanSpeed;
    // Both operands are ints, so the tolerance in effect means exact equality.
    return Math.Abs(TrueInfillFanSpeed - y) < 0.0001;
  }
  
  public OverhangInfillSettingsMemento() { }
  
  [ExcludeFromCodeCoverage]
  public OverhangInfillSettingsMemento(IOverhangInfillSettingsMemento memento)
  {
    // Each value passes through the setters, so a null or out-of-range value in the source becomes
    // the default in the copy.
    GenerateOverhangInfill = memento.GenerateOverhangInfill;
    
    InfillFlowMultiplier = memento.InfillFlowMultiplier;
    InfillPrintSpeed = memento.InfillPrintSpeed;
    NeedOverrideFanSpeed = memento.NeedOverrideFanSpeed;
    InfillFanSpeed = memento.InfillFanSpeed;
  }
  
  [ExcludeFromCodeCoverage]
  [JsonConstructor]
  public OverhangInfillSettingsMemento(bool? generateOverhangInfill,  double? infillFlowMultiplier, int? infillPrintSpeed, int? infillFanSpeed, bool? assignFanSpeed)
  {
    GenerateOverhangInfill = generateOverhangInfill;

    InfillPrintSpeed = infillPrintSpeed;
    NeedOverrideFanSpeed = assignFanSpeed;
    InfillFanSpeed = infillFanSpeed;
    InfillFlowMultiplier = infillFlowMultiplier;
  }

  [ExcludeFromCodeCoverage]
  public void SetDefault()
  {
    GenerateOverhangInfill = SOverhangInfill.Default.GenerateOverhangInfill;
    InfillFanSpeed = SOverhangInfill.Default.InfillFanSpeed;
    NeedOverrideFanSpeed = SOverhangInfill.Default.NeedOverrideFanSpeed;
    InfillFlowMultiplier = SOverhangInfill.Default.InfillFlowMultiplier;
    InfillPrintSpeed = SOverhangInfill.Default.InfillPrintSpeed;
  }

  /// <inheritdoc />
  public event PropertyChangedEventHandler? PropertyChanged; 
  
  /// <summary>
  /// CallerMemberName fills in the name of the property whose setter made the call, unless a name
  /// is passed explicitly.
  /// </summary>
  private void RaiseChanges([CallerMemberName]string? x = null) => PropertyChanged?.Invoke(this, new(x));
  
  [ExcludeFromCodeCoverage]
  protected bool Equals(OverhangInfillSettingsMemento other)
  {
    // NeedOverrideFanSpeed is compared by its stored flag. Two instances with generation off but
    // different stored override flags are therefore unequal, even though their getters both report
    // false.
    return
      GenerateOverhangInfill == other.GenerateOverhangInfill &&
      TrueInfillFlowMultiplier.Equals(other.TrueInfillFlowMultiplier) &&
      TrueInfillFanSpeed.Equals(other.TrueInfillFanSpeed) &&
      TrueInfillPrintSpeed == other.TrueInfillPrintSpeed &&
      TrueNeedOverrideFanSpeed.Equals(other.TrueNeedOverrideFanSpeed);
  }

  [ExcludeFromCodeCoverage]
  public override bool Equals(object? obj)
  {
    if (ReferenceEquals(null, obj)) return false;
    if (ReferenceEquals(this, obj)) return true;
    // An exact type match is required, so an instance of a derived type never equals a base
    // instance.
    if (obj.GetType() != GetType()) return false;
    return Equals((OverhangInfillSettingsMemento)obj);
  }
}
