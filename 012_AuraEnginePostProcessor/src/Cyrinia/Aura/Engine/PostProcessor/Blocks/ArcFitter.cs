/*
 * Splits a path of integer points into arc and straight-line stretches, then thins the points in
 * each stretch. It also defines plan blocks for arc moves and for bed and chamber heating.
 * DoArcFitting grows a window of consecutive points and asks ArcSegment.TryCreateArc whether the
 * window still fits an arc. When the fit breaks, it records the last good arc, or a linear step,
 * as an inclusive index range into the point list. DoArcFittingAndSimplify runs that fitting,
 * simplifies every range, and shifts the ranges' indices to match the shortened list. ArcMove and
 * the heat-up blocks each estimate their duration from their own geometry or temperature rise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.PostProcessor.Time;

namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    public static class ArcFitter
    {
        /// <summary>
        /// Used only to decide whether the tolerance passed to DoArcFittingAndSimplify counts as
        /// zero.
        /// </summary>
        private const double EPSILON = 1e-9;

        /// <summary>
        /// Clears and refills result with inclusive index ranges, where neighbouring entries share
        /// their boundary index. Example: if points 0..3 fit an arc but 0..4 does not, and the
        /// windows after that fail, six points give an arc 0..3 followed by a single linear entry
        /// 3..5. Consecutive linear steps merge into one entry, but arcs never merge.
        /// </summary>
        public static void DoArcFitting(List<MSClipperLib.IntPoint> points, List<PathFittingData> result, double tolerance)
        {
            result.Clear();
            if(points.Count >= 2)
            {
                result.Capacity = points.Count / 2;
            }

            // Fewer than three points can't define an arc, so the whole list becomes one linear
            // entry; an empty list gives the range 0..-1.
            if (points.Count < 3)
            {
                result.Add(new PathFittingData(0, points.Count - 1, EMovePathType.Linear_move, new ArcSegment()));
                return; // guaranteed to be linear path
            }

            var lastArcStartIndex = 0;
            var subList = new List<MSClipperLib.IntPoint>();
            subList.Capacity = points.Count;
            // Holds the most recent successful fit of the current window, so it can still be
            // recorded when the next point breaks the fit.
            var fittedArc = new ArcSegment();
            int j;
            for (j = 0; j < points.Count; j++)
            {
                subList.Add(points[j]);
                // A window needs at least three points before an arc test makes sense.
                if (j - lastArcStartIndex < 2)
                    continue;

                var subListLength = GetPolylineLength(subList);
                if (ArcSegment.TryCreateArc(subList, out var arcSegment, subListLength, 2e6, tolerance, 0.05))
                {
                    fittedArc = arcSegment;
                    // The fit still holds at the final point, so the arc runs to the end; setting
                    // the start to j makes the leftover check after the loop do nothing.
                    if (j == points.Count - 1)
                    {
                        if (fittedArc.Direction == ArcDirection.Arc_Dir_CCW)
                            result.Add(new PathFittingData(lastArcStartIndex, j, EMovePathType.Arc_move_ccw, fittedArc)); // eof: no need to continue searching
                        else
                            result.Add(new PathFittingData(lastArcStartIndex, j, EMovePathType.Arc_move_cw, fittedArc)); // eof: no need to continue searching
                        lastArcStartIndex = j;
                    }
                }
                else
                {
                    // If the window had more than three points when the fit broke, every earlier
                    // test of it succeeded, so fittedArc describes last..j-1. Otherwise the first
                    // three-point test failed, and only the single step last..last+1 is recorded
                    // as linear, either as a new entry or by extending a preceding linear entry.
                    if (j - lastArcStartIndex > 2)
                    {
                        if (fittedArc.Direction == ArcDirection.Arc_Dir_CCW)
                            result.Add(new PathFittingData(lastArcStartIndex, j - 1, EMovePathType.Arc_move_ccw, fittedArc));
                        else
                            result.Add(new PathFittingData(lastArcStartIndex, j - 1, EMovePathType.Arc_move_cw, fittedArc));
                    }
                    else if (result.Count == 0 || result[result.Count - 1].PathType != EMovePathType.Linear_move)
                        result.Add(new PathFittingData(lastArcStartIndex, lastArcStartIndex + 1, EMovePathType.Linear_move, new ArcSegment()));
                    else if (result[result.Count - 1].PathType == EMovePathType.Linear_move)
                        result[result.Count - 1].EndPointIndex = lastArcStartIndex + 1;

                    // The new window restarts at j-1 with points j-1 and j, so the next entry
                    // begins where this one ended and needs one more point before its first arc
                    // test.
                    lastArcStartIndex = j - 1;
                    subList.Clear();
                    subList.Add(points[lastArcStartIndex]);
                    subList.Add(points[lastArcStartIndex + 1]);
                }
            }


            // last segment
            if (lastArcStartIndex != j-1)
            {
                // Here j equals points.Count, and any points past the last recorded end are
                // written as linear, merged into a preceding linear entry where possible.
                if (result.Count == 0 || result[result.Count - 1].PathType != EMovePathType.Linear_move)
                    result.Add(new PathFittingData(lastArcStartIndex, j-1, EMovePathType.Linear_move, new ArcSegment()));
                else if (result[result.Count - 1].PathType == EMovePathType.Linear_move)
                    result[result.Count - 1].EndPointIndex = j-1;
            }
        }

        /// <summary>
        /// Replaces the caller's list through ref with the thinned points and rewrites result so
        /// that its ranges index into that new list. A tolerance near zero skips fitting and adds
        /// one linear entry that covers the whole path.
        /// </summary>
        public static void DoArcFittingAndSimplify(ref List<MSClipperLib.IntPoint> points, List<PathFittingData> result, double tolerance)
        {
            // simplify each linear section (Ramer-Douglas-Peucker algorithm-ish)
            if (Math.Abs(tolerance) > EPSILON)
                DoArcFitting(points, result, tolerance);
            else
                result.Add(new PathFittingData(0, points.Count - 1, EMovePathType.Linear_move, new ArcSegment()));

            // A single linear range over the whole path only needs one simplification pass and a
            // new end index.
            if (result.Count == 1 && result[0].PathType == EMovePathType.Linear_move)
            {
                points = SimplifyPolygon(points, tolerance);
                result[0].EndPointIndex = points.Count - 1;
                return;
            }

            // Holds how many points each range loses; it is later turned into running totals to
            // shift the indices.
            var removedSum = new int[result.Count];
            var newPoints = new List<MSClipperLib.IntPoint>();
            newPoints.Capacity = points.Count;
            // Each range is simplified on its own, including arc ranges. SimplifyPolygon keeps
            // both ends of a range, so the shared boundary points survive. Each range's first
            // point is skipped because it is already the previous range's last point.
            newPoints.Add(points[0]);
            for (var arcIndex = 0; arcIndex < result.Count; arcIndex++)
            {
                var first = result[arcIndex].StartPointIndex;
                var last = result[arcIndex].EndPointIndex;
                var subList = new List<MSClipperLib.IntPoint>();
                subList.Capacity = last - first + 1;
                for (var j = first; j <= last; j++)
                    subList.Add(points[j]);

                subList = SimplifyPolygon(subList, tolerance);
                removedSum[arcIndex] = last - first + 1 - subList.Count;

                for (int j = 1; j < subList.Count; j++)
                    newPoints.Add(subList[j]);
            }

            points = newPoints;

            // fix indexes
            for (int i = 1; i < removedSum.Length; i++)
                removedSum[i] += removedSum[i - 1];
            // The running totals shift each end index. Example: ranges 0..4, 4..6 and 6..10 losing
            // 2, 0 and 3 points give totals 2, 2 and 5, so the new ranges are 0..2, 2..4 and 4..5
            // in a list of six points.
            for (var i = 0; i < result.Count; i++)
            {
                result[i].EndPointIndex -= removedSum[i];
                if (i != result.Count - 1)
                    result[i + 1].StartPointIndex = result[i].EndPointIndex;
            }
        }

        /// <summary>
        /// Returns the summed Euclidean segment lengths in raw coordinate units, or 0 when there
        /// are fewer than two points.
        /// </summary>
        private static double GetPolylineLength(List<MSClipperLib.IntPoint> points)
        {
            if (points.Count < 2)
                return 0.0;

            var length = 0.0;
            for (var i = 0; i < points.Count - 1; i++)
            {
                var dX = points[i + 1].X - points[i].X;
                var dY = points[i + 1].Y - points[i].Y;
                length += Math.Sqrt((double)(dX * dX + dY * dY));
            }
            return length;
        }

        /// <summary>
        /// Works without recursion. firstPointIndex is the anchor already written to result, and
        /// the top of the stack is the candidate end. If every point between them lies within
        /// epsilon of that segment, the end is kept and becomes the new anchor. Otherwise the
        /// farthest point is pushed as a nearer target. Points are output in their original order,
        /// both ends are always kept, and a new list is always returned.
        /// </summary>
        private static List<MSClipperLib.IntPoint> SimplifyPolygon(List<MSClipperLib.IntPoint> points, double epsilon)
        {
            if (points.Count < 3)
                return new List<MSClipperLib.IntPoint>(points); // list can't be simplyfied, copy list

            // Squared distances are compared, so no square root is needed per point.
            var epsilonSq = epsilon * epsilon;

            var result = new List<MSClipperLib.IntPoint>();
            result.Capacity = points.Count;

            var indexStack = new Stack<int>();

            var firstPointIndex = 0;
            var lastPointIndex = points.Count - 1;

            result.Add(points[firstPointIndex]);
            indexStack.Push(lastPointIndex);

            int farthestPointIndex;
            double dMax;
            double d;

            while (indexStack.Count > 0)
            {
                lastPointIndex = indexStack.Peek();

                // Find the farthest point
                dMax = 0.0;
                farthestPointIndex = firstPointIndex;

                for (var i = firstPointIndex + 1; i < lastPointIndex; i++)
                {
                    d = OrthogonalDistanceSq(points[i], points[firstPointIndex], points[lastPointIndex]);
                    if (d > dMax)
                    {
                        farthestPointIndex = i;
                        dMax = d;
                    }
                }

                // dMax starts at zero, so a candidate end directly after the anchor always passes;
                // this guarantees the loop makes progress.
                if (dMax <= epsilonSq) // this point can be removed
                {
                    result.Add(points[lastPointIndex]);
                    firstPointIndex = lastPointIndex;
                    indexStack.Pop();
                }
                else
                {
                    indexStack.Pop();
                    indexStack.Push(lastPointIndex);
                    // The farthest point becomes the next target, and the old end stays beneath it
                    // on the stack until the anchor reaches the farthest point.
                    indexStack.Push(farthestPointIndex);
                }
            }

            return result;

        }

        /// <summary>
        /// Returns the squared distance from p to the segment, not to the infinite line, by
        /// clamping the projection parameter t to 0..1. Example: for a segment from (0,0) to (10,0)
        /// and p at (15,3), t is 1.5, so the projection is clamped to (10,0) and the result is 34.
        /// A zero-length segment measures the distance to firstP.
        /// </summary>
        private static double OrthogonalDistanceSq(MSClipperLib.IntPoint p, MSClipperLib.IntPoint firstP, MSClipperLib.IntPoint lastP)
        {
            if (lastP.X == firstP.X && lastP.Y == firstP.Y)
                return (p.X - firstP.X) * (p.X - firstP.X) + (p.Y - firstP.Y) * (p.Y - firstP.Y);

            double t = ((double)(p.X - firstP.X) * (double)(lastP.X - firstP.X) + (double)(p.Y - firstP.Y) * (double)(lastP.Y - firstP.Y))
              / ((lastP.X - firstP.X) * (lastP.X - firstP.X) + (lastP.Y - firstP.Y) * (lastP.Y - firstP.Y));

            double projectX, projectY;

            if (t < 0.0)
            {
                projectX = firstP.X;
                projectY = firstP.Y;
            }
            else if (t > 1.0)
            {
                projectX = lastP.X;
                projectY = lastP.Y;
            }
            else
            {
                projectX = firstP.X + t * (double)(lastP.X - firstP.X);
                projectY = firstP.Y + t * (double)(lastP.Y - firstP.Y);
            }

            double distX = p.X - projectX;
            double distY = p.Y - projectY;
            return distX * distX + distY * distY;
        }
    }
    /// <summary>
    /// A planned arc from start to end around a center point; coordinates are divided by 1000 for
    /// deltas and lengths. The geometry is fixed at construction, while speed and extrusion can be
    /// changed through the update methods.
    /// </summary>
    [Serializable]
    public class ArcMove : PPBlock, IPlannerBlock, ISplitBlock
    {
        private readonly MSClipperLib.IntPoint startPoint;
        private readonly MSClipperLib.IntPoint endPoint;
        private readonly MSClipperLib.IntPoint centerPoint;
        private readonly ArcMoveType moveType;
        private double requiredSpeed;
        private double extrusionDeltaPlastic;
        private double extrusionDeltaFiber;

        #region Public properties
        public virtual MSClipperLib.IntPoint StartPoint { get { return startPoint; } }
        public virtual MSClipperLib.IntPoint EndPoint { get { return endPoint; } }
        public virtual MSClipperLib.IntPoint CenterPoint { get { return centerPoint; } }
        public virtual ArcMoveType MoveType { get { return moveType; } }

        public virtual double RequiredSpeed { get { return requiredSpeed; } protected set { requiredSpeed = value; } }

        public virtual double ExtrusionDeltaPlastic { get { return extrusionDeltaPlastic; } protected set { extrusionDeltaPlastic = value; } }

        public virtual double ExtrusionDeltaFiber { get { return extrusionDeltaFiber; } protected set { extrusionDeltaFiber = value; } }
        #endregion
        protected ArcMove() { }
        public ArcMove(MSClipperLib.IntPoint pStart, MSClipperLib.IntPoint pEnd, MSClipperLib.IntPoint pCenter, ArcMoveType moveType, double requiredSpeed, double extrusionDeltaPlastic, double extrusionDeltaFiber)
        {
            startPoint = pStart;
            endPoint = pEnd;
            centerPoint = pCenter;
            this.moveType = moveType;
            ExtrusionDeltaPlastic = extrusionDeltaPlastic;
            ExtrusionDeltaFiber = extrusionDeltaFiber;
            RequiredSpeed = requiredSpeed;
        }

        /// <summary>
        /// Divides the arc length by the speed and rounds to three decimals. Because this is double
        /// division, a zero speed gives infinity, or NaN for a zero-length arc.
        /// </summary>
        public override double GetSeconds()
        {
            return Math.Round((GetBlockLength() / RequiredSpeed), 3);
        }

        #region IPlannerBlock members
        public virtual void UpdateExtrusionDeltaPlastic(double delta)
        {
            ExtrusionDeltaPlastic = delta;
        }
        public virtual void UpdateExtrusionDeltaFiber(double delta)
        {
            ExtrusionDeltaFiber = delta;
        }
        public virtual void UpdateRequiredSpeed(double requiredSpeed)
        {
            RequiredSpeed = requiredSpeed;
        }
        /// <summary>
        /// Gives the straight-line displacement from start to end, Z included, not the distance
        /// travelled along the arc.
        /// </summary>
        public virtual (double, double, double) GetMoveDelta()
        {
            return ((EndPoint.X - StartPoint.X) / 1000.0, (EndPoint.Y - StartPoint.Y) / 1000.0, (EndPoint.Z - StartPoint.Z) / 1000.0);
        }
        public virtual (double deltaPlastic, double deltaFiber) GetExtrusionDelta()
        {
            return (ExtrusionDeltaPlastic, ExtrusionDeltaFiber);
        }
        public virtual double GetSpeed()
        {
            return RequiredSpeed;
        }
        #endregion ISplitBlock members        
        /// <summary>
        /// The radius is taken from the start point only, and Z doesn't enter the radius or the
        /// angle. A start equal to the end in all three axes counts as a full circle. Otherwise the
        /// angle is wrapped into (-2π, 0] for clockwise or [0, 2π) for the other direction.
        /// Example: center (0,0), start (1000,0) and end (0,1000) give a radius of 1 and an angle
        /// of π/2. That is about 1.571 counter-clockwise, or 3π/2 (about 4.712) clockwise.
        /// </summary>
        public virtual double GetBlockLength()
        {
            var division = 1000.0;
            var diffX = (StartPoint.X - CenterPoint.X) / division;
            var diffY = (StartPoint.Y - CenterPoint.Y) / division;
            var ret_len_p = Math.Sqrt(diffX * diffX + diffY * diffY);
            if (ret_len_p < 1e-9)
                return 0.0;

            var old_phi = Math.Atan2((StartPoint.Y - CenterPoint.Y), (StartPoint.X - CenterPoint.X));

            var angle = Math.Atan2((EndPoint.Y - CenterPoint.Y), (EndPoint.X - CenterPoint.X)) - old_phi;
            if ((StartPoint.X == EndPoint.X) && (StartPoint.Y == EndPoint.Y) && (StartPoint.Z == EndPoint.Z))
                return 2.0 * Math.PI * ret_len_p;

            if (MoveType == ArcMoveType.ArcMove_CW)
            {
                for (; angle > 0; angle -= 2.0 * Math.PI) { /* Do nothing */ }
            }
            else
            {
                while (angle < 0) 
                    angle += 2.0 * Math.PI;
            }

            return Math.Abs(ret_len_p * angle);
        }
    }

    /// <summary>
    /// Stores only a target temperature and keeps the base GetSeconds.
    /// </summary>
    [Serializable]
    public class BedHeatupFast : PPBlock
    {
        #region Public properties
        private readonly int temperature;

        public int Temperature { get { return temperature; } } 
        #endregion

        public BedHeatupFast(int temperature)
        {
            this.temperature = temperature;
        }
    }

    [Serializable]
    public class BedHeatupSlow : PPBlock
    {
        #region Public properties
        public virtual int Temperature { get; } = 0;
        public virtual int PreviousTemperature { get; } = 0;
        public virtual double BedHeatupSpeed { get; } = 0.0f; 
        #endregion

        protected BedHeatupSlow() { }
        public BedHeatupSlow(int temperature, int previousTemperature, double bedHeatupSpeed)
        {
            Temperature = temperature;
            PreviousTemperature = previousTemperature;
            BedHeatupSpeed = bedHeatupSpeed;
        }

        /// <summary>
        /// The temperature rise divided by the heat-up rate; cooling or no change gives 0. Example:
        /// 60 to 100 at a rate of 2 gives 20. With a zero rate, a rise gives infinity, while no
        /// rise gives NaN, which fails the comparison and returns 0.
        /// </summary>
        public override double GetSeconds()
        {
            var toReturn = (Temperature - PreviousTemperature) / BedHeatupSpeed;

            return toReturn > 0 ? toReturn : 0;
        }
    }

    /// <summary>
    /// Stores a target temperature for one chamber, chosen by its index.
    /// </summary>
    [Serializable]
    public class ChamberHeatupFast : PPBlock
    {
        #region Public properties
        private readonly int temperature;
        private readonly int chamberIndex;

        public int Temperature { get { return temperature; } }
        public int ChamberIndex { get { return chamberIndex; } } 
        #endregion
        public ChamberHeatupFast(int temperature, int index)
        {
            this.temperature = temperature;
            chamberIndex = index;
        }
    }

    [Serializable]
    public class ChamberHeatupSlow : PPBlock
    {
        #region Public properties
        public virtual int Temperature { get; } = 0;
        public int ChamberIndex { get; } = 0;
        public virtual int PreviousTemperature { get; } = 0;
        public virtual double ChamberHeatupSpeed { get; } = 0.0f; 
        #endregion
        protected ChamberHeatupSlow() { }
        public ChamberHeatupSlow(int temperature, int index, int previousTemperature, double chamberHeatupSpeed)
        {
            ChamberIndex = index;
            Temperature = temperature;
            PreviousTemperature = previousTemperature;
            ChamberHeatupSpeed = chamberHeatupSpeed;
        }

        /// <summary>
        /// Same rule as the bed heat-up: the rise divided by the rate, with anything not above zero
        /// returned as 0.
        /// </summary>
        public override double GetSeconds()
        {
            var toReturn = (Temperature - PreviousTemperature) / ChamberHeatupSpeed;

            return toReturn > 0 ? toReturn : 0;
        }
    }
}
