/*
 * Turns polygons into printer blocks for two cases: a plastic-only wipe-tower path and a
 * fiber-reinforced polygon followed by a tail. The wipe-tower path retracts, travels to the first
 * point and re-primes plastic if needed. It then emits either plain linear moves or arc-fitted
 * moves, and if fitting throws it removes whatever fitting added and falls back to linear moves.
 * The reinforced path wraps its moves in start and end polygon blocks, then post-processes the
 * block range it added using the index recorded before the loop. Both methods read and update the
 * shared LastPoint, lastExtrudePlastic, blocks and lastSlot state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PPBlocksCollection
{
    public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder
    {
        /// <summary>
        /// The special case of the polygon, where the wipe tower is used to create a polygon. We are just moving and extruding.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void AddMovePolygonForWipeTower(ISEMPPPlastic slotP, List<Segment> polygon, double filamentPerMM, int moveSpeed)
        {
            if(!polygon.Any())
                return;

            // Only EndPoint of this segment is read afterwards, as the travel target.
            Segment movePointsToStart = new Segment
            {
                StartPoint = new IntPoint(LastPoint),
                EndPoint = polygon.First().StartPoint,
                ExtrusionWidthCorrection = 1, //No change
            };

            if (slotP.Plastic.RetractionLengthOnTravel.Total > 0)
            {
                // The retraction length is the plastic's travel retraction plus the printer's
                // additional retract, and it is only applied when the plastic's own value is
                // positive.
                AddRetract(slotP, slotP.Plastic.RetractionLengthOnTravel.Total + session.Printer.AdditionalRetract.Total, slotP.Plastic.RetractionSpeed.Total);
            }
            
            
            bool isDoubleExtrusion = false;
            AddTravel(slotP, movePointsToStart.EndPoint, isDoubleExtrusion);
            
            // A negative value marks plastic that is still pulled back, so its size plus
            // ExtraLengthP is pushed out before printing.
            if (lastExtrudePlastic[slotP.SlotIndex] < 0)
            {
                double extraLength = Math.Abs(lastExtrudePlastic[slotP.SlotIndex]) + slotP.Plastic.ExtraLengthP.Total;
                AddExtrusionP(slotP, slotP.Plastic.ExtrusionSpeedP.Total, extraLength);
            }
            

            bool enableArcFitting = session.Profile.EnableArcFitting; 
            double arcTolerance = 50;
            bool isSpiralVase = session.Profile.IsSpiralVase;
            int minFittedSegments = 3;
            
            // movePoints holds the first start point followed by every segment end, so it has
            // polygon.Count + 1 entries and movePoints[k] is where polygon[k] starts.
            List<IntPoint> movePoints = new List<IntPoint>();
            if (polygon.Any())
            {
                movePoints.Add(polygon.First().StartPoint);
                movePoints.AddRange(polygon.Select(m => m.EndPoint));
            }

            // A single segment gives only two points, which is below minFittedSegments, so it is
            // never fitted.
            if (enableArcFitting && movePoints.Count >= minFittedSegments && !isSpiralVase)
            {
                // Records the block count so that a failure can trim everything added after this
                // point.
                int countBlocksBeforeFitting = blocks.Count;
                try
                {
                    List<PathFittingData> pathFittingDatas = new List<PathFittingData>();
                    // The fitter may replace movePoints through ref, and the indices in
                    // pathFittingDatas refer to that returned list.
                    ArcFitter.DoArcFittingAndSimplify(ref movePoints, pathFittingDatas, arcTolerance);

                    // If the fitter returns no paths or no points, nothing fitted can be emitted,
                    // so the original segments are used.
                    if (!pathFittingDatas.Any() || !movePoints.Any())
                        AddLinearMoves(slotP, polygon, filamentPerMM, moveSpeed);
                    else
                        AddFittedPathMoves(slotP, polygon, movePoints, pathFittingDatas, filamentPerMM, moveSpeed);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("Error with ArcFitter!" + exception.Message);
                    // Drops any partial fitted output and resets LastPoint to the polygon start,
                    // so the linear moves begin from the same place as the fitted ones did.
                    blocks.RemoveRange(countBlocksBeforeFitting, blocks.Count - countBlocksBeforeFitting);
                    LastPoint = polygon.First().StartPoint;
                    AddLinearMoves(slotP, polygon, filamentPerMM, moveSpeed);
                }
            }
            else
            {
                AddLinearMoves(slotP, polygon, filamentPerMM, moveSpeed);
            }

            lastSlot = slotP;
        }

        private void AddLinearMoves(ISEMPPPlastic slotP, List<Segment> polygon, double filamentPerMM, int moveSpeed)
        {
            foreach (Segment move in polygon)
            {
                // Filament is filamentPerMM × Length × ExtrusionWidthCorrection, e.g. 0.05 × 10 ×
                // 1.2 = 0.6. A segment without its own Speed uses moveSpeed.
                AddMove(slotP, move.EndPoint, filamentPerMM * move.Length * move.ExtrusionWidthCorrection,
                    (int)(move.Speed ?? moveSpeed));
            }
        }

        private void AddFittedPathMoves(
            ISEMPPPlastic slotP,
            List<Segment> polygon,
            List<IntPoint> movePoints,
            List<PathFittingData> pathFittingDatas,
            double filamentPerMM,
            int moveSpeed)
        {
            // Arcs start at the previous path's end, so this tracks that point, beginning at the
            // first move point.
            IntPoint lastPathEndPoint = movePoints[0];
            
            foreach (PathFittingData pData in pathFittingDatas)
            {
                int startPointIndex = pData.StartPointIndex;
                int endPointIndex = pData.EndPointIndex;
                // A path whose indices fall outside movePoints is logged and skipped without
                // updating lastPathEndPoint, so the next arc starts from the last valid end.
                if (startPointIndex < 0 || endPointIndex >= movePoints.Count)
                {
                    Console.WriteLine(
                        $"{nameof(startPointIndex)} : {startPointIndex}, {nameof(endPointIndex)} : {endPointIndex}, {nameof(movePoints.Count)} : {movePoints.Count}");
                    continue;
                }

                (double ewc, int speed) = FindSegmentSpeed(polygon, startPointIndex, endPointIndex, moveSpeed);
                // ewc and speed come from FindSegmentSpeed; Line paths become straight moves and
                // CW/CCW paths become one arc move each.
                switch (pData.PathType)
                {
                    case EMovePathType.Line:
                    {
                        AddFittedSegments(slotP, movePoints, pData, filamentPerMM, ewc, speed);
                        break;
                    }
                    case EMovePathType.CW:
                    case EMovePathType.CCW:
                    {
                        AddArcPath(slotP, lastPathEndPoint, movePoints, pData, filamentPerMM, ewc, speed);
                        break;
                    }
                    default:
                        Console.WriteLine($"Error path data type: {pData.PathType}");
                        break;
                }

                // This also runs for unknown path types and for arcs skipped as zero-length, so
                // the next path still starts at this index's point.
                lastPathEndPoint = movePoints[endPointIndex];
            }
        }

        private void AddFittedSegments(
            ISEMPPPlastic p,
            List<IntPoint> movePoints,
            PathFittingData pData,
            double filamentPerMM,
            double ewc,
            int speed)
        {
            int startPointIndex = pData.StartPointIndex;
            int endPointIndex = pData.EndPointIndex;

            // For start 2 and end 5, this emits moves to points 3, 4 and 5, each measured from the
            // point before it.
            for (int i = startPointIndex + 1; i <= endPointIndex; i++)
            {
                // The index of starting movePoints is one less than around
                // because the array "around" contains the starting points of the line
                // and the array "movePoints" has an extra point that closes the polygon
                IntPoint endPoint = movePoints[i];
                IntPoint startPoint = movePoints[i - 1];
                double length = DistanceMm(startPoint, endPoint);
                // Consecutive duplicate points give zero length and would only add empty moves.
                if (length < 0.000001)
                    continue;
                double filament = filamentPerMM * length * ewc;
                AddMove(p, endPoint, filament, speed);
            }
        }

        private void AddArcPath(
            ISEMPPPlastic p,
            IntPoint startPointArc,
            List<IntPoint> movePoints,
            PathFittingData pData,
            double filamentPerMM,
            double ewc,
            int speed)
        {
            ArcSegment arc = pData.ArcData;

            // Zero-length arcs are dropped here, but the caller still advances lastPathEndPoint to
            // this path's end point.
            if (arc.Length < 0.000001)
                return;

            var endPointArc = movePoints[pData.EndPointIndex];

            // Arc length is divided by 1000, the same scale DistanceMm uses, before filament is
            // computed from it.
            var lengthArc = arc.Length / 1000d;
            var ccw = pData.PathType == EMovePathType.CCW;
            var filament = filamentPerMM * lengthArc * ewc;
            AddArcMove(
                p,
                startPointArc,
                endPointArc,
                arc.Center,
                ccw ? ArcMoveType.Ccw : ArcMoveType.Cw,
                filament,
                speed);
        }

        /// <summary>
        /// Find ewc and speed
        /// </summary>
        private (double ewc, int speed) FindSegmentSpeed(List<Segment> polygon, int startPointIndex, int endPointIndex, int moveSpeed)
        {
            if (!polygon.Any())
                return (1, moveSpeed);
            
            // The index is applied directly to polygon and clamped to [0, Count − 1]; e.g. start 2
            // and end 7 give 4, which becomes 2 if polygon has three segments.
            int middlePointIndex = (startPointIndex + endPointIndex) / 2;
            
            middlePointIndex = Math.Min(Math.Max(0, middlePointIndex), polygon.Count - 1);
            
            var s = polygon[middlePointIndex];
            
            return (s.ExtrusionWidthCorrection, (int)(s.Speed ?? moveSpeed));
        }

        /// <summary>
        /// Only X and Y are used, and the result is divided by 1000; e.g. dx 3000 and dy 4000 give
        /// 5000 and return 5.0.
        /// </summary>
        private double DistanceMm(IntPoint firstPoint, IntPoint secondPoint)
        {
            var xLength = secondPoint.X - firstPoint.X;
            var yLength = secondPoint.Y - firstPoint.Y;
            
            return Math.Sqrt(xLength * xLength + yLength * yLength) / 1000d;
        }

        /// <summary>
        /// The special case of the polygon. We are just pushing the plastic on the given lines
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void AddMovePolygon(ISEMPPComposite slotC, List<Segment> polygon, List<Segment> tail, double filamentPerMM,
            double fiberPerMM, double speedCoeff)
        {
            if (!polygon.Any())
                return;

            AddComment("Reinforced polygon");

            Segment p = polygon.First();
            //Select point 
            IntPoint preRestartPoint = p.GetPointFromStartByDist(-slotC.Composite.ZHopFUM);
            // The point found at the negated ZHopFUM distance keeps its XY, and its Z is raised by
            // ZHopFUM, so the approach comes down onto the polygon start.
            IntPoint startPoint = new IntPoint(preRestartPoint.X, preRestartPoint.Y,
                preRestartPoint.Z + slotC.Composite.ZHopFUM);
            AddTravel(slotC, startPoint, false);
            // Total polygon length is divided by 1000 and rounded to three decimals for the start
            // block.
            double length = Math.Round(polygon.GetLength() / 1000d, 3);

            StartReinforcedPolygon startPolygon = blockFactory.CreateStartPolygon(length);
            AddBlock(startPolygon);
            // A fiber state of −1 triggers a fiber-only feed of FiberRestartLength with zero
            // plastic before printing.
            if (Math.Abs(lastExtruderFiber[slotC.SlotIndex] - -1) < 0.001)
            {
                AddExtrusionPF(slotC, 0, slotC.ExtruderC.FiberRestartLength.Total,
                    slotC.Composite.ExtraSpeedF.Total);
            }

            // Move to start position before extrude
            Travel move = blockFactory.CreateTravel(startPoint, p.StartPoint,
                session.Printer.TravelSpeedXY.Total);
            AddBlock(move);
            // The travel is added as a raw block, so LastPoint is set by hand here and later moves
            // are measured from the polygon start.
            LastPoint = p.StartPoint;

            //extrude plastic in wall polygon from start
            if (lastExtrudePlastic[slotC.SlotIndex] < 0)
            {
                double extraLength = Math.Abs(lastExtrudePlastic[slotC.SlotIndex]) + slotC.Composite.ExtraLengthP.Total;
                //Extrude plastic BEFORE cutting fiber
                AddExtrusionPF(slotC, extraLength, 0, slotC.Composite.ExtrusionSpeedP.Total);
            }

            //Pause before composite F print.
            Delay d = blockFactory.CreateDelay(slotC.Composite.ZHopFPauseAdhesion.Total);
            AddBlock(d);


            // Everything from this index onward is reworked by SplitBlocksByDistance,
            // AdjustFiberSpeeds and GenerateTravelMoves.
            int countBlocksForG1F = blocks.Count;
            for (int pi = 0; pi < polygon.Count; pi++)
            {
                Segment? segment = polygon[pi];
                if (segment.LengthUM != 0)
                {
                                        
                    // Plastic is scaled by the segment's width correction but fiber is not.
                    // Zero-length segments produce no move.
                    double filament = filamentPerMM * segment.Length * segment.ExtrusionWidthCorrection;
                    double fiberLength = fiberPerMM * segment.Length;

                    AddMove(slotC, segment.EndPoint, filament, fiberLength, session.Profile.FiberNormalMaxSpeed);
                }
            }

            // FiberStartLength is multiplied by 1000 before it is passed as the split distance.
            double currentFiberRestLength = session.Profile.FiberStartLength * 1000d;

            CustomText t = blockFactory.CreateCustomTextBlock(";*Finish ReinforcePolygon"); //helper block for spaces in code
            // The helper text block is created before splitting but inserted only after the travel
            // moves are generated.
            SplitBlocksByDistance(countBlocksForG1F, currentFiberRestLength);
            
            AddCut(slotC); //VERY IMPORTANT THING. MAKE CUT BEFORE TAIL. OTHERWISE IT WOULD BE CUT WHILE TAIL PRINT

            // Speed adjustment and travel-move generation run after the cut, over the same range
            // starting at countBlocksForG1F.
            AdjustFiberSpeeds(countBlocksForG1F, speedCoeff);
            GenerateTravelMoves(countBlocksForG1F, slotC.ExtruderC.NozzleContactRadiusUM, slotC.ExtruderC.NozzleContactRadiusExtendedUM,
                slotC.ExtruderC.CutDistanceUM, session.Profile.OverrideCorrectionSegmentSpeed,
                session.Profile.CorrectionMoveSpeed,
                session.Profile.CorrectionMoveFiberFeedrate);
            // Placed before the last block, not appended at the end.
            blocks.Insert(blocks.Count - 1, t);
            

            // Tail travel stops once FinishIroningDistanceUM is used up. With 5000 and tail
            // segments of 3000 and 4000, the first is traveled fully and the second stops 2000
            // along; a shorter tail is traveled completely.
            int endPointRestDistance = slotC.Composite.FinishIroningDistanceUM;
            foreach (Segment? s in tail)
            {
                endPointRestDistance -= s.LengthUM;
                if (endPointRestDistance < 0)
                {
                    // LengthUM plus the negative remainder is the distance still left within this
                    // segment.
                    IntPoint nextEndpoint = s.GetPointFromStartByDist(s.LengthUM + endPointRestDistance);
                    AddTravel(slotC, nextEndpoint, false,
                        (session.Profile.FiberFinishMaxSpeed + session.Profile.FiberFinishMinSpeed) / 2);
                    break;
                }

                AddTravel(slotC, s.EndPoint, false,
                    (session.Profile.FiberFinishMaxSpeed + session.Profile.FiberFinishMinSpeed) / 2);
            }
            
            

            // Closes the block pair opened by the StartReinforcedPolygon added above.
            EndReinforcedPolygon endPolygon = blockFactory.CreateEndPolygon();
            AddBlock(endPolygon);
            lastSlot = slotC;
        }
    }
}
