/*
 * Holds one support island on one layer: its perimeter and infill paths, the extrusion settings
 * that subclasses fill in, and the prepared path order. Prepare merges perimeters and infill,
 * orders them from the last nozzle position, stamps the layer height and returns their time.
 * GenerateBlocksToCollection then emits those prepared paths to the builder, so Prepare or
 * SetPrepared has to run first. GetClosestStartPoint answers the same nearest-point question
 * without storing any result. Cloning copies the island to another height and clears the prepared
 * state, so each copy is prepared again.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using System.Collections.Generic;
using System.Threading;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;
using System.Diagnostics.CodeAnalysis;
namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;

public abstract class SupportIsland : ISupportIsland, IGenerateBlocks
{
    protected readonly SessionSet SessionSet;
    protected readonly PolygonOptimizer _polygonOptimizerWrapper;
    /// <summary>
    /// Ordered output of Prepare or SetPrepared; it is consumed by GenerateBlocksToCollection and
    /// cleared by cloning.
    /// </summary>
    protected List<List<Segment>> _preparedPolygons;
    protected int _speed;
    protected int _extrusionWidthMicrons;
    protected double _filamentPerMM;
    protected EntityType _entityType;
    public long AbsoluteZUM { get; private set; }
    public int LayerIndex { get; private set; }

    public List<List<IntPoint>> Contour { get; protected set; }
    public List<List<Segment>> Perimeters { get; protected set; }
    public List<List<Segment>> Infill { get; protected set; }
    public ISEMPPPlastic SlotP { get; protected set; }

    public SupportIsland(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
    {
        SessionSet = sessionSet;
        Contour = [];
        Infill = [];
        LayerIndex = layerIndex;
        AbsoluteZUM = absoluteZUM;
        _polygonOptimizerWrapper = polygonOptimizerWrapper;
        Perimeters = [];
    }

    public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1.0, GenerationService generationData = null, CancellationToken token = new())
    {
        if (_preparedPolygons.TrueAny() == false)
        {
            return;
        }

        // The scaled value replaces the stored speed, so it stays in effect after this call. For
        // example, 40 with a coefficient of 0.5 becomes 20.
        _speed = (int)(_speed * timeCoefficient);
        collectionBuilder.AddMovePolygons(SlotP, _preparedPolygons, _filamentPerMM, _speed);
    }

    /// <summary>
    /// Returns 0 without touching lastPointRef when there is nothing to print.
    /// </summary>
    public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = new())
    {

        if (IsEmpty())
        {
            return 0;
        }
        // Perimeters go in before infill.
        var sourcePolygons = new List<List<Segment>>();

        if (Perimeters.TrueAny())
        {
            sourcePolygons.AddRange(Perimeters);
        }

        if (Infill.TrueAny())
        {
            sourcePolygons.AddRange(Infill);
        }

        // The search distance is one and a half extrusion widths, truncated by the cast. For
        // example, 401 becomes 601.
        _preparedPolygons = _polygonOptimizerWrapper.Optimize(sourcePolygons, PolygonOptimizer.GetPointByClosestPoint, ref lastPointRef, (int)(_extrusionWidthMicrons * 1.5));
        // Every prepared polygon gets this island's Z.
        _preparedPolygons.ForEach(p => p.SetZ(AbsoluteZUM));
        // Time is computed with the current speed, before any coefficient is applied in
        // GenerateBlocksToCollection.
        return collectionBuilder.GetTimeForSegments(_preparedPolygons, _speed);
    }

    public IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = new())
    {
        var sourcePolygons = new List<List<Segment>>();

        if (Perimeters.TrueAny())
        {
            sourcePolygons.AddRange(Perimeters);
        }

        if (Infill.TrueAny())
        {
            sourcePolygons.AddRange(Infill);
        }

        return _polygonOptimizerWrapper.GetClosestPoint(sourcePolygons, PolygonOptimizer.GetPointByClosestPoint, lastPoint);
    }
    public virtual ISupportIsland CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex)
    {
        // MemberwiseClone copies fields shallowly, so the session and optimizer stay shared. The
        // three collections are then rebuilt from each polygon's Clone.
        var clone = (SupportIsland)MemberwiseClone();
        clone.AbsoluteZUM = absoluteZUM;
        clone.LayerIndex = layerIndex;
        clone.Perimeters = Perimeters.Select(p => p.Clone()).ToList();
        clone.Infill = Infill.Select(p => p.Clone()).ToList();
        clone.Contour = Contour.Select(p => p.Clone()).ToList();
        // The prepared paths belong to the old height, so the clone must be prepared again.
        clone._preparedPolygons = null;
        return clone;
    }

    public void SetPrepared(List<List<Segment>> prepared)
    {
        _preparedPolygons = prepared;
    }

    [ExcludeFromCodeCoverage]
    public List<IntPoint> GetConvex()
    {
        // Returns null when there is no contour. Otherwise all rings are merged into one point
        // list before the hull is taken.
        if (Contour.TrueAny() == false)
        {
            return null;
        }
        return Contour.Flatten().GetConvexHull();
    }

    public bool IsEmpty()
    {
        // Contour is not considered, so an island with only a contour counts as empty.
        return Perimeters.TrueAny() == false && Infill.TrueAny() == false;
    }

    public bool NeedOverrideFanSpeed()
    {
        return false;
    }

    public int GetFanSpeed()
    {
        return 0;
    }
}
