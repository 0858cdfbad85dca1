/*
 * Holds a layer's fiber infill as PolygonFiber entries, each with a Polygon and a Tail segment
 * list, at a fixed Z (AbsoluteZUM) and layer index. Prepare orders the entries from the last
 * nozzle point, stamps both lists with this Z, stores the result in _preparedPolygons and returns
 * an estimated print time. SetPrepared stores an already ordered list instead.
 * TakeFiberInfillByArea moves entries into a new instance of the same concrete type. The copying
 * constructor clones the geometry.
 */
using System.Diagnostics.CodeAnalysis;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;

public abstract class FiberInfill : IFiberInfill, IGenerateBlocks
{
	protected readonly SessionSet SessionSet;
	protected readonly PolygonOptimizer _polygonOptimizerWrapper;
	/// <summary>
	/// The fiber slot is read from the session once, at construction.
	/// </summary>
	protected readonly ISEMPPComposite _slotC;

	public long AbsoluteZUM { get; private set; }

	public int LayerIndex { get; private set; }

	protected double _filamentPlasticPerMM;

	protected double _fiberPerMM;

	protected List<PolygonFiber> _preparedPolygons;

	public List<PolygonFiber> Polygons { get; } = new List<PolygonFiber>();


	public double _speedCoefficient;

	public FiberInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
	{
		SessionSet = sessionSet;
		_polygonOptimizerWrapper = polygonOptimizerWrapper;
		_slotC = SessionSet.InfillFiberSlot;
		AbsoluteZUM = absoluteZUM;
		LayerIndex = layerIndex;
	}

	public abstract void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1,
		GenerationService? generationData = null, CancellationToken token = default);

	[ExcludeFromCodeCoverage]
	public abstract IFiberInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex);

	/// <summary>
	/// Готовим полигоны к построению блоков.
	/// </summary>
	public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default)
	{
		// With nothing to print the time is 0, and _preparedPolygons keeps whatever it held
		// before.
		if (!Polygons.TrueAny())
		{
			return 0;
		}

		var feedrate = SessionSet.Profile.FiberNormalMaxSpeed;
		// Polygons.ToList() hands the optimizer a new list, not the Polygons list itself;
		// lastPointRef is passed by ref so the optimizer can move it on for the next element.
		_preparedPolygons = _polygonOptimizerWrapper.OptimizeByStartPoint(Polygons.ToList(), ref lastPointRef);

		_preparedPolygons.ForEach(it => SetPolygonOutZ(it.Polygon));
		// Tails get the same Z as their polygons.
		_preparedPolygons.ForEach(it => SetPolygonTailZ(it.Tail));
		// Only the Polygon segments are timed, at FiberNormalMaxSpeed; tails add nothing to the
		// estimate.
		return collectionBuilder.GetTimeForSegments(_preparedPolygons.Select(p => p.Polygon).ToList(), feedrate);
	}

	public IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = default)
	{
		// Works on the unordered Polygons, so Prepare is not needed first.
		return _polygonOptimizerWrapper.GetClosestPointByStartPoint(Polygons, lastPoint);
	}


	/// <summary>
	/// Skips the Z stamping that Prepare does.
	/// </summary>
	public void SetPrepared(List<PolygonFiber> prepared)
	{
		_preparedPolygons = prepared;
	}


	[ExcludeFromCodeCoverage]
	public FiberInfill(FiberInfill other, long absoluteZUM, int layerIndex) : this(other.SessionSet, other._polygonOptimizerWrapper, absoluteZUM, layerIndex)
	{
		if (other.Polygons.TrueAny())
		{
			var list = new List<PolygonFiber>();
			foreach (var item in other.Polygons)
			{
				// Each polygon and tail is cloned rather than shared, so changing Z on the copy
				// does not touch the source. _preparedPolygons is not copied.
				list.Add(new PolygonFiber(item.Polygon.Clone(), item.Tail.Clone()));
			}

			Polygons = new List<PolygonFiber>(list);
		}
	}

	public bool NeedOverrideFanSpeed()
	{
		return false;
	}


	public int GetFanSpeed()
	{
		return 0;
	}

	private void SetPolygonOutZ(List<Segment> p)
	{
		p.SetZ(AbsoluteZUM);
	}

	private void SetPolygonTailZ(List<Segment> p)
	{
		p.SetZ(AbsoluteZUM);
	}

	public IFiberInfill TakeFiberInfillByArea(List<List<IntPoint>> area)
	{
		IFiberInfill fiberInfill;
		// The exact type is compared, so a subclass of either type reaches the exception.
		if (GetType() == typeof(FiberInfillCellular))
		{
			fiberInfill = new FiberInfillCellular(SessionSet, _polygonOptimizerWrapper, AbsoluteZUM, LayerIndex);
		}
		else if (GetType() == typeof(FiberInfillSolid))
		{
			fiberInfill = new FiberInfillSolid(SessionSet, _polygonOptimizerWrapper, AbsoluteZUM, LayerIndex);
		}
		else
		{
			throw new Exception("Not implemented");
		}
		if (Polygons.TrueAny())
		{
			// Walking backwards keeps RemoveAt from shifting entries that are still to be visited.
			// It also puts the moved entries into the new list in reverse order.
			for (int i = Polygons.Count - 1; i >= 0; i--)
			{
				Segment segment = Polygons[i].Polygon.First();
				// The whole entry is placed by the midpoint of its first segment. For example,
				// start (0,0) and end (10,4) give (5,2). First() throws on an empty polygon.
				if (((segment.StartPoint + segment.EndPoint) / 2L).IsInside(area))
				{
					// The same PolygonFiber object is moved, not copied.
					fiberInfill.Polygons.Add(Polygons[i]);
					Polygons.RemoveAt(i);
				}
			}
		}
		return fiberInfill;
	}
}
