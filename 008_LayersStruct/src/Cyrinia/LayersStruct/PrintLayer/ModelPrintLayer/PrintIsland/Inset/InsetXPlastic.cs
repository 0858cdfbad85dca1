/*
 * Holds one layer's outer and inner perimeter paths, stored as groups of segment lists, at a given
 * Z and layer index, and turns them into timed extrusion moves. Prepare must run first, or
 * SetPrepared must be called: it orders inners and then outers from the caller's last point, trims
 * each path, stamps Z, stores the result and returns the estimated time.
 * GenerateBlocksToCollection then picks extrusion and speed from the profile and passes the stored
 * paths to the builder. TakeInsetXPByArea and the copy constructor split or clone the path lists
 * into new instances.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;

public sealed class InsetXPlastic : IInsetXPlastic, IGenerateBlocks
{
    private readonly ISEMPPPlastic _insetPlasticSlot;
    /// <summary>
    /// Null until Prepare or SetPrepared assigns it; holds the flat, print-ordered path list that
    /// GenerateBlocksToCollection emits.
    /// </summary>
    private List<List<Segment>> _prepared;
    /// <summary>
    /// Each element is a group of paths, and each path is a list of segments; Outers and Inners
    /// return these same lists, so callers can change them in place.
    /// </summary>
    private readonly List<List<List<Segment>>> _outers;
    private readonly List<List<List<Segment>>> _inners;
    private readonly SessionSet _sessionSet;
    private readonly PolygonOptimizer _polygonOptimizer;
    private long _absoluteZUM;
    private int _layerIndex;

    public List<List<List<Segment>>> Outers => _outers;
    public List<List<List<Segment>>> Inners => _inners;
    public long AbsoluteZUM { get => _absoluteZUM; private set => _absoluteZUM = value; }
    public int LayerIndex { get => _layerIndex; private set => _layerIndex = value; }

    public InsetXPlastic(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
    {
        _sessionSet = sessionSet;
        _insetPlasticSlot = _sessionSet.InsetPlasticSlot;
        _polygonOptimizer = polygonOptimizerWrapper;
        _outers = [];
        _inners = [];
        AbsoluteZUM = absoluteZUM;
        LayerIndex = layerIndex;
    }

    #region GenerateBlocks

    public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, double timeCoefficient = 1, GenerationService generationData = default, CancellationToken token = default)
    {
        // Nothing is emitted when no prepared paths exist.
        if (!_prepared.TrueAny()) { return; }

        double extrusionFilament;
        int speed;
        if (_sessionSet.Profile.GenerateFiberPerimeters || _sessionSet.Profile.GenerateFiberInfill)
        {
            // With fiber enabled, layer 0 uses the fiber first-layer extrusion and the first-layer
            // speed; any other layer uses the regular values.
            if (collectionBuilder.CurrentLayer != 0)
            {
                extrusionFilament = _sessionSet.Profile.InsetXPExtrusionFilamentPerMM;
                speed = _sessionSet.Profile.InsetXPSpeed;
            }
            else
            {
                extrusionFilament = _sessionSet.Profile.InsetXPExtrusionFilamentNoSolidPerMMFiberFL;
                speed = _sessionSet.Profile.FLSpeed;
            }
        }
        else
        {
            if (collectionBuilder.CurrentLayer == 0)
            {
                // Bitwise OR of the two counts: with non-negative counts it is above zero when
                // either the top or the bottom solid layer count is nonzero.
                extrusionFilament = (_sessionSet.Profile.InfillSTopLayerCount | _sessionSet.Profile.InfillSBottomLayerCount) > 0
                    ? _sessionSet.Profile.InsetXPExtrusionFilamentPerMMFL
                    : _sessionSet.Profile.InsetXPExtrusionFilamentNoSolidPerMMFL;
                speed = _sessionSet.Profile.FLSpeed;
            }
            else
            {
                extrusionFilament = _sessionSet.Profile.InsetXPExtrusionFilamentPerMM;
                speed = _sessionSet.Profile.InsetXPSpeed;
            }
        }
        // Scaling truncates toward zero, for example 45 * 0.5 = 22.5 becomes 22.
        speed = (int)(speed * timeCoefficient);

        collectionBuilder.AddMovePolygons(_insetPlasticSlot, _prepared, extrusionFilament, speed);
    }

    public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default)
    {
        if (!(Outers.TrueAny() || Inners.TrueAny())) { return (0); }

        var speed = LayerIndex != 0
            ? _sessionSet.Profile.InsetXPSpeed
            : _sessionSet.Profile.FLSpeed;

        // This value, not the speed, is what the optimizer and TrimPolygon receive; layer 0 uses
        // its first-layer variant.
        var speedMMpS = LayerIndex != 0
            ? _sessionSet.Profile.InsetXPEWUM
            : _sessionSet.Profile.InsetXPEWUMFL;

        #region Optimize

        // Reset on each call, so calling Prepare again does not append to earlier results.
        _prepared = [];

        // Inners are optimized before outers and share lastPointRef, so the outer pass starts
        // where the inner pass ended, and inners come first in print order.
        var inneres = _polygonOptimizer.OptimizeWithNesting(Inners.GetReverse(), ref lastPointRef, speedMMpS); // Optimize Inner

        if (inneres.TrueAny())
        {
            _prepared.AddRange(inneres);
        }

        var outers = _polygonOptimizer.OptimizeWithNesting(Outers.GetReverse(), ref lastPointRef, speedMMpS); // Optimize Outer

        if (outers.TrueAny())
        {
            _prepared.AddRange(outers);
        }

        #endregion

        #region TrimPolygon

        bool isFirstSegment = true;
        for (int i = 0; i < _prepared.Count; ++i)
        {
            var item = _prepared[i];

            if (!isFirstSegment)
            {
                var lc = item.Count;

                // Maps any index, negative included, into 0..3, for example -1 becomes 3 and 6
                // becomes 2, so take is 0, 1/4, 2/4 or 3/4 of the segment count.
                var layerIndex = (LayerIndex % 4 + 4) % 4;

                var take = lc * layerIndex / 4;

                Shift(item, take);
            }

            // TrimPolygon receives item by ref and may replace it, which is why the list slot is
            // reassigned afterwards.
            _polygonOptimizer.TrimPolygon(ref item, speedMMpS, _sessionSet.Profile.TrimGapRatio);

            item.SetZ(AbsoluteZUM);

            _prepared[i] = item;
        }

        #endregion

        // The time estimate uses the unscaled profile speed, not the timeCoefficient applied
        // later.
        return (collectionBuilder.GetTimeForSegments(_prepared, speed));
    }

    /// <summary>
    /// Rotates the list left in place. For five items and count 7, 7 % 5 = 2 gives [c,d,e,a,b];
    /// count -1 becomes 4, which amounts to a rotation right by one.
    /// </summary>
    private static void Shift<T>(List<T> list, int count)
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list));
        }

        int length = list.Count;
        if (length == 0) { return; }

        count %= length;
        if (count < 0)
        {
            count += length;
        }

        if (count == 0) { return; }

        var head = list.GetRange(0, count);
        list.RemoveRange(0, count);
        list.AddRange(head);
    }

    public MSClipperLib.IntPoint GetClosestStartPoint(MSClipperLib.IntPoint lastPoint,
        CancellationToken token = default)
    {
        // What we do: Choose first point time-closest from LastPoint

        if (Inners.TrueAny())
        {
            // Inners are checked before outers, in the same order Prepare uses; when both are
            // empty, lastPoint is returned unchanged.
            return _polygonOptimizer.GetClosestPoint(Inners.Last(), PolygonOptimizer.GetPointBySeamHiding, lastPoint);
        }

        if (Outers.TrueAny())
        {
            return _polygonOptimizer.GetClosestPoint(Outers.Last(), PolygonOptimizer.GetPointBySeamHiding, lastPoint);
        }

        return lastPoint;
    }

    public void SetPrepared(List<List<Segment>> prepared)
    {
        // Bypasses Prepare, so no optimization, trimming or Z stamping is applied to these paths.
        _prepared = prepared;
    }

    #endregion

    public IInsetXPlastic CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex) => new InsetXPlastic(this, absoluteZUM, layerIndex);

    [ExcludeFromCodeCoverage]
    public InsetXPlastic(InsetXPlastic insetXPlastic, long absoluteZUM, int layerIndex): this(insetXPlastic._sessionSet
        , insetXPlastic._polygonOptimizer, absoluteZUM, layerIndex)
    {
        // The chained constructor has already created empty lists; they are replaced only when the
        // source has groups, with each group cloned.
        if (insetXPlastic.Outers.TrueAny()) { _outers = [.. insetXPlastic.Outers.Select((p) => p.Clone())]; }
        if (insetXPlastic.Inners.TrueAny()) { _inners = [.. insetXPlastic.Inners.Select((p) => p.Clone())]; }
    }

    /// <summary>
    /// This block never requests a fan override and reports fan speed 0.
    /// </summary>
    public bool NeedOverrideFanSpeed() => false;

    public int GetFanSpeed() => 0;

    /// <summary>
    /// Moves out of this instance each path whose first segment starts inside area, so every path
    /// must contain at least one segment for First to succeed.
    /// </summary>
    public IInsetXPlastic TakeInsetXPByArea(List<List<IntPoint>> area)
    {
        var outPolygon = new InsetXPlastic(_sessionSet, _polygonOptimizer, AbsoluteZUM, LayerIndex);

        if (Outers.TrueAny())
        {
            // Both loops run backward, so RemoveAt does not shift the indexes still to be visited.
            for (int i = Outers.Count - 1; i >= 0; i--)
            {
                var res = new List<List<Segment>>();
                for (int j = Outers[i].Count - 1; j >= 0; j--)
                {
                    if (Outers[i][j].First().StartPoint.IsInside(area))
                    {
                        res.Add(Outers[i][j]);
                        Outers[i].RemoveAt(j);
                    }
                }

                // Paths were collected last to first; reversing restores their original order
                // within the group.
                res.Reverse();

                if (res.TrueAny())
                {
                    outPolygon.Outers.Add(res);
                }

                // Groups emptied by the move are dropped from this instance.
                if (Outers[i].Count == 0)
                {
                    Outers.RemoveAt(i);
                }
            }

            // Groups were added last to first. For groups [A,B,C] where only A and C match, the
            // new instance gets [C',A'], and this reversal makes it [A',C'].
            outPolygon.Outers.Reverse();
        }

        if (Inners.TrueAny())
        {
            for (int i = Inners.Count - 1; i >= 0; i--)
            {
                var res = new List<List<Segment>>();
                for (int j = Inners[i].Count - 1; j >= 0; j--)
                {
                    if (Inners[i][j].First().StartPoint.IsInside(area))
                    {
                        res.Add(Inners[i][j]);
                        Inners[i].RemoveAt(j);
                    }
                }

                res.Reverse();

                if (res.TrueAny())
                {
                    outPolygon.Inners.Add(res);
                }

                if (Inners[i].Count == 0)
                {
                    Inners.RemoveAt(i);
                }
            }

            outPolygon.Inners.Reverse();
        }

        return outPolygon;
    }
}
