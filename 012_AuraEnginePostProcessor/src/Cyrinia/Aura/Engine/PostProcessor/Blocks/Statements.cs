using System;
using System.Diagnostics.CodeAnalysis;
using MSClipperLib;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
	public class CurrentLayer : PPBlock
	{
		private readonly int _layerNumber;
		/// <summary>
		/// Settable after construction, unlike LayerNumber and ZHeightInMm.
		/// </summary>
		private double _accumulatedTimeBeforeLayerStart;
		private string _totalTimeLeft;
		private readonly double? _zHeightInMm;
		/// <summary>Id of current layer</summary>
		public int LayerNumber { get => _layerNumber; }
		/// <summary>Time spent in seconds</summary>
		public double AccumulatedTimeBeforeLayerStart { get => _accumulatedTimeBeforeLayerStart; set => _accumulatedTimeBeforeLayerStart = value; }
		/// <summary>Total Time Left for whole Print</summary>
		public string TotalTimeLeft { get => _totalTimeLeft; set => _totalTimeLeft = value; }
		public double? ZHeightInMm { get => _zHeightInMm; }
		/// <summary>
		/// ZHeightInMm stays null when no height is supplied.
		/// </summary>
		public CurrentLayer(int layerNumber, double? zHeightInMm = null)
		{
			_layerNumber = layerNumber;
			_zHeightInMm = zHeightInMm;
		}
	}
	public class CurrentMacroLayer : PPBlock
	{
		private readonly int _macroLayerNumber;
		public int MacroLayerNumber { get => _macroLayerNumber; }
		public CurrentMacroLayer(int macroLayerNumber)
		{
			_macroLayerNumber = macroLayerNumber;
		}
	}
	// Just a custom text
	public class CustomText : PPBlock
	{
		private string _text;
		public string Text { get => _text; protected set => _text = value; }
		public CustomText(string text)
		{
			Text = text;
		}
	}
	public class Cut : PPBlock
	{
		private readonly string _code;
		public string Code { get => _code; }
		protected Cut() { }
		public Cut(string code)
		{
			_code = code;
		}
		public override double GetSeconds()
		{
			// Fixed duration, independent of Code.
			return 0.6;
		}
	}
	public class Delay : PPBlock
	{
		private readonly double _timeAmount;
		public virtual double TimeAmount { get => _timeAmount; }
		protected Delay() { }
		public Delay(double timeAmount)
		{
			_timeAmount = timeAmount;
		}
		public override double GetSeconds()
		{
			// Rounded to 2 decimals, so 2.345678 s becomes 2.35.
			return Math.Round(TimeAmount, 2);
		}
	}
	/// <summary>
	/// Special block to mark end of a polygon reinforced by Nozzle to X and NTY
	/// </summary>
	public class EndReinforcedPolygon : PPBlock
	{
	}
	public class Extrude : SlotIndexBlock, Time.IPlannerBlock
	{
		private readonly double _extrusionDeltaPlastic;
		private readonly double _extrusionDeltaFiber;
		private readonly int _speed;
		public virtual double ExtrusionDeltaPlastic { get => _extrusionDeltaPlastic; }
		public virtual double ExtrusionDeltaFiber { get => _extrusionDeltaFiber; }
		/// <summary>speed in mm/s</summary>
		public virtual int Speed { get => _speed; }

		protected Extrude() { }
		public Extrude(int slotIndex, int speed, double extrusionDeltaPlastic, double extrusionDeltaFiber) : base(slotIndex)
		{
			_extrusionDeltaPlastic = extrusionDeltaPlastic;
			_speed = speed;
			_extrusionDeltaFiber = extrusionDeltaFiber;
		}
		public override double GetSeconds()
		{
			// Duration is the length of the combined plastic and fiber feed divided by Speed,
			// rounded to 3 decimals: deltas 3 and 4 at speed 10 give 5 / 10 = 0.5 s. A Speed of 0
			// yields infinity, or NaN when both deltas are also 0.
			return Math.Round(Math.Sqrt(Math.Pow(ExtrusionDeltaPlastic, 2) + Math.Pow(ExtrusionDeltaFiber, 2)) / Speed, 3);
		}
		public (double deltaX, double deltaY, double deltaZ) GetMoveDelta()
		{
			// Extrusion feeds material without moving the head, so the planner sees no positional
			// change.
			return (0, 0, 0);
		}

		public (double deltaPlastic, double deltaFiber) GetExtrusionDelta()
		{
			return (ExtrusionDeltaPlastic, ExtrusionDeltaFiber);
		}
		public double GetSpeed()
		{
			return Speed;
		}
	}
	/// <summary>
	/// Wait until extruder finish its heat up operation (actual temperature is equal or higher than target)
	/// </summary>
	public class ExtruderHeatupFast : SlotIndexBlock
	{
		private readonly int _temperature;
		public int Temperature { get => _temperature; }

		/// <summary>
		/// Does not override GetSeconds, unlike ExtruderHeatupSlow, so it has no heat-up duration
		/// of its own.
		/// </summary>
		public ExtruderHeatupFast(int slotIndex, int temperature) : base(slotIndex)
		{
			_temperature = temperature;
		}
	}
	/// <summary>
	/// Wait until extruder finish its heat up operation (actual temperature is equal or higher than target)
	/// </summary>
	public class ExtruderHeatupSlow : SlotIndexBlock
	{
		private readonly int _temperature;
		private readonly int _previousTemperature;
		private readonly double _heatupSpeed;
		public virtual int Temperature { get => _temperature; }
		public virtual int PreviousTemperature { get => _previousTemperature; }
		public virtual double HeatupSpeed { get => _heatupSpeed; }

		protected ExtruderHeatupSlow() { }
		public ExtruderHeatupSlow(int slotIndex, int temperature, int previousTemperature, double heatupSpeed) : base(slotIndex)
		{
			_temperature = temperature;
			_previousTemperature = previousTemperature;
			_heatupSpeed = heatupSpeed;
		}
		public override double GetSeconds()
		{
			// Heat-up time is the temperature rise divided by HeatupSpeed, e.g. (210 - 20) / 2 =
			// 95 s. Cooling or no change returns 0. A zero HeatupSpeed gives 0 when there is no
			// rise and infinity when there is one.
			var time = (Temperature - PreviousTemperature) / HeatupSpeed;
			return time > 0 ? time : 0;
		}
	}
	/// <summary>
	/// Turn On Fan with given index (if several fans)
	/// </summary>
	public class FanOn : PPBlock
	{
		private readonly int _fanSpeedPercent;
		private int _fanIndex;
		public int FanSpeedPercent { get => _fanSpeedPercent; }
		public int FanIndex { get => _fanIndex; protected set => _fanIndex = value; }
		protected FanOn() { }
		public FanOn(int fanIndex, int fanSpeedPercent)
		{
			FanIndex = fanIndex;
			_fanSpeedPercent = fanSpeedPercent;
		}
	}
	/// <summary>
	/// Return effector to user defined home position
	/// </summary>
	public class Home : PPBlock
	{
		private Segment _toHome;
		public Segment ToHome { get => _toHome; private set => _toHome = value; }
		public Home(IntPoint pStart, double homeXPosition, double homeYPosition, double homeZPosition)
		{
			// Home coordinates arrive in mm and are scaled by 1000, then rounded to whole units,
			// so 12.3456 mm becomes 12346. The scaled values must fit an int, which limits them to
			// about ±2,147,483 mm.
			ToHome = new Segment {
				StartPoint = pStart,
				EndPoint = new IntPoint((int)Math.Round(homeXPosition * 1000),
										(int)Math.Round(homeYPosition * 1000),
										(int)Math.Round(homeZPosition * 1000))
			};
		}
	}
	/// <summary>
	/// Set Jerk parameters of the Printer, if supported
	/// </summary>
	public class Jerk : PPBlock
	{
		private readonly int _value;
		public int Value { get => _value; }
		public Jerk(int value)
		{
			_value = value;
		}

	}
	public class LayersCount : PPBlock
	{
		private readonly int _count;
		/// <summary>
		/// Total amount of printable layers. The first layer, if set, isn't taken into account
		/// </summary>
		public int Count { get => _count; }
		public LayersCount(int count)
		{
			_count = count;
		}

	}
	/// <summary>
	/// Unlike Travel, speed and both feed deltas can be changed after construction through the
	/// Update methods.
	/// </summary>
	public class Move : PPBlock, Time.IPlannerBlock, ISplitBlock
	{
		private readonly Segment _segment;
		private double _requiredSpeed;
		private double _extrusionDeltaPlastic;
		private double _extrusionDeltaFiber;
		public virtual Segment Segment { get => _segment; }
		/// <summary>Resulting speed of extruder's motors. Speed in mm/s</summary>
		public virtual double RequiredSpeed { get => _requiredSpeed; protected set => _requiredSpeed = value; }
		public virtual double ExtrusionDeltaPlastic { get => _extrusionDeltaPlastic; protected set => _extrusionDeltaPlastic = value; }
		public virtual double ExtrusionDeltaFiber { get => _extrusionDeltaFiber; protected set => _extrusionDeltaFiber = value; }
		protected Move() { }
		public Move(IntPoint pStart, IntPoint pEnd, double requiredSpeed, double extrusionDeltaPlastic, double extrusionDeltaFiber)
		{
			_segment = new Segment {
				StartPoint = pStart,
				EndPoint = pEnd
			};
			RequiredSpeed = requiredSpeed;
			ExtrusionDeltaPlastic = extrusionDeltaPlastic;
			ExtrusionDeltaFiber = extrusionDeltaFiber;
		}
		public override double GetSeconds()
		{
			// A RequiredSpeed of 0 gives infinity, or NaN for a zero-length segment. The result is
			// rounded to 3 decimals, like Extrude and Travel.
			return Math.Round(Segment.Length / RequiredSpeed, 3);
		}
		/// <summary>
		/// Replaces the stored delta rather than adding to it.
		/// </summary>
		public virtual void UpdateExtrusionDeltaPlastic(double delta)
		{
			ExtrusionDeltaPlastic = delta;
		}
		public virtual void UpdateExtrusionDeltaFiber(double delta)
		{
			ExtrusionDeltaFiber = delta;
		}
		public virtual void UpdateRequiredSpeed(double requiredSpeed)
		{
			RequiredSpeed = requiredSpeed;
		}
		public virtual (double deltaX, double deltaY, double deltaZ) GetMoveDelta()
		{
			// Dividing by 1000.0 turns the scaled integer coordinates back into mm in floating
			// point, so a difference of 1500 gives 1.5 rather than a truncated 1.
			return ((Segment.EndPoint.X - Segment.StartPoint.X) / 1000.0, (Segment.EndPoint.Y - Segment.StartPoint.Y) / 1000.0, (Segment.EndPoint.Z - Segment.StartPoint.Z) / 1000.0);
		}
		public virtual (double deltaPlastic, double deltaFiber) GetExtrusionDelta()
		{
			return (ExtrusionDeltaPlastic, ExtrusionDeltaFiber);
		}
		public virtual double GetSpeed()
		{
			return RequiredSpeed;
		}
		public virtual double GetBlockLength()
		{
			return Segment.Length;
		}

	}
	/// <summary>
	/// Motion along specified path by maximum distance, typically MaximumRetractDistance
	/// </summary>
	public class Retract : SlotIndexBlock, Time.IPlannerBlock
	{
		private readonly double _retractDelta;
		private readonly int _speed;
		public virtual double RetractDelta { get => _retractDelta; }
		/// <summary>Retract speed in mm/s</summary>
		public virtual int Speed { get => _speed; }

		protected Retract() { }
		/// <summary>
		/// The plastic retract distance is stored as RetractDelta.
		/// </summary>
		public Retract(int slotIndex, double retractDeltaPlastic, int speed) : base(slotIndex)
		{
			_retractDelta = retractDeltaPlastic;
			_speed = speed;
		}
		public override double GetSeconds()
		{
			// Rounded to 2 decimals, unlike Extrude, Move and Travel, which keep 3. For example, 2
			// / 30 gives 0.07.
			return Math.Round(RetractDelta / Speed, 2);
		}
		public (double deltaX, double deltaY, double deltaZ) GetMoveDelta()
		{
			return (0, 0, 0);
		}

		public (double deltaPlastic, double deltaFiber) GetExtrusionDelta()
		{
			// Retraction acts on the plastic feed only; fiber stays at 0.
			return (RetractDelta, 0);
		}
		public double GetSpeed()
		{
			return Speed;
		}
	}
	/// <summary>
	/// Set Absolute Positioning for any subsequent movements
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class SetAbsolutePositioning : PPBlock
	{
	}
	/// <summary>
	/// Set mode of Extruder motion: Absolute or Relative
	/// </summary>
	public class SetExtruderMode : PPBlock
	{
		private CoordinateMode _mode;
		public CoordinateMode Mode { get => _mode; protected set => _mode = value; }
		public SetExtruderMode(CoordinateMode mode)
		{
			Mode = mode;
		}
	}

	/// <summary>
	/// Set Units to Millimeter
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class SetUnitsToMM : PPBlock
	{
	}
	/// <summary>
	/// Special block to mark start of a polygon reinforced by Nozzle to X and NTY
	/// </summary>
	public class StartReinforcedPolygon : PPBlock
	{
		private readonly double _polygonLength;
		public double PolygonLength { get => _polygonLength; }
		public StartReinforcedPolygon(double polygonLength)
		{
			_polygonLength = polygonLength;
		}
	}
	/// <summary>
	/// Synchronize all existing motions to finish before any new motion can start
	/// </summary>
	public class SynchronizeMotions : PPBlock
	{
	}
	public class Travel : PPBlock, Time.IPlannerBlock, ISplitBlock
	{
		private readonly Segment _segment;
		private readonly double _requiredSpeed;
		public virtual Segment Segment { get => _segment; }
		/// <summary>Required speed of the motors for given segment in mm/s</summary>
		public virtual double RequiredSpeed { get => _requiredSpeed; }

		protected Travel() { }
		public Travel(IntPoint pStart, IntPoint pEnd, double requiredSpeed)
		{
			_segment = new Segment {
				StartPoint = pStart,
				EndPoint = pEnd
			};
			this._requiredSpeed = requiredSpeed;
		}
		public override double GetSeconds()
		{
			// Same timing rule as Move: segment length over speed, rounded to 3 decimals.
			return Math.Round(Segment.Length / RequiredSpeed, 3);
		}
		public (double deltaX, double deltaY, double deltaZ) GetMoveDelta()
		{
			return ((Segment.EndPoint.X - Segment.StartPoint.X) / 1000.0, (Segment.EndPoint.Y - Segment.StartPoint.Y) / 1000.0, (Segment.EndPoint.Z - Segment.StartPoint.Z) / 1000.0);
		}

		public virtual (double deltaPlastic, double deltaFiber) GetExtrusionDelta()
		{
			// Travel never feeds material, so both deltas are always 0.
			return (0, 0);
		}
		public virtual double GetSpeed()
		{
			return RequiredSpeed;
		}
		public virtual double GetBlockLength()
		{
			return Segment.Length;
		}
	}
	/// <summary>
	/// Unparking of the effector using user defined Unparking Sequence
	/// </summary>
	public class Unparking : PPBlock
	{
	}
	/// <summary>
	/// Parking of the effector using user defined Parking Sequence
	/// </summary>
	public class Parking : PPBlock
	{
	}
	public class CustomizedCodeBlock : PPBlock
	{
		private string _customizedCode;
		public string CustomizedCode { get => _customizedCode; private set => _customizedCode = value; }


		public CustomizedCodeBlock(string customizedCode, int startIndex, int endIndex = -1)
		{
			CustomizedCode = customizedCode;
			// Starts as a one-line range. Any endIndex other than the -1 sentinel then widens it
			// to startIndex..endIndex.
			SetCodeLinesIndexes(startIndex, startIndex);

			if (endIndex != -1)
			{
				SetCodeLinesIndexes(startIndex, endIndex);
			}

		}

	}
	public class ResetExtrusion : SlotIndexBlock
	{
		private readonly FeederType _feederType;
		public FeederType FeederType { get => _feederType; }
		public ResetExtrusion(int slotIndex, FeederType feederType) : base(slotIndex)
		{
			_feederType = feederType;
		}
	}
	public class EndReplicationBlock : PPBlock
	{
	}
} // namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
