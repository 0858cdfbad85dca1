/*
 * Holds three brim settings that are serialized to JSON and raise PropertyChanged. Each nullable
 * property setter passes its input through a private helper. The helper replaces null or
 * out-of-range values with the SBrim.Default value. It skips both the store and the event when the
 * result matches the current value within 0.0001. The constructors and SetDefault go through these
 * same setters, so every entry path is normalized.
 */
using Cyrinia.Settings.ValidValues;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace Cyrinia.Settings.Memento
{
	/// <summary>
	/// OptIn means only members marked JsonProperty are read or written, so
	/// TrueExtrusionMultiplierP stays out of the JSON.
	/// </summary>
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class BrimSettingsMemento : IBrimSettingsMemento, INotifyPropertyChanged
	{
		/// <summary>
		/// These fields start at zero, so after the parameterless constructor they hold zero rather
		/// than the defaults until a property is set.
		/// </summary>
		private double _ewCoeff;
		private double _extrusionMultiplierP;
		private int _loops;

		[JsonIgnore]
		public double TrueEWCoeff => _ewCoeff;

		[JsonProperty]

		public double? EWCoeff
		{
			get => _ewCoeff;
			set
			{
				if (SetEWCoeff(value, out double v)) return;
				_ewCoeff = v;
				OnPropertyChanged();
			}
		}

		private bool SetEWCoeff(double? x, out double y)
		{
			y = x ?? SBrim.Default.EWCoeff;
			if (y < SBrim.Default.EWCoeffMin || y > SBrim.Default.EWCoeffMax) y = SBrim.Default.EWCoeff;
			// True tells the setter to skip both the assignment and the event, so a change smaller
			// than 0.0001 is dropped.
			return Math.Abs(_ewCoeff - y) < 0.0001;
		}

		public double TrueExtrusionMultiplierP
		{
			get => _extrusionMultiplierP;
			private set => _extrusionMultiplierP = value;
		}

		[JsonProperty]

		public double? ExtrusionMultiplierP
		{
			get => TrueExtrusionMultiplierP;
			set
			{
				if (ExtrusionMultiplierPSetter(value, out double v)) return;
				TrueExtrusionMultiplierP = v;
				OnPropertyChanged();
			}
		}

		private bool ExtrusionMultiplierPSetter(double? x, out double y)
		{
			y = x ?? SBrim.Default.ExtrusionMultiplierP;
			if (y < SBrim.Default.ExtrusionMultiplierPMin || y > SBrim.Default.ExtrusionMultiplierPMax) y = SBrim.Default.ExtrusionMultiplierP;
			return Math.Abs(TrueExtrusionMultiplierP - y) < 0.0001;
		}

		[JsonIgnore]
		public int TrueLoops => _loops;

		[JsonProperty]

		public int? Loops
		{
			get => _loops;
			set
			{
				if (LoopsSetter(value, out int v)) return;
				_loops = v;
				OnPropertyChanged();
			}
		}

		private bool LoopsSetter(int? x, out int y)
		{
			y = x ?? SBrim.Default.Loops;
			if (y < SBrim.Default.LoopsMin || y > SBrim.Default.LoopsMax) y = SBrim.Default.Loops;
			// The int difference is widened to double, so this is true only when the two values
			// are equal.
			return Math.Abs(_loops - y) < 0.0001;
		}

		public BrimSettingsMemento() { }

		[ExcludeFromCodeCoverage]
		public BrimSettingsMemento(IBrimSettingsMemento memento)
		{
			EWCoeff = memento.EWCoeff;
			Loops = memento.Loops;
			ExtrusionMultiplierP = memento.ExtrusionMultiplierP;
		}

		/// <summary>
		/// Json.NET calls this on load, so a missing or invalid value in the file ends up at its
		/// default.
		/// </summary>
		[ExcludeFromCodeCoverage]
		[JsonConstructor]
		public BrimSettingsMemento(double? ewCoeff, int? loops, double? extrusionMultiplierP)
		{
			EWCoeff = ewCoeff;
			Loops = loops;
			ExtrusionMultiplierP = extrusionMultiplierP;
		}

		#region Methods

		[ExcludeFromCodeCoverage]
		public void SetDefault()
		{
			EWCoeff = SBrim.Default.EWCoeff;
			Loops = SBrim.Default.Loops;
			ExtrusionMultiplierP = SBrim.Default.ExtrusionMultiplierP;
		}

		#endregion Methods

		public event PropertyChangedEventHandler? PropertyChanged;
		private void OnPropertyChanged([CallerMemberName] string? name = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		[ExcludeFromCodeCoverage]
		protected bool Equals(BrimSettingsMemento other)
		{
			// This compares exactly, unlike the setters' 0.0001 tolerance.
			return TrueEWCoeff.Equals(other.TrueEWCoeff) && TrueLoops == other.TrueLoops
			&& TrueExtrusionMultiplierP.Equals(other.TrueExtrusionMultiplierP);
		}

		[ExcludeFromCodeCoverage]
		public override bool Equals(object? obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The type must match exactly, so an instance of a derived type never equals a base
			// instance.
			if (obj.GetType() != GetType()) return false;
			return Equals((BrimSettingsMemento)obj);
		}
	}
}
