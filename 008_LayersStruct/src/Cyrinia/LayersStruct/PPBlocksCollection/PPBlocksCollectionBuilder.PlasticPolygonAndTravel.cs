/*
 * Builds the travel and extrusion blocks for one polygon on the current layer. AddMovePolygon
 * checks whether the straight approach from LastPoint crosses island borders and decides on
 * retraction, coasting, wiping, hide exit/entry points and a detour. It then travels to the
 * polygon start, re-primes, and emits the polygon as plain line moves, a sloped spiral climb or
 * arc-fitted paths. Every move appends to blocks and advances the shared LastPoint, so each step
 * depends on LastPoint being the position the previous block left. AddTravelAvoidCrossing turns a
 * detour path into lifted travel moves, and AddSlopedExtrusion spreads a layer's Z rise along the
 * polygon.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using Cyrinia.LayersStruct.BlockFactory;
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Cyrinia.LayersStruct.PPBlocksCollection;

/// <summary>
/// Generates GCode Blocks from infos in thr PBSessionSet
/// </summary>
public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder
{
    /// <summary>
    /// Add travel blocks avoiding crossing islands, this can generate more than 1 travel block
    /// </summary>
    /// <param name="slotP"></param>
    /// <param name="path"></param>
    /// <param name="doZHop"></param>
    /// <param name="destinationZ"></param>
    public void AddTravelAvoidCrossing(ISEMPPPlastic slotP, List<Segment> path, bool doZHop, long destinationZ)
    {
        // Returns without emitting anything when TrueAny reports no segments, so path.First()
        // below always has an element.
        if (!path.TrueAny())
            return;
        
        var firstSegment = path.First();

        // The lift is the Z-hop (if requested) plus any rise from the path start to destinationZ;
        // the drop is the Z-hop plus any fall. Example: start Z 200, destinationZ 400, Z-hop 100
        // gives plus 300 and minus 100.
        var plusHeightCorrection = (doZHop ? slotP.Plastic.ZHopPUM : 0) + (destinationZ - firstSegment.StartPoint.Z > 0 ? destinationZ - firstSegment.StartPoint.Z : 0);
        var minusHeightCorrection = (doZHop ? slotP.Plastic.ZHopPUM : 0) + (destinationZ - firstSegment.StartPoint.Z < 0 ? Math.Abs(destinationZ - firstSegment.StartPoint.Z) : 0);

        if (plusHeightCorrection > 0)
        {
            // A pure vertical segment from the original start up by plusHeightCorrection, so the
            // climb happens before any horizontal travel.
            var firstInsert = new Segment(new IntPoint(firstSegment.StartPoint), new IntPoint(firstSegment.StartPoint.X, firstSegment.StartPoint.Y, firstSegment.StartPoint.Z + plusHeightCorrection));
            var firstZ = firstSegment.StartPoint.Z;
            // Every segment's start and end are raised by the same amount, so the horizontal
            // detour runs at the lifted height. In the example above that height is 500.
            path.ForEach((path) => { path.StartPoint = new IntPoint(path.StartPoint.X, path.StartPoint.Y, path.StartPoint.Z + plusHeightCorrection); path.EndPoint = new IntPoint(path.EndPoint.X, path.EndPoint.Y, path.EndPoint.Z + plusHeightCorrection); });
            // The vertical climb is inserted after the shift, so its own start stays at the
            // unlifted Z.
            path.Insert(0, firstInsert);
        }

        // Read after the insert, so this is still the detour's final segment, now at the lifted
        // height.
        var lastSegment = path.Last();

        if (minusHeightCorrection > 0)
        {
            // Descends straight down by minusHeightCorrection. In the example 500 − 100 lands on
            // destinationZ 400; for a lower destination (start 400, dest 200, hop 100) it goes up
            // 100 to 500, then down 300 to 200.
            var last = new Segment(new IntPoint(lastSegment.EndPoint), new IntPoint(lastSegment.EndPoint.X, lastSegment.EndPoint.Y, lastSegment.EndPoint.Z - minusHeightCorrection));
            path.Add(last);
        }
        
        foreach (var segment in path)
        {
            // Only segments with equal start and end Z use the XY travel speed; the vertical
            // climb, the descent and any sloped segment use the Z speed.
            var speed = (segment.StartPoint.Z == segment.EndPoint.Z ? session.Printer.TravelSpeedXY : session.Printer.TravelSpeedZ).Total;
            AddTravelTo(segment.EndPoint, speed);
        }
    }

    private void AddTravelTo(IntPoint p, int speed)
    {
        // The block is built from the current LastPoint, so LastPoint is moved to p only
        // afterwards; the next travel then starts where this one ended.
        var travel = blockFactory.CreateTravel(LastPoint, p, speed);

        AddBlock(travel);
        LastPoint = p;
    }

    private int FindLayerIndexByZ(int currentLayerIndex, long zUM)
    {
        var finalLayerIndex = currentLayerIndex;

        // Scans downward from one below CurrentLayer and takes the nearest lower layer whose
        // absolute Z equals zUM exactly. With no match the passed index is returned; e.g. layers
        // at 200, 400, 600 µm and zUM 400 give index 1.
        for (int i = CurrentLayer - 1; i >= 0; i--)
        {
            if (layerContours[i].AbsoluteZUM == zUM)
            {
                finalLayerIndex = i;
                break;
            }
        }

        return finalLayerIndex;
    }


    /// <summary>
    /// Adds move blocks
    /// </summary>
    /// <param name="slotP"></param>
    /// <param name="polygon"></param>
    /// <param name="filamentPerMM"></param>
    /// <param name="moveSpeed"></param>
    /// <param name="extrusionPath"></param>
    [ExcludeFromCodeCoverage]
    public void AddMovePolygon(ISEMPPPlastic slotP, List<Segment> polygon, double filamentPerMM, int moveSpeed, ExtrusionPath? extrusionPath = null)
    {
        // dont add any translation if there is no travel
        if (!polygon.Any())
            return;

        var isSpiralizeEnabled = session.Profile.IsSpiralVase;
        // Captured before any travel or retraction of this call, so the spiral branch can keep the
        // nozzle at the Z it had when the polygon was requested.
        var retractionHeightCorrection = LastPoint.Z;

        if (extrusionPath == null)
        {
            if (extrusionPathProvider != null)
            {
                var bottomCount = session.Profile.InfillSBottomLayerCount;
                // Only looked up when the caller gave no path and a provider exists; otherwise
                // extrusionPath stays null and the spiral sloped branch is never taken.
                extrusionPath = extrusionPathProvider.FindExtrusionPath(bottomCount);
            }
        }

        var moveToFirstPointInPolygon = new Segment
        {
            StartPoint = new IntPoint(LastPoint),
            EndPoint = polygon.First().StartPoint,
            ExtrusionWidthCorrection = 1,
        };

        var firstSegment = polygon.First();

        // Crossing is first tested against the real islands; when avoidance is on and nothing was
        // hit, the shrunk islands are also tested, which can only turn the flag on.
        bool willhaveCrossingPerimeters = helperWrapper!.HasIntersectWithBorders(moveToFirstPointInPolygon, layerContours[CurrentLayer].Islands);

        if (session.Profile.DoAvoidCrossingPerimeters && !willhaveCrossingPerimeters)
        {
            willhaveCrossingPerimeters |= helperWrapper!.HasIntersectWithBorders(moveToFirstPointInPolygon, layerContours[CurrentLayer].IslandsShrinked);
        }

        // Retraction is considered only if the slot's last extrusion is positive. Then any of
        // these suffices: a move upward with retract-on-layer-change, a move longer than the
        // no-crossing minimum when retraction is not limited to crossings, or a crossing move
        // longer than the on-crossing minimum.
        bool isRetractionRequired =
            lastExtrudePlastic![slotP.SlotIndex] > 0 &&
            ((moveToFirstPointInPolygon.StartPoint.Z < moveToFirstPointInPolygon.EndPoint.Z && session.Profile.DoRetractOnLayerChange) ||
            (!session.Profile.DoRetractOnlyWhenCrossingPerimeters &&
            moveToFirstPointInPolygon.Length > slotP.Plastic.RetractMinimumTravelNoCrossing.Total) ||
            (moveToFirstPointInPolygon.Length > slotP.Plastic.RetractMinimumTravelOnCrossing.Total && willhaveCrossingPerimeters));

        // A detour is planned only for crossing moves longer than the on-crossing minimum, and
        // only when avoidance is enabled.
        bool appendTravelAvoidCrossing = session.Profile.DoAvoidCrossingPerimeters && moveToFirstPointInPolygon.Length > slotP.Plastic.RetractMinimumTravelOnCrossing.Total && willhaveCrossingPerimeters;

        // The hide-exit step runs only when nozzle wiping is not configured (disabled or zero
        // length) and retraction is required, so it never runs together with the wipe below.
        bool doWipe = !(session.Profile.DoWipeNozzle && slotP.Plastic.WipeNozzleLengthUM > 0) && isRetractionRequired;

        if (doWipe)
        {
            var layerIndex = CurrentLayer;

            // For a move flagged HorizontalDirty the contours are taken from the layer matching
            // the start Z, falling back to the current layer.
            if (moveToFirstPointInPolygon.Direction.HasFlag(Directions.HorizontalDirty))
                layerIndex = FindLayerIndexByZ(CurrentLayer, moveToFirstPointInPolygon.StartPoint.Z);

            var hideExitPoint = helperWrapper!.GetInset0HideExit(blocks, slotP, layerContours[layerIndex], (SettingsDB.Enums.EntityType)PrinterState.PreviousEntityType, (SettingsDB.Enums.EntityType)PrinterState.CurrentEntityType);

            if (hideExitPoint is not null)
            {
                AddTravel(slotP, hideExitPoint.Value, false);
            }
        }

        // A hide entry point is only sought when entering a support interface with retraction
        // required; otherwise the segment stays null.
        var hideEnterSegment = (isRetractionRequired && PrinterState.CurrentEntityType == EntityType.SupportInterface) ?
            helperWrapper!.GetInset0HideEnter(slotP, layerContours[CurrentLayer], polygon, moveToFirstPointInPolygon) :
            default;

        // The detour starts at LastPoint as it is now, after any hide-exit travel, and ends at the
        // polygon's first point.
        var avoidTravelPathToReachObject = appendTravelAvoidCrossing ?
            helperWrapper!.GetAvoidTravelSegments(LastPoint, moveToFirstPointInPolygon.EndPoint, layerContours[CurrentLayer]) :
            default;

        // This helper gives the final retraction decision; isRetractionRequired only feeds the
        // hide-enter and hide-exit choices above.
        var shouldRetract = helperWrapper!.GetDoRetract(slotP,
                                                        LastPoint,
                                                        firstSegment,
                                                        willhaveCrossingPerimeters,
                                                        layerContours[CurrentLayer],
                                                        avoidTravelPathToReachObject,
                                                        allYouNeedFromBuilder!);

        if (shouldRetract)
        {
            if (session.Profile.DoCoastAtEnd)
                helperWrapper!.DoCoastBeforeRetract(allYouNeedFromBuilder!, slotP);
        }

        // The retraction length adds the printer's extra amount, e.g. 0.8 + 0.2 = 1.0, and is
        // skipped when the plastic's travel retraction is zero.
        if (shouldRetract && slotP.Plastic.RetractionLengthOnTravel.Total > 0)
            AddRetract(slotP, slotP.Plastic.RetractionLengthOnTravel.Total + session.Printer.AdditionalRetract.Total, slotP.Plastic.RetractionSpeed.Total);

        bool doZHop = session.Profile.DoZHop && shouldRetract;

        bool doWipeNozzle = session.Profile.DoWipeNozzle && slotP.Plastic.WipeNozzleLengthUM > 0 && shouldRetract;

        if (doWipeNozzle)
        {
            var wipePoints = helperWrapper!.GetWipePoints(blocks, slotP);

            if (wipePoints != null)
            {
                if (wipePoints.Any())
                {
                    // A copy of the position before wiping, because each AddTravelTo below moves
                    // LastPoint and the return points are computed from where the wipe began.
                    var currentLastPoint = new IntPoint(LastPoint);

                    foreach (var point in wipePoints)
                    {
                        AddTravelTo(point, session.Printer.TravelSpeedXY.Total);
                    }

                    // The wipe is retraced back only when a detour follows, so the detour starts
                    // near the point it was planned from.
                    if (avoidTravelPathToReachObject != null)
                    {
                        foreach (var point in helperWrapper!.GetWipeReturnPoints(currentLastPoint, wipePoints))
                        {
                            AddTravelTo(point, session.Printer.TravelSpeedXY.Total);
                        }
                    }
                }
            }
        }

        var sloped = extrusionPath as ExtrusionPathSloped;

        IntPoint endPoint;

        // Normally the travel ends at the polygon start. In spiral mode with a sloped path it ends
        // at that XY but at the Z held before this call, so the climb is produced by the extrusion
        // itself.
        if (!(isSpiralizeEnabled && sloped != null))
        {
            endPoint = moveToFirstPointInPolygon.EndPoint;
        }
        else
        {
            endPoint = new IntPoint(moveToFirstPointInPolygon.EndPoint.X, moveToFirstPointInPolygon.EndPoint.Y, retractionHeightCorrection);
        }

        // Either a single travel (with optional Z-hop) or the lifted detour ending at endPoint.Z.
        if (!appendTravelAvoidCrossing)
        {
            AddTravel(slotP, endPoint, doZHop);
        }
        else
        {
            AddTravelAvoidCrossing(slotP, avoidTravelPathToReachObject!, doZHop, endPoint.Z);
        }


        // A negative last-extrusion value is treated as plastic to push back. Its magnitude plus
        // the extra priming length is extruded, e.g. −0.8 with extra 0.05 primes 0.85.
        if (lastExtrudePlastic[slotP.SlotIndex] < 0)
        {
            var extraTotalLenght = Math.Abs(lastExtrudePlastic[slotP.SlotIndex]) + slotP.Plastic.ExtraLengthP.Total;
            AddExtrusionP(slotP, slotP.Plastic.ExtrusionSpeedP.Total, extraTotalLenght);
        }

        // The hide-entry travel comes after re-priming and before the first extrusion move,
        // without Z-hop.
        if (hideEnterSegment is not null)
        {
            AddTravel(slotP, hideEnterSegment.EndPoint, false);
        }

        var arcFittingEnabled = session.Profile.EnableArcFitting;
        double arcFittingParam = 50; //default: 50 micrometers = 0.05 mm
        int arcFittingMinPoints = 3; // Minimum number of points to attempt fitting

        var pathPoints = new List<IntPoint>();

        // Convert all segments in the polygon to a list of points
        if (polygon.Any())
        {
            pathPoints.Add(polygon.First().StartPoint); // Start with the polygon's first START point
            // N segments give N + 1 points, so the three-point minimum means at least two
            // segments.
            pathPoints.AddRange(polygon.Select(seg => seg.EndPoint));
        }

        // Lines are used when arc fitting is off, the path is too short, or spiral mode is on;
        // spiral mode therefore never reaches fitting.
        if (!(arcFittingEnabled && pathPoints.Count >= arcFittingMinPoints && !isSpiralizeEnabled))
        {
            if (isSpiralizeEnabled && sloped != null)
            {
                AddSlopedExtrusion(polygon, slotP, filamentPerMM, moveSpeed, sloped, retractionHeightCorrection);
            }
            else
            {
                foreach (var segment in polygon)
                {
                    // Filament scales with segment length and width correction, e.g. 0.05 per mm ×
                    // 10 mm × 1 = 0.5; a segment's own speed overrides moveSpeed.
                    var modifiedFilamentPerMM = filamentPerMM * segment.Length * segment.ExtrusionWidthCorrection;
                    AddMove(slotP, segment.EndPoint, modifiedFilamentPerMM, (int)(segment.Speed ?? moveSpeed), 0d);
                }
            }
        }
        else
        {
            // Block count and LastPoint are saved so a failure part-way through fitting can roll
            // back every block it already added.
            var countBlocksBeforeFitting = blocks.Count;
            var lastPointBeforeFitting = LastPoint;
            try
            {
                var simplifiedPolygonPaths = new List<PathFittingData>();

                // pathPoints is passed by ref and may be replaced; an empty result or no fitted
                // paths falls back to the unmodified line segments.
                ArcFitter.DoArcFittingAndSimplify(ref pathPoints, simplifiedPolygonPaths, arcFittingParam);

                // we just couldn't do any kind of simplification or fitting, use the original
                // version of the polygom path, its the safest way
                if (simplifiedPolygonPaths.Count == 0 || pathPoints.Count == 0)
                {
                    AddLinearMoves(slotP, polygon, filamentPerMM, moveSpeed);
                }
                else
                {
                    AddFittedPathMoves(slotP, polygon, pathPoints, simplifiedPolygonPaths,
                        filamentPerMM, moveSpeed);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("WARNING!!! EXCEPT! WHILE PROCESSIN: " + ex.Message);
                // Removes only the blocks added since the snapshot and restores LastPoint, so the
                // linear fallback starts from the same state as the fitting attempt.
                blocks.RemoveRange(countBlocksBeforeFitting, blocks.Count - countBlocksBeforeFitting);
                LastPoint = lastPointBeforeFitting;
                AddLinearMoves(slotP, polygon, filamentPerMM, moveSpeed);
            }
        }

        // Set after all moves of the polygon are emitted, including the fallback paths.
        lastSlot = slotP;
    }

    private void AddSlopedExtrusion(List<Segment> polygon, ISEMPPPlastic slotP, double filamentPerMM, int moveSpeed, ExtrusionPathSloped sloped, long AbsoluteZ)
    {
        if (polygon.Count == 0)
            return;

        // The slope height is scaled by 1000 and rounded, e.g. 0.2 becomes 200, giving the total Z
        // rise across the polygon.
        long segmentTotalDistUM = (long)Math.Round(sloped.Height * 1000);

        var segmentTotalLength = polygon.Sum((p) => p.Length);

        if (segmentTotalLength <= 0)
            return;

        double segmentDist = 0;

        var prevPointInSegment = polygon[0].StartPoint;

        // A jump is added only when LastPoint is more than 10 units away in X or Y from the
        // polygon start or not at AbsoluteZ. It travels at moveSpeed to the start at AbsoluteZ, so
        // the climb begins from a known point.
        if (Math.Abs(LastPoint.X - prevPointInSegment.X) > 10 ||
            Math.Abs(LastPoint.Y - prevPointInSegment.Y) > 10 ||
            LastPoint.Z != AbsoluteZ)
        {
            var firstPoint = new IntPoint(prevPointInSegment.X, prevPointInSegment.Y, AbsoluteZ); // Jump to here

            Console.WriteLine("ADDING JUMP: ");
            Console.WriteLine(" start: " + LastPoint.X + ", " + LastPoint.Y + ", " + LastPoint.Z);
            Console.WriteLine(" end: " + firstPoint.X + ", " + firstPoint.Y + ", " + firstPoint.Z);

            AddTravelTo(firstPoint, moveSpeed);
        }

        for (int i = 0; i < polygon.Count; i++)
        {
            var segment = polygon[i];

            var length = segment.Length;

            // t is the fraction of length covered before this segment, so the first segment uses t
            // = 0 and the last stays below 1.
            var t = segmentDist / segmentTotalLength;

            var (height, startSpeed, endSpeed) = sloped.Interpolate(t);

            // The target Z comes from InterpolateZ using the rise for the whole polygon and the
            // interpolated height factor.
            long targetZ = InterpolateZ(AbsoluteZ, AbsoluteZ + segmentTotalDistUM, height);

            // startSpeed from the slope acts as a flow multiplier here, not as a feed rate.
            double segmentExtrusionFlow = filamentPerMM * length * segment.ExtrusionWidthCorrection * startSpeed;

            var newPoint = new IntPoint(segment.EndPoint.X, segment.EndPoint.Y, targetZ);

            // A positive endSpeed from the slope becomes the feed rate; otherwise the segment
            // speed or moveSpeed is used.
            var finalSpeed = endSpeed > 0 ? (int)endSpeed : (int)(segment.Speed ?? moveSpeed);

            AddMove(slotP, newPoint, segmentExtrusionFlow, finalSpeed, 0d);

            // Advanced after the move, so t for the next segment includes this segment's length.
            segmentDist += length;
        }
    }

    private long InterpolateZ(long totalZ, long startZ, double height)
    {
        // heightDiff is startZ − totalZ, and the result adds height × heightDiff to startZ. E.g.
        // totalZ 1000, startZ 1200, height 0.25 gives 1200 + 50 = 1250, and height 0 returns
        // startZ.
        long heightDiff = startZ - totalZ;
        return startZ + (long)Math.Round(height * heightDiff);
    }
}
