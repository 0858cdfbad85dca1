/*
 * Holds the fiber inset polygons of one layer and turns them into print moves. Prepare orders the
 * polygons from the last tool position, writes the layer height into the Z of each polygon and
 * tail, and returns an estimated print time. GenerateBlocksToCollection then picks filament and
 * fiber extrusion rates and a speed coefficient from the profile and hands the prepared list to
 * the builder. Generation reads only the prepared list, never Polygons, so Prepare or SetPrepared
 * must run first. Copies for other heights and splits by area create new instances that share the
 * session and optimizer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;
namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;

public class InsetXFiber : IInsetXFiber, IGenerateBlocks
{
	private readonly SessionSet _sessionSet;

	private readonly ISEMPPComposite _insetFiberSlot;

	private readonly PolygonOptimizer _polygonOptimizer;

	/// <summary>
	/// Ordered, Z-stamped list set by Prepare or SetPrepared; it is what GenerateBlocksToCollection
	/// emits.
	/// </summary>
	private List<PolygonFiber> _preparedPolygons;

	public long AbsoluteZUM { get; private set; }

	public int LayerIndex { get; private set; }

	[ExcludeFromCodeCoverage]
	public List<PolygonFiber> Polygons { get; }

	[ExcludeFromCodeCoverage]
	public List<List<List<IntPoint>>> AreaOccupied { get; set; }

	public InsetXFiber(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
	{
		_sessionSet = sessionSet;
		AreaOccupied = new List<List<List<IntPoint>>>();
		Polygons = new List<PolygonFiber>();
		_polygonOptimizer = polygonOptimizerWrapper;
		LayerIndex = layerIndex;
		AbsoluteZUM = absoluteZUM;
		_insetFiberSlot = _sessionSet.InsetFiberSlot;
	}

	public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1.0, GenerationService generationData = null, CancellationToken token = default(CancellationToken))
	{
		double fiberExtrusionPerMM = default(double);
		if (!_preparedPolygons.TrueAny())
		{
			return;
		}
		int infillSBottomLayerCount = ((ProfileTotal)_sessionSet.Profile).InfillSBottomLayerCount;
		int macroLayerHeightUM = ((ProfileTotal)_sessionSet.Profile).MacroLayerHeightUM;
		int flthicknessUM = ((ProfileTotal)_sessionSet.Profile).FLThicknessUM;
		int fiberFLThicknessUM = ((ProfileTotal)_sessionSet.Profile).FiberFLThicknessUM;
		// Height compared with the builder's current Z to choose the fiber-first-layer rates. For
		// example, 3 bottom layers, macro height 300, FL 200 and fiber FL 150 give 2*300+200+150 =
		// 950.
		int fiberFirstLayerZUM = (infillSBottomLayerCount - 1) * macroLayerHeightUM + flthicknessUM + fiberFLThicknessUM;
		double filamentExtrusionPerMM;
		var speedCoeff = ((ProfileTotal)_sessionSet.Profile).InsetXFSpeedCoeff;
		// With fiber perimeters or infill enabled and no bottom layers, layer 0 takes the
		// fiber-first-layer filament rate and speed. With bottom layers, layer 0 takes the FL
		// rate, and the layer at fiberFirstLayerZUM takes the fiber-first-layer rate and speed.
		// Every other case keeps the normal rate and InsetXFSpeedCoeff. The fiber rate is the same
		// in every branch.
		if (((ProfileTotal)_sessionSet.Profile).GenerateFiberPerimeters || ((ProfileTotal)_sessionSet.Profile).GenerateFiberInfill)
		{
			if (((ProfileTotal)_sessionSet.Profile).InfillSBottomLayerCount == 0)
			{
				if (collectionBuilder.CurrentLayer == 0)
				{
					filamentExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFilamentPerMMFiberFL;
					fiberExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFiberPerMM;
					speedCoeff = ((ProfileTotal)_sessionSet.Profile).FiberFLSpeedCoeff;
				}
				else
				{
					filamentExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFilamentPerMM;
					fiberExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFiberPerMM;
					_ = ((ProfileTotal)_sessionSet.Profile).InsetXFSpeedCoeff;
				}
			}
			else if (collectionBuilder.CurrentLayer == 0)
			{
				filamentExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFilamentPerMMFL;
				fiberExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFiberPerMM;
				_ = ((ProfileTotal)_sessionSet.Profile).InsetXFSpeedCoeff;
			}
			else if (collectionBuilder.CurrentZUM == fiberFirstLayerZUM)
			{
				filamentExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFilamentPerMMFiberFL;
				fiberExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFiberPerMM;
				speedCoeff = ((ProfileTotal)_sessionSet.Profile).FiberFLSpeedCoeff;
			}
			else
			{
				filamentExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFilamentPerMM;
				fiberExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFiberPerMM;
				_ = ((ProfileTotal)_sessionSet.Profile).InsetXFSpeedCoeff;
			}
		}
		else if (collectionBuilder.CurrentLayer == 0)
		{
			filamentExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFilamentPerMMFL;
			fiberExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFiberPerMM;
			_ = ((ProfileTotal)_sessionSet.Profile).InsetXFSpeedCoeff;
		}
		else
		{
			filamentExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFilamentPerMM;
			fiberExtrusionPerMM = _sessionSet.Profile.InsetXFExtrusionFiberPerMM;
			_ = ((ProfileTotal)_sessionSet.Profile).InsetXFSpeedCoeff;
		}
		// Moves are added in the order Prepare chose.
		collectionBuilder.AddMovePolygons(_insetFiberSlot, _preparedPolygons, filamentExtrusionPerMM, fiberExtrusionPerMM, speedCoeff);
	}

	/// <summary>
	/// Returns 0 when there is nothing to print. lastPointRef is passed by ref to the optimizer so
	/// that the next element can start from where this one leaves the tool.
	/// </summary>
	public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default(CancellationToken))
	{
		if (!Polygons.TrueAny())
		{
			return 0.0;
		}
		int fiberNormalMaxSpeed = ((ProfileTotal)_sessionSet.Profile).FiberNormalMaxSpeed;
		// The optimizer receives a copy of the list, so the order of Polygons itself is left as it
		// was.
		_preparedPolygons = _polygonOptimizer.OptimizeByStartPoint(Polygons.ToList(), ref lastPointRef);
		_preparedPolygons.ForEach(delegate(PolygonFiber p)
		{
			PolygonHelper.SetZ(p.Polygon, AbsoluteZUM);
		});
		_preparedPolygons.ForEach(delegate(PolygonFiber p)
		{
			PolygonHelper.SetZ(p.Tail, AbsoluteZUM);
		});
		// Time is estimated from the main polygons only, not the tails, at the profile's fiber
		// maximum speed.
		return collectionBuilder.GetTimeForSegments(_preparedPolygons.Select((PolygonFiber p) => p.Polygon).ToList(), fiberNormalMaxSpeed);
	}

	/// <summary>
	/// Uses the unprepared Polygons and changes no state.
	/// </summary>
	public IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = default(CancellationToken))
	{
		return _polygonOptimizer.GetClosestPointByStartPoint(Polygons, lastPoint);
	}

	public void SetPrepared(List<PolygonFiber> prepared)
	{
		_preparedPolygons = prepared;
	}

	/// <summary>
	/// Builds new PolygonFiber objects from cloned polygon and tail points, so SetZ on the copy's
	/// points does not reach the source's points. The prepared list is not carried over, so the
	/// copy must be prepared again.
	/// </summary>
	public InsetXFiber(InsetXFiber insetXfiber, long absoluteZUM, int layerIndex)
		: this(insetXfiber._sessionSet, insetXfiber._polygonOptimizer, absoluteZUM, layerIndex)
	{
		if (insetXfiber.Polygons.TrueAny())
		{
			List<PolygonFiber> list = new List<PolygonFiber>();
			using (List<PolygonFiber>.Enumerator enumerator = insetXfiber.Polygons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PolygonFiber current = enumerator.Current;
					list.Add(new PolygonFiber(PolygonHelper.Clone(current.Polygon), PolygonHelper.Clone(current.Tail)));
				}
			}
			Polygons = new List<PolygonFiber>(list);
		}
		if (insetXfiber.AreaOccupied.TrueAny())
		{
			AreaOccupied = PolygonHelper.Clone(insetXfiber.AreaOccupied);
		}
	}

	[ExcludeFromCodeCoverage]
	public IInsetXFiber CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex)
	{
		return new InsetXFiber(this, absoluteZUM, layerIndex);
	}

	/// <summary>
	/// Fiber insets never ask for a fan speed override.
	/// </summary>
	public bool NeedOverrideFanSpeed()
	{
		return false;
	}

	public int GetFanSpeed()
	{
		return 0;
	}

	/// <summary>
	/// Moves out of this instance every polygon whose first segment starts inside area. Walking
	/// backward lets RemoveAt run without shifting indices still to be visited.
	/// </summary>
	public IInsetXFiber TakeInsetXFByArea(List<List<IntPoint>> area)
	{
		InsetXFiber insetXFiber = new InsetXFiber(_sessionSet, _polygonOptimizer, AbsoluteZUM, LayerIndex);
		if (Polygons.TrueAny())
		{
			List<PolygonFiber> polygons = Polygons;
			for (int index = polygons.Count - 1; index >= 0; index--)
			{
				if (PolygonHelper.IsInside(polygons[index].Polygon.First().StartPoint, area))
				{
					insetXFiber.Polygons.Add(polygons[index]);
					polygons.RemoveAt(index);
				}
			}
			// Restores the source order. For example, with A, B, C where A and C are inside, the
			// loop collects C, A, which is reversed to A, C, and this instance keeps B.
			insetXFiber.Polygons.Reverse();
		}
		return insetXFiber;
	}
}
