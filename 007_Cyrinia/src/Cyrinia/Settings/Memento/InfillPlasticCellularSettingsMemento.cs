/*
 * Holds one set of infill settings as nullable, JSON-facing properties, each backed by a
 * non-nullable True* value that always contains a usable number. Every setter passes its input
 * through a matching IsSame* check: null or out-of-range input is replaced by the default from
 * ValidValues.SInfillPC.Default, and the change is dropped if it matches the stored value within
 * 1e-4. Only real changes update the backing value and raise PropertyChanged with the nullable
 * property's name. The constructors and SetDefault all assign through these setters, so every way
 * in gets the same validation.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.Entities.Infill;
using Newtonsoft.Json;
// ReSharper disable PropertyChangedEventWithoutRaise
// ReSharper disable UnusedParameter.Local

// ReSharper disable once CheckNamespace
namespace Cyrinia.Settings.Memento
{
	public class InfillPlasticCellularSettingsMemento : IInfillPlasticCellularSettingsMemento, INotifyPropertyChanged
	{
#pragma warning disable CS0108, CS0114
		public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore CS0108, CS0114
		/// <summary>
		/// CallerMemberName supplies the calling setter's name, so a change made through EWCoeff
		/// reports "EWCoeff", not "TrueEWCoeff".
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Assigns through the validating setters, so only values that actually differ from the
		/// current ones raise PropertyChanged.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public void SetDefault()
		{
			EWCoeff  = ValidValues.SInfillPC.Default.EWCoeff;
			ExtrusionMultiplierP  = ValidValues.SInfillPC.Default.ExtrusionMultiplierP;
			Speed  = ValidValues.SInfillPC.Default.Speed;
			InfillCType  = ValidValues.SInfillPC.Default.InfillCType;
			StartingAngle  = ValidValues.SInfillPC.Default.StartingAngle;
			AngleStep  = ValidValues.SInfillPC.Default.AngleStep;
		}

		/// <summary>
		/// The backing values keep their type defaults (0, or the enum's zero value) until a setter
		/// or SetDefault runs.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public InfillPlasticCellularSettingsMemento()
		{
		}
		
		/// <summary>
		/// Reading the source's nullable getters yields its already-validated True* values, which
		/// this instance's setters check again against the ranges.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public InfillPlasticCellularSettingsMemento(IInfillPlasticCellularSettingsMemento memento)
		{
			this.EWCoeff = memento.EWCoeff;
			this.ExtrusionMultiplierP = memento.ExtrusionMultiplierP;
			this.Speed = memento.Speed;
			this.InfillCType = memento.InfillCType;
			this.StartingAngle = memento.StartingAngle;
			this.AngleStep = memento.AngleStep;
		}
		/// <summary>
		/// Json.NET matches these parameters to JSON fields by name; a missing field arrives as
		/// null and its setter stores the default.
		/// </summary>
		[ExcludeFromCodeCoverage]
		[JsonConstructor]
		public InfillPlasticCellularSettingsMemento(double? ewCoeff, double? extrusionMultiplierP, int? speed, InfillType? infillCType, double? startingAngle, double? angleStep)
		{
			this.EWCoeff = ewCoeff;
			this.ExtrusionMultiplierP = extrusionMultiplierP;
			this.Speed = speed;
			this.InfillCType = infillCType;
			this.StartingAngle = startingAngle;
			this.AngleStep = angleStep;
		}
		
		/// <summary>
		/// Compares the validated backing values exactly, with no 1e-4 tolerance, so two instances
		/// whose values differ by less than the setters' tolerance still count as unequal.
		/// </summary>
		[ExcludeFromCodeCoverage]
		protected bool Equals(InfillPlasticCellularSettingsMemento other)
		{
			return TrueEWCoeff.Equals(other.TrueEWCoeff) && TrueSpeed == other.TrueSpeed && TrueInfillCType == other.TrueInfillCType && TrueStartingAngle.Equals(other.TrueStartingAngle) && TrueAngleStep.Equals(other.TrueAngleStep) && TrueExtrusionMultiplierP.Equals(other.TrueExtrusionMultiplierP);
		}
		
		[ExcludeFromCodeCoverage]
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Requires the exact same runtime type, so an instance of a derived class never equals
			// a base instance.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((InfillPlasticCellularSettingsMemento) obj);
		}

		[JsonIgnore]
		public double TrueEWCoeff { get; private set; }
		
		[JsonProperty]
		public double? EWCoeff
		{
			get => TrueEWCoeff;
			set
			{
				// Returns early when the new value matches the current one, so neither the backing
				// value nor the event changes.
				if (IsSameEWCoeff(value, out double validValue)) return;
				TrueEWCoeff = validValue;
				NotifyPropertyChanged();
			}
		}
		
		/// <summary>
		/// An out-of-range value is reset to the default, not clamped to the nearest bound; y
		/// always receives the value the setter would store, even when the method returns true.
		/// </summary>
		private bool IsSameEWCoeff(double? x, out double y)
		{
			y = x ?? ValidValues.SInfillPC.Default.EWCoeff;
			
			if (y < ValidValues.SInfillPC.Default.EWCoeffMin)
				y = ValidValues.SInfillPC.Default.EWCoeff;
			else if (y > ValidValues.SInfillPC.Default.EWCoeffMax)
				y = ValidValues.SInfillPC.Default.EWCoeff;

			// With TrueEWCoeff at 1.0, an input of 1.00005 differs by 0.00005, which is under
			// 1e-4, so it is treated as unchanged and 1.0 stays stored.
			return Math.Abs(this.TrueEWCoeff - y) < 1e-4;
		}

		public double TrueExtrusionMultiplierP { get; private set; }
		
		[JsonProperty]
		public double? ExtrusionMultiplierP
		{
			get => TrueExtrusionMultiplierP;
			set
			{
				if (IsSameExtrusionMultiplierP(value, out double validValue)) return;
				TrueExtrusionMultiplierP = validValue;
				NotifyPropertyChanged();
			}
		}
		
		private bool IsSameExtrusionMultiplierP(double? x, out double y)
		{
			y = x ?? ValidValues.SInfillPC.Default.ExtrusionMultiplierP;
			
			if (y < ValidValues.SInfillPC.Default.ExtrusionMultiplierPMin)
				y = ValidValues.SInfillPC.Default.ExtrusionMultiplierP;
			else if (y > ValidValues.SInfillPC.Default.ExtrusionMultiplierPMax)
				y = ValidValues.SInfillPC.Default.ExtrusionMultiplierP;

			return Math.Abs(this.TrueExtrusionMultiplierP - y) < 1e-4;
		}

		[JsonIgnore]
		public int TrueSpeed { get; private set; }
		
		[JsonProperty]
		public int? Speed
		{
			get => TrueSpeed;
			set
			{
				if (IsSameSpeed(value, out int validValue)) return;
				TrueSpeed = validValue;
				NotifyPropertyChanged();
			}
		}
		
		private bool IsSameSpeed(int? x, out int y)
		{
			y = x ?? ValidValues.SInfillPC.Default.Speed;
			
			if (y < ValidValues.SInfillPC.Default.SpeedMin)
				y = ValidValues.SInfillPC.Default.Speed;
			else if (y > ValidValues.SInfillPC.Default.SpeedMax)
				y = ValidValues.SInfillPC.Default.Speed;

			// The operands are ints, so any nonzero difference is at least 1 and this test amounts
			// to exact equality.
			return Math.Abs(this.TrueSpeed - y) < 1e-4;
		}

		[JsonIgnore]
		public InfillType TrueInfillCType { get; private set; }
		
		[JsonProperty]
		public InfillType? InfillCType
		{
			get => TrueInfillCType;
			set
			{
				// The lifted comparison never matches null, so setting null always stores the
				// default and raises PropertyChanged, even when the default is already stored.
				if (TrueInfillCType == value) return;
				TrueInfillCType = value ?? ValidValues.SInfillPC.Default.InfillCType;
				NotifyPropertyChanged();
			}
		}

		[JsonIgnore]
		public double TrueStartingAngle { get; private set; }
		
		[JsonProperty]
		public double? StartingAngle
		{
			get => TrueStartingAngle;
			set
			{
				if (IsSameStartingAngle(value, out double validValue)) return;
				TrueStartingAngle = validValue;
				NotifyPropertyChanged();
			}
		}
		
		private bool IsSameStartingAngle(double? x, out double y)
		{
			y = x ?? ValidValues.SInfillPC.Default.StartingAngle;
			
			// The maximum is checked before the minimum here; either way, any value outside the
			// range becomes the default.
			if (y > ValidValues.SInfillPC.Default.StartingAngleMax)
				y = ValidValues.SInfillPC.Default.StartingAngle;
			else if (y < ValidValues.SInfillPC.Default.StartingAngleMin)
				y = ValidValues.SInfillPC.Default.StartingAngle;

			return Math.Abs(this.TrueStartingAngle - y) < 1e-4;
		}

		[JsonIgnore]
		public double TrueAngleStep { get; private set; }
		
		[JsonProperty]
		public double? AngleStep
		{
			get => TrueAngleStep;
			set
			{
				if (IsSameAngleStep(value, out double validValue)) return;
				TrueAngleStep = validValue;
				NotifyPropertyChanged();
			}
		}
		
		private bool IsSameAngleStep(double? x, out double y)
		{
			y = x ?? ValidValues.SInfillPC.Default.AngleStep;
			
			if (y > ValidValues.SInfillPC.Default.AngleStepMax)
				y = ValidValues.SInfillPC.Default.AngleStep;
			else if (y < ValidValues.SInfillPC.Default.AngleStepMin)
				y = ValidValues.SInfillPC.Default.AngleStep;

			return Math.Abs(this.TrueAngleStep - y) < 1e-4;
		}
	}
}
