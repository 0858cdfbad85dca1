/*
 * Builds the outermost perimeter (inset 0) of one island on one layer as segment loops for the
 * block collection. Loop groups are held in Outers and Inners. Prepare orders them through the
 * polygon optimizer, starting from the last nozzle point. It then rotates the first loop, trims
 * every loop, stamps Z and returns an estimated time. GenerateBlocksToCollection then emits the
 * prepared loops, or loops given through SetPrepared, with a speed and extrusion rate chosen by
 * first-layer and fiber settings. TakeInset0ByArea moves loops whose start lies in an area into a
 * new instance with the same settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using PolygonOptimizer = Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Services = Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct.PPBlocksCollection;
using MSClipperLib;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;

public class Inset0Plastic : IInset0Plastic, IGenerateBlocks
{
    private readonly SessionSet sessionSet;
    private readonly ISEMPPPlastic inset0OutPutSettings;
    private readonly PolygonOptimizer.PolygonOptimizer polygonOptimizer;

    /// <summary>
    /// For non-negative counts, the bitwise OR is above zero when either count is nonzero; for
    /// example, 0 | 3 = 3 gives true.
    /// </summary>
    private readonly bool isFiberExtrusion;

    public long AbsoluteZUM { get; private set; }
    public int LayerIndex { get; private set; }

    /// <summary>
    /// Set by Prepare or SetPrepared and read by GenerateBlocksToCollection; each inner list is one
    /// closed loop of segments.
    /// </summary>
    private List<List<Segment>> preparedPolygons;

    /// <summary>
    /// When present, it is installed on the builder only around the AddMovePolygons call.
    /// </summary>
    private readonly IExtrusionPathProvider? parentMicroLayer;

    /// <summary>
    /// Groups of loops; Prepare reverses the group order before optimizing, and TakeInset0ByArea
    /// keeps the relative order of what it moves.
    /// </summary>
    private readonly List<List<List<Segment>>> outers = [];

    public List<List<List<Segment>>> Outers => outers;

    private readonly List<List<List<Segment>>> inners = [];

    public List<List<List<Segment>>> Inners => inners;

    public Inset0Plastic(SessionSet sessionSet, PolygonOptimizer.PolygonOptimizer polygonOptimizerWrapper,
        long absoluteZUM, int layerIndex,
        IExtrusionPathProvider? parentMicroLayer = null)
    {
        this.sessionSet = sessionSet;

        AbsoluteZUM = absoluteZUM;
        LayerIndex = layerIndex;

        polygonOptimizer = polygonOptimizerWrapper;

        inset0OutPutSettings = sessionSet.Inset0Slot;

        isFiberExtrusion = (sessionSet.Profile.InfillSTopLayerCount | sessionSet.Profile.InfillSBottomLayerCount) > 0;

        this.parentMicroLayer = parentMicroLayer;
    }


    public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder,
        double timeCoefficient = 1,
        Services.GenerationService? generationData = null,
        CancellationToken token = default)
    {
        if (!preparedPolygons.TrueAny()) return;


        int speed;
        double extrusionPerMm;


        // The layer test uses the builder's CurrentLayer, not LayerIndex. On layer 0 the
        // first-layer speed is used, and isFiberExtrusion picks between the two first-layer rates;
        // other layers always use Inset0Speed and Inset0ExtrusionFilamentPerMM.
        if (sessionSet.Profile.GenerateFiberPerimeters || sessionSet.Profile.GenerateFiberInfill)
        {
            if (sessionSet.Profile.InfillSBottomLayerCount != 0)
            {
                if (collectionBuilder.CurrentLayer == 0)
                {
                    speed = sessionSet.Profile.FLSpeed;
                    extrusionPerMm = isFiberExtrusion
                        ? sessionSet.Profile.Inset0ExtrusionFilamentPerMMFiberFL
                        : sessionSet.Profile.Inset0ExtrusionFilamentNoSolidPerMMFiberFL;
                }
                else
                {
                    extrusionPerMm = sessionSet.Profile.Inset0ExtrusionFilamentPerMM;
                    speed = sessionSet.Profile.Inset0Speed;
                }
            }
            else
            {
                if (collectionBuilder.CurrentLayer == 0)
                {
                    speed = sessionSet.Profile.FLSpeed;
                    extrusionPerMm = isFiberExtrusion
                        ? sessionSet.Profile.Inset0ExtrusionFilamentPerMMFiberFL
                        : sessionSet.Profile.Inset0ExtrusionFilamentNoSolidPerMMFiberFL;
                }
                else
                {
                    extrusionPerMm = sessionSet.Profile.Inset0ExtrusionFilamentPerMM;
                    speed = sessionSet.Profile.Inset0Speed;
                }
            }
        }
        else
        {
            if (collectionBuilder.CurrentLayer == 0)
            {
                speed = sessionSet.Profile.FLSpeed;
                extrusionPerMm = isFiberExtrusion
                    ? sessionSet.Profile.Inset0ExtrusionFilamentPerMMFL
                    : sessionSet.Profile.Inset0ExtrusionFilamentNoSolidPerMMFL;
            }
            else
            {
                extrusionPerMm = sessionSet.Profile.Inset0ExtrusionFilamentPerMM;
                speed = sessionSet.Profile.Inset0Speed;
            }
        }
        
        // Scales the speed and truncates it, so 3000 with a coefficient of 0.45 becomes 1350.
        speed = (int)(speed * timeCoefficient);
        
        if (parentMicroLayer is not null)
            collectionBuilder.SetExtrusionPathProvider(parentMicroLayer);

        collectionBuilder.AddMovePolygons(inset0OutPutSettings, preparedPolygons, extrusionPerMm, speed);

        // Cleared again so that later blocks added to the same builder do not inherit this
        // provider.
        if (parentMicroLayer is not null)
            collectionBuilder.SetExtrusionPathProvider(null);
    }

    public double Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef,
        CancellationToken cancellationToken = default)
    {
        // With no loops, the result is zero time and any earlier preparedPolygons stays as it was.
        if (!Outers.TrueAny() && !Inners.TrueAny()) return 0;

        int speed;
        int deltaWidth;
        if (LayerIndex == 0)
        {
            speed = sessionSet.Profile.FLSpeed;
            deltaWidth = sessionSet.Profile.Inset0EWUMFL;
        }
        else
        {
            speed = sessionSet.Profile.Inset0Speed;
            deltaWidth = sessionSet.Profile.Inset0EWUM;
        }


        preparedPolygons = [];
        // The optimizer tolerance is 1.5 times the extrusion width, so 400 µm gives 600.
        // lastPointRef is passed by ref to both calls, so the inner ordering starts from whatever
        // point the outer call leaves there.
        var preOut = polygonOptimizer.OptimizeWithNesting(Outers.GetReverse(), ref lastPointRef, (int)(deltaWidth * 1.5));
        var preIn = polygonOptimizer.OptimizeWithNesting(Inners.GetReverse(), ref lastPointRef, (int)(deltaWidth * 1.5));


        // A nonzero order prints the outers and then the inners, each in reversed optimized order.
        // Zero prints the inners first and then the outers, in optimized order.
        if (sessionSet.Profile.Inset0PrintOrder != 0)
        {
            if (preOut.TrueAny()) preparedPolygons.AddRange(preOut.GetReverse());
            if (preIn.TrueAny()) preparedPolygons.AddRange(preIn.GetReverse());
        }
        else
        {
            if (preIn.TrueAny()) preparedPolygons.AddRange(preIn);
            if (preOut.TrueAny()) preparedPolygons.AddRange(preOut);
        }


        var first = true;
        for (var polyIndex = 0; polyIndex < preparedPolygons.Count; polyIndex++)
        {
            var polygon = preparedPolygons[polyIndex];
            if (first)
            {
                var size = polygon.Count;
                // The double modulo keeps index in the range 0 to 3, even for a negative
                // LayerIndex. For layer 6 the index is 2, so a 20-segment first loop is rotated by
                // 10 segments. Only the first loop is rotated.
                var index = (LayerIndex % 4 + 4) % 4;
                var shift = (size * index) / 4;
                CyclicShiftList(polygon, shift);
                first = false;
            }
            
            // TrimPolygon takes the loop by ref and may replace it, which is why the result is
            // written back into the list.
            polygonOptimizer.TrimPolygon(ref polygon, deltaWidth, sessionSet.Profile.TrimGapRatio);

            preparedPolygons[polyIndex] = polygon;

            PolygonHelper.SetZ(polygon, AbsoluteZUM);
        }
        
        // The estimate uses Prepare's own speed, with no timeCoefficient applied.
        var preparingTime = collectionBuilder.GetTimeForSegments(preparedPolygons, speed);

        return preparingTime;
    }

    /// <summary>
    /// Rotates the list left in place by moving the first shift items to the end: [a,b,c,d,e] with
    /// shift 2 becomes [c,d,e,a,b]. A negative shift is normalized, so -1 on five items acts as 4.
    /// </summary>
    private static void CyclicShiftList<T>(List<T> p, int shift)
    {
        if (p == null)
            throw new ArgumentNullException(nameof(p));

        int n = p.Count;
        if (n == 0)
            return;

        shift %= n;

        if (shift < 0)
            shift += n;

        if (shift == 0)
            return;

        List<T> head = p.GetRange(0, shift);
        p.RemoveRange(0, shift);
        p.AddRange(head);
    }


    /// <summary>
    /// Looks at the last inner group first, then the last outer group, using the seam-hiding point
    /// selector. With neither, the given point is returned unchanged.
    /// </summary>
    public IntPoint GetClosestStartPoint(IntPoint lastPoint, CancellationToken token = default)
    {
        if (Inners.TrueAny())
            return polygonOptimizer.GetClosestPoint(Inners.Last(), PolygonOptimizer.PolygonOptimizer.GetPointBySeamHiding, lastPoint);

        if (Outers.TrueAny())
            return polygonOptimizer.GetClosestPoint(Outers.Last(), PolygonOptimizer.PolygonOptimizer.GetPointBySeamHiding, lastPoint);

        return lastPoint;
    }

    public void SetPrepared(List<List<Segment>> prepared)
    {
        preparedPolygons = prepared;
    }

    /// <summary>
    /// This perimeter never asks for a fan-speed override, so the 0 from GetFanSpeed is not meant
    /// as a real speed.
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
    /// Both passes walk backwards so that RemoveAt never shifts indices not yet visited. A loop
    /// moves when the start point of its first segment lies inside the area. Groups left empty are
    /// removed from this instance.
    /// </summary>
    public IInset0Plastic TakeInset0ByArea(List<List<IntPoint>> area)
    {
        var newInset0 = new Inset0Plastic(sessionSet, polygonOptimizer, AbsoluteZUM, LayerIndex, parentMicroLayer);

        if (Outers.TrueAny())
        {
            for (var i = Outers.Count - 1; i >= 0; i--)
            {
                var outerPart = new List<List<Segment>>();
                for (var j = Outers[i].Count - 1; j >= 0; j--)
                {
                    if (!PolygonHelper.IsInside(Outers[i][j].First().StartPoint, area)) continue;

                    outerPart.Add(Outers[i][j]);
                    Outers[i].RemoveAt(j);
                }

                // Loops were collected last to first, so reversing restores their original order
                // within the group.
                outerPart.Reverse();

                if (outerPart.TrueAny()) newInset0.Outers.Add(outerPart);

                if (Outers[i].Count == 0) Outers.RemoveAt(i);
            }

            // Groups were added from the last to the first, so this restores their original
            // relative order in the new instance.
            newInset0.Outers.Reverse();
        }

        if (!Inners.TrueAny()) return newInset0;

        for (var i = Inners.Count - 1; i >= 0; i--)
        {
            var innerPart = new List<List<Segment>>();
            for (var j = Inners[i].Count - 1; j >= 0; j--)
            {
                if (!PolygonHelper.IsInside(Inners[i][j].First().StartPoint, area)) continue;

                innerPart.Add(Inners[i][j]);
                Inners[i].RemoveAt(j);
            }

            innerPart.Reverse();

            if (innerPart.TrueAny()) newInset0.Inners.Add(innerPart);

            if (Inners[i].Count == 0) Inners.RemoveAt(i);
        }

        newInset0.Inners.Reverse();

        return newInset0;
    }
}
