/*
 * Holds one extruder's settings as a memento that can be serialized and reports its changes. Each
 * numeric setter passes its input through a matching check that replaces null or out-of-range
 * input with the default from SExtruderP.Default. It then writes the field and raises
 * PropertyChanged only when the result differs from the stored value. The nullable public
 * properties are what Newtonsoft.Json reads and writes, while the True* properties expose the same
 * fields as plain values and stay out of JSON. The constructors and SetDefault all assign through
 * these setters, so every entry path gets the same normalization.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Cyrinia.Settings.Memento
{
	public class ExtruderPMemento : IExtruderPMemento
	{
		/// <summary>
		/// Starts at 0 before any setter runs, so in the parameterless constructor a first
		/// assignment that normalizes to 0 raises no notification.
		/// </summary>
		private int _extruderIndex;

		[JsonIgnore]
		public int TrueExtruderIndex => _extruderIndex;

		/// <summary>
		/// The getter never returns null, so serialized JSON always carries a number here; null can
		/// only arrive on the way in.
		/// </summary>
		[JsonProperty]
		public int? ExtruderIndex
		{
			get => _extruderIndex;
			set
			{
				// Returns early when the normalized value already matches the field, so repeated
				// or equivalent assignments raise nothing.
				if (ExtruderIndexWithinRange(value, out int validValue)) return;

				_extruderIndex = validValue;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Despite the name, the result reports whether the normalized value equals the current
		/// field, not whether x was in range. An input above the max or below the min is replaced
		/// by the default, not clamped to the nearer bound. Example: with a current value of 1, a
		/// null input becomes the default; if that default is 1, this returns true and the setter
		/// does nothing.
		/// </summary>
		private bool ExtruderIndexWithinRange(int? x, out int y)
		{
			y = x ?? SExtruderP.Default.ExtruderIndex;

			if (y > SExtruderP.Default.ExtruderIndexMax) y = SExtruderP.Default.ExtruderIndex;
			else if (y < SExtruderP.Default.ExtruderIndexMin) y = SExtruderP.Default.ExtruderIndex;

			// For integers a difference below 0.0001 can only be zero, so this is an exact match.
			return Math.Abs(_extruderIndex - y) < 0.0001;
		}
		
		private double _offsetX;

		[JsonIgnore]
		public double TrueOffsetX => _offsetX;

		[JsonProperty]
		public double? OffsetX
		{
			get => _offsetX;
			set
			{
				if (OffsetXWithinRange(value, out double validValue)) return;

				_offsetX = validValue;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Follows the same scheme as the index check. A difference under 0.0001 from the field
		/// counts as unchanged, so writing 1.00005 over 1.0 is dropped without a notification.
		/// </summary>
		private bool OffsetXWithinRange(double? x, out double y)
		{
			y = x ?? SExtruderP.Default.OffsetX;
			
			if (y < SExtruderP.Default.OffsetXMin) y = SExtruderP.Default.OffsetX;
			else if (y > SExtruderP.Default.OffsetXMax) y = SExtruderP.Default.OffsetX;

			return Math.Abs(_offsetX - y) < 0.0001;
		}
		
		private double _offsetY;

		[JsonIgnore]
		public double TrueOffsetY => _offsetY;
		
		[JsonProperty]
		public double? OffsetY
		{
			get => _offsetY;
			set
			{
				if (OffsetYWithinRange(value, out double validValue)) return;

				_offsetY = validValue;
				NotifyPropertyChanged();
			}
		}

		private bool OffsetYWithinRange(double? x, out double y)
		{
			y = x ?? SExtruderP.Default.OffsetY;

			if (y > SExtruderP.Default.OffsetYMax) y = SExtruderP.Default.OffsetY;
			else if (y < SExtruderP.Default.OffsetYMin) y = SExtruderP.Default.OffsetY;

			return Math.Abs(_offsetY - y) < 0.0001;
		}
		
		private double _offsetZ;

		[JsonIgnore]
		public double TrueOffsetZ => _offsetZ;
		
		[JsonProperty]
		public double? OffsetZ
		{
			get => _offsetZ;
			set
			{
				if (OffsetZWithinRange(value, out double validValue)) return;

				_offsetZ = validValue;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// An input below OffsetZMin or above OffsetZMax is replaced by the default OffsetZ, not by
		/// the bound it crossed.
		/// </summary>
		private bool OffsetZWithinRange(double? x, out double y)
		{
			y = x ?? SExtruderP.Default.OffsetZ;

			if (y < SExtruderP.Default.OffsetZMin) y = SExtruderP.Default.OffsetZ;
			else if (y > SExtruderP.Default.OffsetZMax) y = SExtruderP.Default.OffsetZ;

			return Math.Abs(_offsetZ - y) < 0.0001;
		}
		
		private double _nozzleDiameter;

		[JsonIgnore]
		public double TrueNozzleDiameter => _nozzleDiameter;
		
		[JsonProperty]
		public double? NozzleDiameter
		{
			get => _nozzleDiameter;
			set
			{
				if (NozzleDiameterWithinRange(value, out double validValue)) return;

				_nozzleDiameter = validValue;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Nozzle diameter uses the same replace-with-default rule and the same 0.0001 change
		/// tolerance as the offsets.
		/// </summary>
		private bool NozzleDiameterWithinRange(double? x, out double y)
		{
			y = x ?? SExtruderP.Default.NozzleDiameter;
			
			if (y > SExtruderP.Default.NozzleDiameterMax) y = SExtruderP.Default.NozzleDiameter;
			else if (y < SExtruderP.Default.NozzleDiameterMin) y = SExtruderP.Default.NozzleDiameter;

			return Math.Abs(_nozzleDiameter - y) < 0.0001;
		}
		
		private double _heatupSpeed;

		[JsonIgnore]
		public double TrueHeatupSpeed => _heatupSpeed;
		
		[JsonProperty]
		public double? HeatupSpeed
		{
			get => _heatupSpeed;
			set
			{
				if (HeatupSpeedWithinRange(value, out double validValue)) return;

				_heatupSpeed = validValue;
				NotifyPropertyChanged();
			}
		}

		private bool HeatupSpeedWithinRange(double? x, out double y)
		{
			y = x ?? SExtruderP.Default.HeatupSpeed;

			if (y < SExtruderP.Default.HeatupSpeedMin) y = SExtruderP.Default.HeatupSpeed;
			else if (y > SExtruderP.Default.HeatupSpeedMax) y = SExtruderP.Default.HeatupSpeed;

			return Math.Abs(_heatupSpeed - y) < 0.0001;
		}
		
		private bool _hasFan;

		[JsonIgnore]
		public bool TrueHasFan => _hasFan;
		
		[JsonProperty]
		public bool? HasFan
		{
			get => _hasFan;
			set
			{
				// A null value never equals the bool field, so null always falls through, stores
				// the default and raises a notification even when the field already held that
				// default.
				if (_hasFan == value) return;

				_hasFan = value ?? SExtruderP.Default.HasFan;
				NotifyPropertyChanged();
			}
		}

		private int _fanIndex;

		[JsonIgnore]
		public int TrueFanIndex => _fanIndex;

		[JsonProperty]
		public int? FanIndex
		{
			get => _fanIndex;
			set
			{
				if (FanIndexWithinRange(value, out int validValue)) return;

				_fanIndex = validValue;
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// Fan index follows the integer pattern, so the tolerance again means exact equality.
		/// </summary>
		private bool FanIndexWithinRange(int? x, out int y)
		{
			y = x ?? SExtruderP.Default.FanIndex;

			if (y < SExtruderP.Default.FanIndexMin) y = SExtruderP.Default.FanIndex;
			else if (y > SExtruderP.Default.FanIndexMax) y = SExtruderP.Default.FanIndex;

			return Math.Abs(_fanIndex - y) < 0.0001;
		}

		#region ImplementInterfaces

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName fills in the calling setter's property name, for example "OffsetX", so
		/// each setter reports itself without passing a string.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public event PropertyChangingEventHandler PropertyChanging;
		#endregion // ImplementInterfaces

		[JsonIgnore]
		public string Name { get; set; }

		[JsonIgnore]
		public bool? IsBelmetoApproved { get; set; }

		/// <summary>
		/// Always false, regardless of what IsBelmetoApproved holds.
		/// </summary>
		[JsonIgnore]
		public bool TrueIsBelmetoApproved => false;

		[ExcludeFromCodeCoverage]
		public ExtruderPMemento()
		{
		}
		
		/// <summary>
		/// Copies through the setters, so nulls and out-of-range values from the source become
		/// defaults rather than being copied as they are. Name and IsBelmetoApproved are not
		/// copied.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public ExtruderPMemento(IExtruderPMemento memento)
		{
			ExtruderIndex = memento.ExtruderIndex;
			OffsetX = memento.OffsetX;
			OffsetY = memento.OffsetY;
			OffsetZ = memento.OffsetZ;
			HeatupSpeed = memento.HeatupSpeed;
			NozzleDiameter = memento.NozzleDiameter;
			HasFan = memento.HasFan;
			FanIndex = memento.FanIndex;
		}
		
		/// <summary>
		/// Newtonsoft.Json matches these parameter names to the JSON property names. A property
		/// missing from the JSON arrives as null and ends up as its default through the setters.
		/// </summary>
		[JsonConstructor]
		[ExcludeFromCodeCoverage]
		public ExtruderPMemento(
			int? extruderIndex,
			double? offsetX,
			double? offsetY,
			double? offsetZ,
			double? heatupSpeed,
			double? nozzleDiameter,
			bool? hasFan,
			int? fanIndex)
		{
			ExtruderIndex = extruderIndex;
			OffsetX = offsetX;
			OffsetY = offsetY;
			OffsetZ = offsetZ;
			HeatupSpeed = heatupSpeed;
			NozzleDiameter = nozzleDiameter;
			HasFan = hasFan;
			FanIndex = fanIndex;
		}
		
		/// <summary>Set all settings with memory from default-memory.</summary>
		[ExcludeFromCodeCoverage]
		public void SetDefault()
		{
			// Each assignment goes through its setter, so numeric settings raise PropertyChanged
			// only when their value actually changes.
			ExtruderIndex = SExtruderP.Default.ExtruderIndex;
			OffsetX = SExtruderP.Default.OffsetX;
			OffsetY = SExtruderP.Default.OffsetY;
			OffsetZ = SExtruderP.Default.OffsetZ;
			HeatupSpeed = SExtruderP.Default.HeatupSpeed;
			NozzleDiameter = SExtruderP.Default.NozzleDiameter;
			HasFan = SExtruderP.Default.HasFan;
			FanIndex = SExtruderP.Default.FanIndex;
		}

		/// <summary>Determines whether the specified memento is equal to the current memento.</summary>
		/// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
		[ExcludeFromCodeCoverage]
		protected bool Equals(ExtruderPMemento other)
		{
			// Offsets and heatup speed are compared with a 0.0001 tolerance on the plain values,
			// while nozzle diameter goes through double?.Equals, which needs an exact match. The
			// getters never return null, so the nullable comparisons compare the stored values.
			// Name and IsBelmetoApproved take no part.
			return ExtruderIndex == other.ExtruderIndex
						 && Math.Abs(TrueOffsetX - other.TrueOffsetX) < 0.0001
						 && Math.Abs(TrueOffsetY - other.TrueOffsetY) < 0.0001
						 && NozzleDiameter.Equals(other.NozzleDiameter)
						 && Math.Abs(TrueHeatupSpeed - other.TrueHeatupSpeed) < 0.0001
						 && Math.Abs(TrueOffsetZ - other.TrueOffsetZ) < 0.0001
						 && HasFan == other.HasFan
						 && FanIndex == other.FanIndex;
		}

		/// <summary>Determines whether the specified object is equal to the current object.</summary>
		/// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
		[ExcludeFromCodeCoverage]
		public override bool Equals(object obj)
		{
			// Null gives false and the same instance gives true. Otherwise the runtime types must
			// be identical, so a derived instance never equals a base ExtruderPMemento.
			return !ReferenceEquals(null, obj) && (ReferenceEquals(this, obj) || obj.GetType() == GetType() && Equals((ExtruderPMemento)obj));
		}
	}
}
