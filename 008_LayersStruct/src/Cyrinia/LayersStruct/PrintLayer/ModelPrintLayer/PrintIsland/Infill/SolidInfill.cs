/*
 * Plans and emits the solid infill of one layer from a set of segment polygons. Prepare orders
 * those polygons starting from the previous end point, turns them into snakes, stamps every
 * segment with the layer's Z and returns an estimated print time. GenerateBlocksToCollection then
 * sends the prepared paths to the builder with first-layer or regular flow and speed. The order of
 * calls matters: GenerateBlocksToCollection reads only the prepared list, so Prepare or
 * SetPrepared has to run first. TakeSolidInfillByArea moves polygons out of this instance into a
 * new one, so both instances share the session and optimizer but not their polygons.
 */
namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;

using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

public class SolidInfill : ISolidInfill, IGenerateBlocks
{
	private readonly SessionSet _sessionSet;
	private readonly PolygonOptimizer _optimizer;
	/// <summary>
	/// The ordered, Z-stamped output of Prepare, or whatever SetPrepared supplies; it is never
	/// filled from SegmentPolygons in any other way.
	/// </summary>
	private List<List<Segment>> _prepared;
	/// <summary>
	/// The raw polygons before ordering. The constructor starts this as an empty list, and
	/// TakeSolidInfillByArea removes entries from it.
	/// </summary>
	private List<List<Segment>> _segmentPolygons;
	public List<List<Segment>> SegmentPolygons => _segmentPolygons;

	private readonly ISEMPPPlastic _slotP;
	public ISEMPPPlastic SlotP => _slotP;

	private long _absoluteZUM;

	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public long AbsoluteZUM
	{
		get => _absoluteZUM;
		private set
		{
			_absoluteZUM = value;
		}
	}
	private int _layerIndex;

	/// <inheritdoc />
	public int LayerIndex
	{
		get => _layerIndex;
		private set
		{
			_layerIndex = value;
		}
	}

	[ExcludeFromCodeCoverage]
	public SolidInfill(SessionSet sessionSet, PolygonOptimizer wrapper, long absoluteZUM, int layerIndex)
	{
		_sessionSet = sessionSet;
		_optimizer = wrapper;
		_slotP = _sessionSet.InfillSolidSlot;

		AbsoluteZUM = absoluteZUM;
		LayerIndex = layerIndex;

		_segmentPolygons = new List<List<Segment>>();
	}

	public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1.0, GenerationService? generationData = null,
		CancellationToken token = default)
	{
		if (_prepared.TrueAny() is false)
		{
			return;
		}

		double flow;
		int speed;

		// The fiber flags and a zero bottom-layer count change only the first-layer flow (FiberFL
		// instead of FL). Every layer other than the first uses the same regular flow and speed in
		// both branches.
		if ((_sessionSet.Profile.GenerateFiberPerimeters || _sessionSet.Profile.GenerateFiberInfill) && _sessionSet.Profile.InfillSBottomLayerCount is 0)
		{
			if (collectionBuilder.CurrentLayer == 0)
			{
				flow = _sessionSet.Profile.InfillPSolidExtrusionFilamentPerMMFiberFL;
				speed = _sessionSet.Profile.FLSpeed;
			}
			else
			{
				flow = _sessionSet.Profile.InfillPSolidExtrusionFilamentPerMM;
				speed = _sessionSet.Profile.InfillPSolidSpeed;
			}
		}
		else
		{
			if (collectionBuilder.CurrentLayer == 0)
			{
				flow = _sessionSet.Profile.InfillPSolidExtrusionFilamentPerMMFL;
				speed = _sessionSet.Profile.FLSpeed;
			}
			else
			{
				flow = _sessionSet.Profile.InfillPSolidExtrusionFilamentPerMM;
				speed = _sessionSet.Profile.InfillPSolidSpeed;
			}
		}

		// The cast truncates the scaled speed, for example 45 * 0.5 = 22.5 becomes 22.
		speed = (int)(speed * timeCoefficient);
		collectionBuilder.AddMovePolygons(_slotP, _prepared, flow, speed);
	}

	public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default)
	{
		if (SegmentPolygons.TrueAny() is false)
		{
			return 0;
		}

		int speed;

		long ewum;
		// Prepare picks its values from the instance's own LayerIndex, while
		// GenerateBlocksToCollection checks the builder's CurrentLayer.
		if (LayerIndex is 0)
		{
			speed = _sessionSet.Profile.FLSpeed;
			ewum = _sessionSet.Profile.InfillPSolidEWUMFL;
		}
		else
		{
			speed = _sessionSet.Profile.InfillPSolidSpeed;
			ewum = _sessionSet.Profile.InfillPSolidEWUM;
		}

		// The ordering starts from the point closest to lastPointRef and updates that ref; ewum is
		// passed to both steps.
		var input = _optimizer.Optimize(SegmentPolygons, PolygonOptimizer.GetPointByClosestPoint, ref lastPointRef, (int)ewum);

		_prepared = _optimizer.TryGetSnakes(input, ewum);

		// Every prepared polygon receives this layer's height, so clones made with
		// CloneWithAbsoluteZUM print at their own Z.
		_prepared.ForEach(p => p.SetZ(AbsoluteZUM));

		// The time is computed from the speed before any timeCoefficient scaling, which is applied
		// only when the blocks are generated.
		return collectionBuilder.GetTimeForSegments(_prepared, speed);
	}

	public IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = default)
	{
		return _optimizer.GetClosestPoint(SegmentPolygons, PolygonOptimizer.GetPointByClosestPoint, lastPoint);
	}

	/// <inheritdoc />
	public void SetPrepared(List<List<Segment>> prepared)
	{
		_prepared = prepared;
	}

	public SolidInfill(SolidInfill other, long absoluteZUM, int layerIndex)
		: this(other._sessionSet, other._optimizer, absoluteZUM, layerIndex)
	{
		// The prepared paths are not copied, so the clone has to be prepared again before it can
		// be generated.
		if (other.SegmentPolygons.TrueAny())
		{
			_segmentPolygons = other.SegmentPolygons.Clone();
		}
	}

	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public ISolidInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex)
	{
		return new SolidInfill(this, absoluteZUM, layerIndex);
	}

	public bool NeedOverrideFanSpeed()
	{
		return false;
	}

	public int GetFanSpeed()
	{
		return 0;
	}

	public ISolidInfill TakeSolidInfillByArea(List<List<IntPoint>> area)
	{
		var result = new SolidInfill(_sessionSet, _optimizer, AbsoluteZUM, LayerIndex);

		if (SegmentPolygons.TrueAny())
		{
			// Walking backwards keeps RemoveAt from shifting entries that have not been visited
			// yet.
			for (var i = SegmentPolygons.Count - 1; i >= 0; i--)
			{
				var segment = SegmentPolygons[i].First();
				// Only the midpoint of each polygon's first segment decides the move; for a
				// segment from (0,0) to (100,200), the point tested is (50,100).
				if (PolygonHelper.IsInside((segment.StartPoint + segment.EndPoint) / 2, area))
				{
					result.SegmentPolygons.Add(SegmentPolygons[i]);
					SegmentPolygons.RemoveAt(i);
				}
			}
		}

		return result;
	}
}
