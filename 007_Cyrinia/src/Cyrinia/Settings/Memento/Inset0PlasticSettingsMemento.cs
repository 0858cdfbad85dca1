/*
 * Holds one inset's print settings, each exposed as a nullable property over a plain "True" value,
 * and serializes them with Newtonsoft.Json. Each nullable setter sends its input through a
 * matching validator that swaps null or out-of-range input for the default in
 * ValidValues.SInset0.Default. The setter stores the result and raises PropertyChanged only when
 * the result differs from the current value. The constructors and SetDefault assign through these
 * same setters, so their values are validated too. Equals compares the validated values, using a
 * 0.0001 tolerance for three of the doubles.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
   public class Inset0PlasticSettingsMemento : IInset0PlasticSettingsMemento, INotifyPropertyChanged
   {
      /// <summary>
      /// Inset0PrintOrder has no validator, and no constructor sets it, so it stays 0 until it is
      /// assigned.
      /// </summary>
      private int _Inset0PrintOrder;

      [JsonIgnore]
      public int TrueInset0PrintOrder
      {
         get { return _Inset0PrintOrder; }
         private set { _Inset0PrintOrder = value; }
      }

      /// <summary>
      /// Unlike the validated properties, this setter raises PropertyChanged on every assignment,
      /// even when the value does not change.
      /// </summary>
      [JsonProperty]
      public int Inset0PrintOrder
      {
         get => TrueInset0PrintOrder;
         set
         {
            TrueInset0PrintOrder = value;
            OnPropertyChanged();
         }
      }

      private double _EWCoeff;

      [JsonIgnore]
      public double TrueEWCoeff
      {
         get { return _EWCoeff; }
         private set { _EWCoeff = value; }
      }

      /// <summary>
      /// The getter never returns null; it gives back the stored double, which was already
      /// validated or is still the field's initial 0.
      /// </summary>
      [JsonProperty]
      public double? EWCoeff
      {
         get => TrueEWCoeff;
         set
         {
            // When the validator returns false, the stored value stays as it was and no event is
            // raised.
            if (!ValidateEWCoeff(value, out double newVal))
               return;

            TrueEWCoeff = newVal;
            OnPropertyChanged();
         }
      }

      /// <summary>
      /// A value outside [EWCoeffMin, EWCoeffMax] is replaced by the default, not clamped to the
      /// nearer bound. The method returns false when the result is within 0.0001 of the stored
      /// value. For example, with 0.5 stored and 0.50005 passed in, the difference is 0.00005, so
      /// nothing is stored.
      /// </summary>
      private bool ValidateEWCoeff(double? x, out double y)
      {
         y = x ?? ValidValues.SInset0.Default.EWCoeff;
         if (y < ValidValues.SInset0.Default.EWCoeffMin)
            y = ValidValues.SInset0.Default.EWCoeff;
         else if (y > ValidValues.SInset0.Default.EWCoeffMax)
            y = ValidValues.SInset0.Default.EWCoeff;
         return Math.Abs(TrueEWCoeff - y) < 0.0001 ? false : true;
      }

      private double _ExtrusionMultiplierP;

      public double TrueExtrusionMultiplierP
      {
         get { return _ExtrusionMultiplierP; }
         private set { _ExtrusionMultiplierP = value; }
      }

      [JsonProperty]
      public double? ExtrusionMultiplierP
      {
         get => TrueExtrusionMultiplierP;
         set
         {
            if (!ValidateExtrusionMultiplierP(value, out double newVal))
               return;

            TrueExtrusionMultiplierP = newVal;
            OnPropertyChanged();
         }
      }

      /// <summary>
      /// This follows the same rule as ValidateEWCoeff: null or out-of-range input becomes the
      /// default, and a result within 0.0001 of the stored value counts as no change.
      /// </summary>
      private bool ValidateExtrusionMultiplierP(double? x, out double y)
      {
         y = x ?? ValidValues.SInset0.Default.ExtrusionMultiplierP;
         if (y < ValidValues.SInset0.Default.ExtrusionMultiplierPMin)
            y = ValidValues.SInset0.Default.ExtrusionMultiplierP;
         else if (y > ValidValues.SInset0.Default.ExtrusionMultiplierPMax)
            y = ValidValues.SInset0.Default.ExtrusionMultiplierP;
         return Math.Abs(TrueExtrusionMultiplierP - y) < 0.0001 ? false : true;
      }

      private int _Speed;

      [JsonIgnore]
      public int TrueSpeed
      {
         get { return _Speed; }
         private set { _Speed = value; }
      }

      [JsonProperty]
      public int? Speed
      {
         get => TrueSpeed;
         set
         {
            if (!ValidateSpeed(value, out int newVal))
               return;

            TrueSpeed = newVal;
            OnPropertyChanged();
         }
      }

      /// <summary>
      /// Out-of-range speeds are replaced by the default, as for the doubles.
      /// </summary>
      private bool ValidateSpeed(int? x, out int y)
      {
         y = x ?? ValidValues.SInset0.Default.Speed;
         if (y < ValidValues.SInset0.Default.SpeedMin)
            y = ValidValues.SInset0.Default.Speed;
         else if (y > ValidValues.SInset0.Default.SpeedMax)
            y = ValidValues.SInset0.Default.Speed;
         // For ints, a difference below 1 means the values are equal. With 30 stored and 31 passed
         // in, |30-31| is 1, which is not below 1, so the new value is stored.
         return Math.Abs(TrueSpeed - y) < 1 ? false : true;
      }

      private double _OuterContourExpansion;

      [JsonIgnore]
      public double TrueOuterContourExpansion
      {
         get { return _OuterContourExpansion; }
         private set { _OuterContourExpansion = value; }
      }

      [JsonProperty]
      public double? OuterContourExpansion
      {
         get => TrueOuterContourExpansion;
         set
         {
            if (!ValidateOuterContourExpansion(value, out double newVal))
               return;

            TrueOuterContourExpansion = newVal;
            OnPropertyChanged();
         }
      }

      private bool ValidateOuterContourExpansion(double? x, out double y)
      {
         y = x ?? ValidValues.SInset0.Default.OuterContourExpansion;
         if (y < ValidValues.SInset0.Default.OuterContourExpansionMin)
            y = ValidValues.SInset0.Default.OuterContourExpansion;
         else if (y > ValidValues.SInset0.Default.OuterContourExpansionMax)
            y = ValidValues.SInset0.Default.OuterContourExpansion;
         return Math.Abs(TrueOuterContourExpansion - y) < 0.0001 ? false : true;
      }

      private double _HolesExpansion;

      [JsonIgnore]
      public double TrueHolesExpansion
      {
         get { return _HolesExpansion; }
         private set { _HolesExpansion = value; }
      }

      [JsonProperty]
      public double? HolesExpansion
      {
         get => TrueHolesExpansion;
         set
         {
            if (!ValidateHolesExpansion(value, out double newVal))
               return;

            TrueHolesExpansion = newVal;
            OnPropertyChanged();
         }
      }

      private bool ValidateHolesExpansion(double? x, out double y)
      {
         y = x ?? ValidValues.SInset0.Default.HolesExpansion;
         if (y < ValidValues.SInset0.Default.HolesExpansionMin)
            y = ValidValues.SInset0.Default.HolesExpansion;
         else if (y > ValidValues.SInset0.Default.HolesExpansionMax)
            y = ValidValues.SInset0.Default.HolesExpansion;
         return Math.Abs(TrueHolesExpansion - y) < 0.0001 ? false : true;
      }

      /// <summary>
      /// Copies the five validated settings from the given memento through the validating setters,
      /// so invalid or null source values become defaults here. Inset0PrintOrder is not copied.
      /// </summary>
      [ExcludeFromCodeCoverage]
      public Inset0PlasticSettingsMemento(IInset0PlasticSettingsMemento memento)
      {
         EWCoeff = memento.EWCoeff;
         ExtrusionMultiplierP = memento.ExtrusionMultiplierP;
         Speed = memento.Speed;
         OuterContourExpansion = memento.OuterContourExpansion;
         HolesExpansion = memento.HolesExpansion;
      }

      [ExcludeFromCodeCoverage]
      public Inset0PlasticSettingsMemento() { }

      /// <summary>
      /// Json.NET matches these parameters to the JSON properties by name. A property missing from
      /// the JSON arrives as null, and the setter turns it into the default. Json.NET then sets
      /// Inset0PrintOrder, which is not a parameter, through its public setter after construction.
      /// </summary>
      [ExcludeFromCodeCoverage]
      [JsonConstructor]
      public Inset0PlasticSettingsMemento(double? ewCoeff, double? extrusionMultiplierP, int? speed, double? outerContourExpansion, double? holesExpansion)
      {
         EWCoeff = ewCoeff;
         ExtrusionMultiplierP = extrusionMultiplierP;
         Speed = speed;
         OuterContourExpansion = outerContourExpansion;
         HolesExpansion = holesExpansion;
      }

      /// <summary>
      /// Each default still goes through its validator. A setting that already holds its default
      /// raises no PropertyChanged.
      /// </summary>
      [ExcludeFromCodeCoverage]
      public void SetDefault()
      {
         EWCoeff = ValidValues.SInset0.Default.EWCoeff;
         Speed = ValidValues.SInset0.Default.Speed;
         ExtrusionMultiplierP = ValidValues.SInset0.Default.ExtrusionMultiplierP;
         HolesExpansion = ValidValues.SInset0.Default.HolesExpansion;
         OuterContourExpansion = ValidValues.SInset0.Default.OuterContourExpansion;
      }

      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// CallerMemberName fills in the name of the calling property setter, for example "Speed", so
      /// listeners can tell which setting changed.
      /// </summary>
      private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
      }

      /// <summary>
      /// EWCoeff and Speed are compared exactly. The other three doubles count as equal when they
      /// differ by less than 0.0001. Inset0PrintOrder is not compared.
      /// </summary>
      [ExcludeFromCodeCoverage]
      protected bool Equals(Inset0PlasticSettingsMemento other)
      {
         return TrueEWCoeff.Equals(other.TrueEWCoeff)
             && TrueSpeed == other.TrueSpeed
             && Math.Abs(TrueOuterContourExpansion - other.TrueOuterContourExpansion) < 0.0001
             && Math.Abs(TrueHolesExpansion - other.TrueHolesExpansion) < 0.0001
             && Math.Abs(TrueExtrusionMultiplierP - other.TrueExtrusionMultiplierP) < 0.0001;
      }

      [ExcludeFromCodeCoverage]
      public override bool Equals(object obj)
      {
         if (ReferenceEquals(null, obj)) return false;
         if (ReferenceEquals(this, obj)) return true;
         // Because the runtime types must match exactly, an instance of a derived class never
         // equals a base instance.
         if (obj.GetType() != GetType()) return false;
         return Equals((Inset0PlasticSettingsMemento)obj);
      }
   }
}
