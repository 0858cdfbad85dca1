/*
 * Holds plastic segment polygons for micro infill, printed through the session's Inset0 slot at a
 * fixed Z. Prepare picks speed and extrusion width from LayerIndex (0 uses the first-layer
 * values). It then orders the polygons from the last nozzle point, joins them with TryGetSnakes,
 * stamps Z, stores them in _preparedPolygons and returns the estimated time.
 * GenerateBlocksToCollection, which needs Prepare or SetPrepared to have run, picks extrusion and
 * speed by the builder's CurrentLayer and adds the moves through the slot. TakeMicroInfillByArea
 * splits polygons off into a new instance, and the copying constructor clones the segments and
 * AreaOccupied.
 */
using System.Diagnostics.CodeAnalysis;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.LayersStruct.PPBlocksCollection;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;

public class MicroInfill : IMicroInfill, IGenerateBlocks
{
	private SessionSet _sessionSet;
	private readonly PolygonOptimizer _polygonOptimizerWrapper;

	private List<List<Segment>> _preparedPolygons;

	private readonly List<List<Segment>> _segmentPolygons;

	public List<List<Segment>> SegmentPolygons => _segmentPolygons;

	private readonly List<List<List<IntPoint>>> _areaOccupied = new List<List<List<IntPoint>>>();

	public List<List<List<IntPoint>>> AreaOccupied => _areaOccupied;

	private readonly ISEMPPPlastic _slotP;
	public ISEMPPPlastic SlotP => _slotP;

	[ExcludeFromCodeCoverage]
	public long AbsoluteZUM { get; private set; }

	public int LayerIndex { get; private set; }

	public MicroInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
	{
		_sessionSet = sessionSet;
		_polygonOptimizerWrapper = polygonOptimizerWrapper;
		_segmentPolygons = new List<List<Segment>>();
		AbsoluteZUM = absoluteZUM;
		LayerIndex = layerIndex;
		// The Inset0 slot is taken once, at construction, and used for every move added here.
		_slotP = _sessionSet.Inset0Slot;
	}



	public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1,
		GenerationService? generationData = null, CancellationToken token = default)
	{
		// Without prepared polygons nothing is added, including when Prepare was never called.
		if (!_preparedPolygons.TrueAny())
		{
			return;
		}
		double extrusion;
		int speed;

		// Traced branch by branch, the profile flags do not change the outcome: layer 0 always
		// gets Inset0ExtrusionFilamentPerMMFL and FLSpeed, and any other layer gets
		// Inset0ExtrusionFilamentPerMM and Inset0Speed. The layer here is the builder's
		// CurrentLayer, not LayerIndex, which Prepare uses.
		if (!_sessionSet.Profile.GenerateFiberPerimeters && !_sessionSet.Profile.GenerateFiberInfill)
		{
			if (collectionBuilder.CurrentLayer == 0)
			{
				extrusion = _sessionSet.Profile.Inset0ExtrusionFilamentPerMMFL;
				speed = _sessionSet.Profile.FLSpeed;
			}
			else
			{
				extrusion = _sessionSet.Profile.Inset0ExtrusionFilamentPerMM;
				speed = _sessionSet.Profile.Inset0Speed;
			}
		}
		else if (_sessionSet.Profile.InfillSBottomLayerCount != 0 && collectionBuilder.CurrentLayer != 0)
		{
			extrusion = _sessionSet.Profile.Inset0ExtrusionFilamentPerMM;
			speed = _sessionSet.Profile.Inset0Speed;
		}
		else if (collectionBuilder.CurrentLayer != 0)
		{
			extrusion = _sessionSet.Profile.Inset0ExtrusionFilamentPerMM;
			speed = _sessionSet.Profile.Inset0Speed;
		}
		else
		{
			extrusion = _sessionSet.Profile.Inset0ExtrusionFilamentPerMMFL;
			speed = _sessionSet.Profile.FLSpeed;
		}

		// The int cast truncates; for example, 45 * 0.5 = 22.5 becomes 22.
		speed = (int)(speed * timeCoefficient);
		collectionBuilder.AddMovePolygons(_slotP, _preparedPolygons, extrusion, speed);
	}

	public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default)
	{
		if (!_segmentPolygons.TrueAny())
		{
			return 0;
		}
		int feedrate;
		long configuredWPUM;
		if (LayerIndex == 0)
		{
			feedrate = _sessionSet.Profile.FLSpeed;
			configuredWPUM = _sessionSet.Profile.Inset0EWUMFL;
		}
		else
		{
			feedrate = _sessionSet.Profile.Inset0Speed;
			configuredWPUM = _sessionSet.Profile.Inset0EWUM;
		}

		// The extra argument is 1.5 times the configured width, truncated to int; for example, a
		// width of 400 gives 600. lastPointRef is passed by ref so the optimizer can update it.
		var clipPerimetersOptimize = _polygonOptimizerWrapper.Optimize(_segmentPolygons, PolygonOptimizer.GetPointByClosestPoint, ref lastPointRef, (int)(configuredWPUM * 1.5));

		// Joining into snakes uses the unscaled width.
		_preparedPolygons = _polygonOptimizerWrapper.TryGetSnakes(clipPerimetersOptimize, configuredWPUM);
		_preparedPolygons.ForEach(p => SetPolygonZ(p));

		// The time is estimated at the same layer-dependent feedrate chosen above.
		return collectionBuilder.GetTimeForSegments(_preparedPolygons, feedrate);
	}
	public IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = default)
	{
		// Reads the raw _segmentPolygons, so it gives an answer before Prepare.
		return _polygonOptimizerWrapper.GetClosestPoint(_segmentPolygons, PolygonOptimizer.GetPointByClosestPoint, lastPoint);
	}

	public void SetPrepared(List<List<Segment>> prepared)
	{
		_preparedPolygons = prepared;
	}


	[ExcludeFromCodeCoverage]
	public MicroInfill(MicroInfill other, long absoluteZUM, int layerIndex) : this(other._sessionSet, other._polygonOptimizerWrapper, absoluteZUM, layerIndex)
	{
		if (other.SegmentPolygons.TrueAny())
		{
			// The readonly fields can be replaced here because this is still constructor code;
			// otherwise the copy keeps the empty lists from the chained constructor.
			_segmentPolygons = other.SegmentPolygons.Clone();
		}
		if (other.AreaOccupied.TrueAny())
		{
			_areaOccupied = other.AreaOccupied.Clone();
		}
	}

	[ExcludeFromCodeCoverage]
	public IMicroInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex)
	{
		return new MicroInfill(this, absoluteZUM, layerIndex);
	}

	public bool NeedOverrideFanSpeed()
	{
		return false;
	}


	public int GetFanSpeed()
	{
		return 0;
	}

	private void SetPolygonZ(List<Segment> p)
	{
		p.SetZ(AbsoluteZUM);
	}

	public IMicroInfill TakeMicroInfillByArea(List<List<IntPoint>> area)
	{
		// A new instance is returned even when no polygon lies in the area.
		var microInfill = new MicroInfill(_sessionSet, _polygonOptimizerWrapper, AbsoluteZUM, LayerIndex);
		if (SegmentPolygons.TrueAny())
		{
			// Iterating backwards keeps RemoveAt safe and reverses the order of the moved
			// polygons.
			for (int i = SegmentPolygons.Count - 1; i >= 0; i--)
			{
				Segment segment = SegmentPolygons[i].First();
				// Each polygon is placed by the midpoint of its first segment. First() throws on
				// an empty polygon.
				if (((segment.StartPoint + segment.EndPoint) / 2L).IsInside(area))
				{
					microInfill.SegmentPolygons.Add(SegmentPolygons[i]);
					SegmentPolygons.RemoveAt(i);
				}
			}
		}
		return microInfill;
	}
}
