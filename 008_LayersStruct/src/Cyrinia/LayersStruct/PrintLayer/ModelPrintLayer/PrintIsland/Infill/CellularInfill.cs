/*
 * Holds one layer's cellular plastic infill and turns it into print moves. Prepare orders the raw
 * SegmentPolygons with the polygon optimizer, starting from the caller's last point. It then joins
 * them into snakes, stamps them with the layer Z and returns their print time.
 * GenerateBlocksToCollection later sends those prepared polygons to the builder, with a filament
 * rate and speed chosen by layer and fiber settings. So Prepare, or SetPrepared, must run before
 * generation. The copy constructor re-places the raw polygons at a new Z, and
 * TakeCellularInfillByArea splits polygons off into a new object.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using IntPoint = MSClipperLib.IntPoint;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.BlockFactory;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;

public class CellularInfill : ICellularInfill, IGenerateBlocks
{
    private readonly SessionSet _sessionSet; //Настройки печати для использования в дочерних объектах
    /// <summary>
    /// Ordered snake polygons ready for output, written by Prepare or SetPrepared and read by
    /// GenerateBlocksToCollection; no constructor sets them, so a new or cloned object needs one of
    /// those calls before it can produce moves.
    /// </summary>
    private List<List<Segment>> _preparedPolygons;
    private readonly PolygonOptimizer _polygonOptimizerWrapper;

    public long AbsoluteZUM { get; private set; } //Z слоя печати
    public int LayerIndex { get; private set; } //Номер макрослоя
    /// <summary>
    /// Raw, unordered infill polygons for this layer; Prepare reads them, TakeCellularInfillByArea
    /// moves entries out of this list, and the copy constructor swaps the empty list for a clone.
    /// </summary>
    public List<List<Segment>> SegmentPolygons { get; }
    public ISEMPPPlastic Slot { get; } //Ячейка в которую завернётся пластик печати

    public CellularInfill(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
    {
        _sessionSet = sessionSet;
        AbsoluteZUM = absoluteZUM;
        SegmentPolygons = new List<List<Segment>>();
        Slot = _sessionSet.InfillPlasticCellularSlot;
        _polygonOptimizerWrapper = polygonOptimizerWrapper;
        LayerIndex = layerIndex;
    }
    
    public void GenerateBlocksToCollection(
        ref IPPBlocksCollectionBuilder collectionBuilder,
        double timeCoefficient = 1,
        GenerationService generationData = null, 
        CancellationToken token = default)
    {
        // Nothing prepared means no moves are added to the builder.
        if (!_preparedPolygons.TrueAny())
        {
            return;
        }
        double filament;
        int speed;

        // Plastic-only printing: layer 0, tested here by the builder's CurrentLayer rather than
        // this object's LayerIndex, takes the first-layer filament rate and FLSpeed, every other
        // layer the cellular rate and speed.
        if (!_sessionSet.Profile.GenerateFiberPerimeters && !_sessionSet.Profile.GenerateFiberInfill)
        {
            filament = (collectionBuilder.CurrentLayer == 0)
                ? _sessionSet.Profile.InfillPCellularExtrusionFilamentPerMMFL
                : _sessionSet.Profile.InfillPCellularExtrusionFilamentPerMM;
            speed = (collectionBuilder.CurrentLayer == 0) ? _sessionSet.Profile.FLSpeed : _sessionSet.Profile.InfillPCellularSpeed;
        }
        else
        {
            // With fiber enabled, both branches below pick the same pair: the fiber first-layer
            // plastic rate with FLSpeed on layer 0, the plain cellular rate and speed elsewhere.
            if (_sessionSet.Profile.InfillSBottomLayerCount == 0)
            {
                if (collectionBuilder.CurrentLayer == 0)
                {
                    speed = _sessionSet.Profile.FLSpeed;
                    filament = _sessionSet.Profile.InfillPCellularExtrusionFilamentPerMMFiberFL;
                }
                else
                {
                    speed = _sessionSet.Profile.InfillPCellularSpeed;
                    filament = _sessionSet.Profile.InfillPCellularExtrusionFilamentPerMM;
                }
            }
            else
            {
                //Если дно детали заполняется отдельными слоями
                if (collectionBuilder.CurrentLayer == 0)
                {
                    speed = _sessionSet.Profile.FLSpeed;
                    filament = _sessionSet.Profile.InfillPCellularExtrusionFilamentPerMMFiberFL;
                }
                else
                {
                    speed = _sessionSet.Profile.InfillPCellularSpeed;
                    filament = _sessionSet.Profile.InfillPCellularExtrusionFilamentPerMM;
                }
            }
        }

        // Scales the speed for output, e.g. 40 with a coefficient of 0.75 gives 30;
        // Convert.ToInt32 rounds to nearest even, so 22.5 becomes 22.
        speed = Convert.ToInt32(speed * timeCoefficient);

        // Every prepared polygon goes into the shared cellular plastic slot with one filament rate
        // and one speed.
        collectionBuilder.AddMovePolygons(Slot, _preparedPolygons, filament, speed);
    }

    public double Prepare(
        IPPBlocksCollectionBuilder collectionBuilder,
        ref MSClipperLib.IntPoint lastPointRef,
        CancellationToken cancellationToken = default)
    {
        // An empty layer takes no time and leaves the prepared polygons as they were.
        if (!SegmentPolygons.TrueAny())
        {
            return 0;
        }
        
        int speed;
        long nozzlePerLineUM;
        // Only the speed depends on the layer; the extrusion width is the cellular one on every
        // layer.
        if (LayerIndex == 0)
        {
            speed = _sessionSet.Profile.FLSpeed;
            nozzlePerLineUM = _sessionSet.Profile.InfillPCellularEWUM;
        }
        else
        {
            speed = _sessionSet.Profile.InfillPCellularSpeed;
            nozzlePerLineUM = _sessionSet.Profile.InfillPCellularEWUM;
        }

        // Orders the polygons by closest point from lastPointRef, passed by reference so the
        // caller sees whatever point the optimizer leaves; the last argument is one and a half
        // line widths, e.g. 400 µm gives 600.
        List<List<Segment>> optimizedList = _polygonOptimizerWrapper.Optimize(
            SegmentPolygons,
            PolygonOptimizer.GetPointByClosestPoint,
            ref lastPointRef,
            (int)(nozzlePerLineUM * 1.5));
        // Joins the ordered polygons into snakes using the line width as the spacing argument.
        _preparedPolygons = _polygonOptimizerWrapper.TryGetSnakes(
            optimizedList,
            nozzlePerLineUM);
        
        // Puts every prepared polygon at this layer's absolute Z before time is measured or moves
        // are built.
        _preparedPolygons.ForEach(p => p.SetZ(AbsoluteZUM));
        
        // Time uses the unscaled speed; timeCoefficient only applies later, in
        // GenerateBlocksToCollection.
        return collectionBuilder.GetTimeForSegments(_preparedPolygons, speed);
    }

    /// <summary>
    /// Works on the raw SegmentPolygons, so it can be called before Prepare.
    /// </summary>
    public IntPoint GetClosestStartPoint(MSClipperLib.IntPoint lastPoint, CancellationToken token = default)
    {
        return _polygonOptimizerWrapper.GetClosestPoint(
            SegmentPolygons,
            PolygonOptimizer.GetPointByClosestPoint,
            lastPoint);
    }

    /// <summary>
    /// Takes polygons as given: no optimization, snake joining or Z stamping happens here.
    /// </summary>
    public void SetPrepared(List<List<Segment>> preparedPolygons)
    {
        _preparedPolygons = preparedPolygons;
    }

    /// <summary>
    /// Chains to the main constructor for settings and the new Z, then deep-clones the raw
    /// polygons; prepared polygons are not copied.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public CellularInfill(CellularInfill other, long absoluteZUM, int layerIndex): this(other._sessionSet, other._polygonOptimizerWrapper, absoluteZUM, layerIndex)
    {
        if (other.SegmentPolygons.TrueAny())
        {
            SegmentPolygons = PolygonHelper.Clone(other.SegmentPolygons);
        }
    }

    [ExcludeFromCodeCoverage]
    public ICellularInfill CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex)
    {
        return new CellularInfill(this, absoluteZUM, layerIndex);
    }

    /// <summary>
    /// Cellular infill never asks for a fan override, so the zero speed below goes with that.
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
    /// Moves every polygon whose first segment's midpoint lies inside area into a new infill at the
    /// same Z and layer, and removes it from this one.
    /// </summary>
    public ICellularInfill TakeCellularInfillByArea(List<List<IntPoint>> area)
    {
        CellularInfill addition = new CellularInfill(_sessionSet, _polygonOptimizerWrapper, AbsoluteZUM, LayerIndex);
        if (SegmentPolygons.TrueAny())
        {
            // Walks backward so RemoveAt does not shift the indices still to be visited; the moved
            // polygons end up in reverse order.
            for (int i = SegmentPolygons.Count - 1; i >= 0; i--)
            {
                // An empty polygon would make First throw, so every entry is expected to hold at
                // least one segment.
                Segment t = SegmentPolygons[i].First();
                // The test point is the midpoint of the first segment, e.g. (0,0)–(10,0) gives
                // (5,0).
                if (((t.StartPoint + t.EndPoint) / 2).IsInside(area))
                {
                    addition.SegmentPolygons.Add(SegmentPolygons[i]);
                    SegmentPolygons.RemoveAt(i);
                }
            }
        }

        return addition;
    }
}
