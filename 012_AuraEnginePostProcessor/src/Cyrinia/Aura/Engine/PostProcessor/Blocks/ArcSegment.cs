/*
 * Represents circular arcs on integer points and fits them to polylines, building on Circle for
 * Center, Radius, GetPolarRadians and GetClosestPoint. The public TryCreateArc first fits a circle
 * to the points, then picks a direction from the first, middle and last points and checks the arc
 * length against the caller's path length. It then checks the path vertices against the arc's
 * sweep and against the rays through the arc's ends. A valid instance keeps its polar angles,
 * signed sweep and length in step by calling CalculateParameters whenever an endpoint moves.
 * Static helpers give sweep, radius and length from Vector3d positions.
 */
using MSClipperLib;
using System.Collections.Generic;
using System;

namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    public class ArcSegment : Circle
    {
        /// <summary>
        /// Default upper bound on the fitted radius passed to Circle.TryCreateCircle, in the same
        /// units as the point coordinates.
        /// </summary>
        public const double DEFAULT_SCALED_MAX_RADIUS = 2000000;
        public const double DEFAULT_SCALED_RESOLUTION = 50;
        /// <summary>
        /// Fraction, not percent: 0.05 lets the fitted arc length differ from the measured path
        /// length by less than 5%.
        /// </summary>
        public const double DEFAULT_ARC_LENGTH_PERCENT_TOLERANCE = 0.05;
        private const double EPSILON = 1e-9;

        /// <summary>
        /// Reported by IsValid; Reverse, ClipStart, ClipEnd and SplitAt do nothing and return false
        /// while it is false.
        /// </summary>
        public bool IsArc { get; set; }
        public double Length { get; set; }
        /// <summary>
        /// Signed sweep: positive for CCW and negative for CW; its magnitude times Radius is
        /// Length.
        /// </summary>
        public double AngleRadians { get; set; }
        public double PolarStartTheta { get; set; }
        public double PolarEndTheta { get; set; }
        public IntPoint StartPoint { get; set; }
        public IntPoint EndPoint { get; set; }
        public ArcDirection Direction { get; set; }

        /// <summary>
        /// Leaves the arc invalid; the private TryCreateArc uses this with an object initializer
        /// that sets every field itself.
        /// </summary>
        public ArcSegment()
        {
            IsArc = false;
            Direction = ArcDirection.Arc_Dir_unknow;
        }

        public ArcSegment(IntPoint center, double radius, IntPoint start, IntPoint end, ArcDirection dir)
            : base(center, radius)
        {
            StartPoint = start;
            EndPoint = end;
            Direction = dir;

            // An endpoint on the centre has no defined polar angle, and equal endpoints give no
            // sweep, so such input leaves the arc invalid.
            if (start.Equals(center) || end.Equals(center) || radius == 0 || start.Equals(end))
            {
                IsArc = false;
                return;
            }

            CalculateParameters();
            IsArc = true;
        }

        public bool IsValid()
        {
            return IsArc;
        }

        /// <summary>
        /// Swaps the ends and flips the direction, and negates the sweep so its sign still matches
        /// the direction; Length is unchanged.
        /// </summary>
        public bool Reverse()
        {
            if (!IsValid()) return false;

            IntPoint temp = StartPoint;
            StartPoint = EndPoint;
            EndPoint = temp;
            Direction = Direction == ArcDirection.Arc_Dir_CCW ? ArcDirection.Arc_Dir_CW : ArcDirection.Arc_Dir_CCW;
            double tempTheta = PolarStartTheta;
            PolarStartTheta = PolarEndTheta;
            PolarEndTheta = tempTheta;
            AngleRadians *= -1;
            return true;
        }

        /// <summary>
        /// The point must lie strictly inside the current sweep; it is projected onto the circle
        /// before the angles, sweep and length are recomputed.
        /// </summary>
        public bool ClipStart(IntPoint point)
        {
            if (!IsValid() || point.Equals(Center) || !IsPointInside(point))
                return false;
            StartPoint = GetClosestPoint(point);
            CalculateParameters();
            return true;
        }

        public bool ClipEnd(IntPoint point)
        {
            if (!IsValid() || point.Equals(Center) || !IsPointInside(point))
                return false;
            EndPoint = GetClosestPoint(point);
            CalculateParameters();
            return true;
        }

        /// <summary>
        /// Both halves keep this arc's centre, radius and direction; p1 runs from the start to the
        /// projected point, and p2 from there to the end.
        /// </summary>
        public bool SplitAt(IntPoint point, out ArcSegment p1, out ArcSegment p2)
        {
            p1 = null;
            p2 = null;
            if (!IsValid() || point.Equals(Center) || !IsPointInside(point))
                return false;

            IntPoint closestPoint = GetClosestPoint(point);
            p1 = new ArcSegment(Center, Radius, StartPoint, closestPoint, Direction);
            p2 = new ArcSegment(Center, Radius, closestPoint, EndPoint, Direction);
            return true;
        }

        /// <summary>
        /// Measures the point's angle from the start in the arc's direction, wrapped into the
        /// sweep's sign range, and uses strict comparisons so both endpoints count as outside.
        /// Example: a CW arc from π/2 with sweep −π/2 gives −π/4 for a point at π/4, which is
        /// inside; a point at 0 gives exactly −π/2, which is outside.
        /// </summary>
        public bool IsPointInside(IntPoint point)
        {
            double polarAngle = GetPolarRadians(point) - PolarStartTheta;
            if (polarAngle > 0 && Direction == ArcDirection.Arc_Dir_CW)
            {
                polarAngle -= 2 * Math.PI;
            }
            else if (polarAngle < 0 && Direction == ArcDirection.Arc_Dir_CCW)
            {
                polarAngle += 2 * Math.PI;
            }
            if (Direction != ArcDirection.Arc_Dir_CCW)
            {
                return polarAngle < 0 && polarAngle > AngleRadians;
            }
            return polarAngle > 0 && polarAngle < AngleRadians;
        }

        /// <summary>
        /// The raw end-minus-start difference is wrapped once by 2π to match the direction.
        /// Example: a CCW arc from 3π/2 to π/2 gives −π, which becomes π.
        /// </summary>
        private void CalculateParameters()
        {
            PolarStartTheta = GetPolarRadians(StartPoint);
            PolarEndTheta = GetPolarRadians(EndPoint);
            AngleRadians = PolarEndTheta - PolarStartTheta;
            if (AngleRadians < 0 && Direction == ArcDirection.Arc_Dir_CCW)
            {
                AngleRadians += 2 * Math.PI;
            }
            else if (AngleRadians > 0 && Direction == ArcDirection.Arc_Dir_CW)
            {
                AngleRadians -= 2 * Math.PI;
            }
            Length = Math.Abs(AngleRadians) * Radius;
            IsArc = true;
        }

        public static bool TryCreateArc(List<IntPoint> points, out ArcSegment targetArc, double approximateLength,
            double maxRadius = DEFAULT_SCALED_MAX_RADIUS, double tolerance = DEFAULT_SCALED_RESOLUTION,
            double pathTolerancePercent = DEFAULT_ARC_LENGTH_PERCENT_TOLERANCE)
        {
            targetArc = null;
            if (!Circle.TryCreateCircle(points, maxRadius, tolerance, out Circle circle))
                return false;

            // Picks the middle vertex: 3 points give index 1, 4 points give 2, and 5 points give
            // 2.
            int midIndex = (points.Count - 2) / 2 + 1;
            if (!TryCreateArc(circle, points[0], points[midIndex], points[points.Count - 1], out ArcSegment arc,
                approximateLength, pathTolerancePercent))
                return false;

            if (IsCollinearWithPath(arc, points))
            {
                targetArc = arc;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Infers the direction from where the middle angle sm falls relative to the start sp and
        /// end sq. The variable end holds the unsigned sweep until it is signed below.
        /// </summary>
        private static bool TryCreateArc(Circle c, IntPoint p, IntPoint m, IntPoint q, out ArcSegment arc,
            double len, double pathTolerancePercent = DEFAULT_ARC_LENGTH_PERCENT_TOLERANCE)
        {
            arc = null;
            double sp = c.GetPolarRadians(p);
            double sm = c.GetPolarRadians(m);
            double sq = c.GetPolarRadians(q);
            double end = 0;
            ArcDirection dir = ArcDirection.Arc_Dir_unknow;

            // Example: sp=1 and sq=2 with sm=1.5 is CCW with sweep 1; with sm=3 it is CW the long
            // way, with sweep 1+2π−2.
            if (sq > sp)
            {
                if (sp < sm && sm < sq)
                {
                    dir = ArcDirection.Arc_Dir_CCW;
                    end = sq - sp;
                }
                else if ((0 <= sm && sm < sp) || (sq < sm && sm < 2 * Math.PI))
                {
                    dir = ArcDirection.Arc_Dir_CW;
                    end = sp + (2 * Math.PI - sq);
                }
            }
            else if (sp > sq)
            {
                if ((sp < sm && sm < 2 * Math.PI) || (0 < sm && sm < sq))
                {
                    dir = ArcDirection.Arc_Dir_CCW;
                    end = sq + (2 * Math.PI - sp);
                }
                else if (sq < sm && sm < sp)
                {
                    dir = ArcDirection.Arc_Dir_CW;
                    end = sp - sq;
                }
            }

            // Equal start and end angles, or a middle angle on a boundary, leave the direction
            // unknown, and the fit is rejected.
            if (dir != ArcDirection.Arc_Dir_CCW && dir != ArcDirection.Arc_Dir_CW)
                return false;

            if (Math.Abs(end) < EPSILON) return false;
            double length = c.Radius * end;

            // The relative length error is checked against the caller's approximate length. If it
            // fails, the complementary sweep in the opposite direction is tried. Example: radius
            // 100 and sweep π/2 give a length near 157; for len 471 the sweep 3π/2 (length near
            // 471) is taken instead, with the direction flipped.
            if (Math.Abs((length - len) / len) >= pathTolerancePercent)
            {
                double end2 = Math.Abs(end - 2 * Math.PI);
                double length2 = c.Radius * end2;
                if (Math.Abs((length2 - len) / len) >= pathTolerancePercent)
                {
                    return false;
                }
                else
                {
                    end = end2;
                    length = length2;
                    dir = dir == ArcDirection.Arc_Dir_CCW ? ArcDirection.Arc_Dir_CW : ArcDirection.Arc_Dir_CCW;
                }
            }

            // Signs the sweep the same way CalculateParameters does, so CW sweeps are stored as
            // negative.
            if (dir == ArcDirection.Arc_Dir_CW)
                end *= -1;

            // Fills fields directly instead of calling the constructor, keeping the angles already
            // computed against the fitted circle.
            arc = new ArcSegment
            {
                IsArc = true,
                Direction = dir,
                Center = c.Center,
                Radius = c.Radius,
                StartPoint = p,
                EndPoint = q,
                Length = length,
                AngleRadians = end,
                PolarStartTheta = sp,
                PolarEndTheta = sq
            };
            return true;
        }

        /// <summary>
        /// For each visited vertex, requires its angle to lie within the sweep. Angles must keep
        /// moving in the arc's direction, except for one wrap through zero, which is allowed only
        /// when the arc crosses zero. Each path segment must also stay clear of the rays from the
        /// centre through the start and end points. cx,cy and cx2,cy2 are the unit directions of
        /// those rays, and sm records whether the wrap was seen.
        /// </summary>
        private static bool IsCollinearWithPath(ArcSegment arc, List<IntPoint> points)
        {
            double sp = arc.PolarStartTheta;
            double cx = (arc.StartPoint.X - arc.Center.X) / arc.Radius;
            double cy = (arc.StartPoint.Y - arc.Center.Y) / arc.Radius;
            double cx2 = (arc.EndPoint.X - arc.Center.X) / arc.Radius;
            double cy2 = (arc.EndPoint.Y - arc.Center.Y) / arc.Radius;
            bool sm = false;
            int n = points.Count;
            bool isCCW = arc.Direction == ArcDirection.Arc_Dir_CCW;
            // Example: a CCW arc from 5.5 to 0.5 rad has a start angle above its end angle, so it
            // must pass through angle 0.
            bool crossesZero = isCCW
                ? arc.PolarStartTheta > arc.PolarEndTheta
                : arc.PolarStartTheta < arc.PolarEndTheta;

            for (int i = n - 2; i < n; ++i)
            {
                // The last vertex is the arc's end point, so its stored angle is reused instead of
                // being recomputed.
                double sq = i < n - 1 ? arc.GetPolarRadians(points[i]) : arc.PolarEndTheta;
                if (isCCW)
                {
                    if (i < n - 1)
                    {
                        if (crossesZero)
                        {
                            if (!(sq > arc.PolarStartTheta || sq < arc.PolarEndTheta))
                                return false;
                        }
                        else if (!(arc.PolarStartTheta < sq && sq < arc.PolarEndTheta))
                            return false;
                    }
                    // A decreasing angle on a CCW walk is the wrap through zero, allowed once and
                    // only for an arc that crosses zero.
                    if (sp > sq)
                    {
                        if (!crossesZero || sm)
                            return false;
                        sm = true;
                    }
                }
                else
                {
                    if (i < n - 1)
                    {
                        if (crossesZero)
                        {
                            if (!(sq < arc.PolarStartTheta || sq > arc.PolarEndTheta))
                                return false;
                        }
                        else if (!(arc.PolarStartTheta > sq && sq > arc.PolarEndTheta))
                            return false;
                    }
                    if (sp < sq)
                    {
                        if (!crossesZero || sm)
                            return false;
                        sm = true;
                    }
                }

                if (i > 0)
                {
                    Line line = new Line { A = points[i - 1], B = points[i] };
                    // The first segment starts on the start ray and the last ends on the end ray,
                    // so those touching rays are skipped.
                    if (i != 1 && IntersectWithLine(arc.Center, new Vector2d(cx, cy), line))
                        return false;
                    if (i != n - 1 && IntersectWithLine(arc.Center, new Vector2d(cx2, cy2), line))
                        return false;
                }
                sp = sq;
            }

            // Requires exactly one wrap for an arc crossing zero and none otherwise.
            return crossesZero == sm;
        }

        /// <summary>
        /// Solves c + t·p = A + t2·(B − A) with 2D cross products; dot is the cross product of p
        /// and the segment direction. A hit needs t ≥ 0 on the ray and t2 in [0, 1] on the segment.
        /// Parallel lines count as no hit.
        /// </summary>
        private static bool IntersectWithLine(IntPoint c, Vector2d p, Line x)
        {
            double cx = c.X - x.A.X;
            double cy = c.Y - x.A.Y;
            double ax = x.B.Y - x.A.Y;
            double ay = x.B.X - x.A.X;
            double cp = -p.Y;
            double dp = p.X;
            double dot = ay * cp + ax * dp;

            if (Math.Abs(dot) < SCALED_EPSILON)
                return false;

            double t = (ay * cy - ax * cx) / dot;
            double t2 = (cx * cp + cy * dp) / dot;

            return t >= 0 && t2 >= 0 && t2 <= 1;
        }

        /// <summary>
        /// Uses vectors from each point toward the centre and ignores Z. Atan2 of their cross and
        /// dot products gives a signed angle in (−π, π], which is mapped to a sweep in [0, 2π] for
        /// the requested direction. Example: −π/2 becomes 3π/2 for CCW and π/2 for CW. Coincident
        /// start and end give a full circle.
        /// </summary>
        public static double CalcArcRadian(Vector3d startPos, Vector3d endPos, Vector3d centerPos, bool isCcw)
        {
            Vector3d A = new Vector3d(centerPos.X - startPos.X, centerPos.Y - startPos.Y, 0);
            Vector3d B = new Vector3d(centerPos.X - endPos.X, centerPos.Y - endPos.Y, 0);

            if (A.Subtract(B).Norm() < SCALED_EPSILON) return 2 * Math.PI;

            double dot = A.Dot(B);
            double radVal = Math.Atan2(A.X * B.Y - A.Y * B.X, dot);
            if (isCcw)
            {
                radVal = radVal < 0 ? 2 * Math.PI + radVal : radVal;
            }
            else
            {
                radVal = radVal < 0 ? Math.Abs(radVal) : 2 * Math.PI - radVal;
            }
            return radVal;
        }

        /// <summary>
        /// Distance in the XY plane only; Z is dropped.
        /// </summary>
        public static double CalcArcRadius(Vector3d startPos, Vector3d centerPos)
        {
            Vector3d vec = new Vector3d(centerPos.X - startPos.X, centerPos.Y - startPos.Y, 0);
            return vec.Norm();
        }

        public static double CalcArcLength(Vector3d startPos, Vector3d endPos, Vector3d centerPos, bool isCcw)
        {
            return CalcArcRadius(startPos, centerPos) * CalcArcRadian(startPos, endPos, centerPos, isCcw);
        }
    }

    public class Line
    {
        public IntPoint A { get; set; }
        public IntPoint B { get; set; }
    }

    public class Vector2d
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public class Vector3d
    {
        /// <summary>
        /// Below this length, Normalize returns a zero vector instead of dividing by a near-zero
        /// norm.
        /// </summary>
        private const double EPSILON = 1e-9;

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Norm()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public Vector3d Normalize()
        {
            double norm = Norm();
            if (norm < EPSILON)
                return new Vector3d(0, 0, 0);
            return new Vector3d(X / norm, Y / norm, Z / norm);
        }

        public double Dot(Vector3d other)
        {
            return X * other.X + Y * other.Y + Z * other.Z;
        }

        public Vector3d Subtract(Vector3d other)
        {
            return new Vector3d(X - other.X, Y - other.Y, Z - other.Z);
        }
    }
}
