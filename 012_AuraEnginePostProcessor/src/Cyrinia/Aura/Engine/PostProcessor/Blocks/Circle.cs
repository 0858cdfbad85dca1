using System;
using System.Collections.Generic;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    /// <summary>
    /// A circle in the XY plane (microns), the base of ArcSegment: fitted through points of a path
    /// </summary>
    public class Circle
    {
        /// <summary>Epsilon of scaled (micron) lengths</summary>
        public const double SCALED_EPSILON = 0.1;

        public IntPoint Center { get; set; }
        public double Radius { get; set; }

        public Circle()
        {
        }

        public Circle(IntPoint center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>Polar angle of the point around the center, in [0, 2pi)</summary>
        public double GetPolarRadians(IntPoint point)
        {
            double polarRadians = Math.Atan2(point.Y - Center.Y, point.X - Center.X);
            if (polarRadians < 0)
                polarRadians += 2.0 * Math.PI;
            return polarRadians;
        }

        /// <summary>The point of the circle closest to the given point</summary>
        public IntPoint GetClosestPoint(IntPoint point)
        {
            double dx = point.X - Center.X;
            double dy = point.Y - Center.Y;
            double magnitude = Math.Sqrt(dx * dx + dy * dy);
            if (magnitude < SCALED_EPSILON)
                return new IntPoint(Center.X + (long)Math.Round(Radius), Center.Y, point.Z);
            return new IntPoint(
                (long)Math.Round(Center.X + dx / magnitude * Radius),
                (long)Math.Round(Center.Y + dy / magnitude * Radius),
                point.Z);
        }

        /// <summary>
        /// Find a circle through the first and the last point that keeps every point of the path,
        /// and the middle of every segment, within the tolerance
        /// </summary>
        public static bool TryCreateCircle(List<IntPoint> points, double maxRadius, double tolerance, out Circle circle)
        {
            circle = null;
            int count = points.Count;
            if (count < 3)
                return false;

            int middleIndex = count / 2;
            IntPoint middlePoint;
            if (count == 3)
                middlePoint = points[1];
            else if (count % 2 == 0)
                middlePoint = Middle(points[middleIndex - 1], points[middleIndex]);
            else
                middlePoint = Middle(points[middleIndex - 1], points[middleIndex + 1]);

            if (TryCreateCircle(points[0], middlePoint, points[count - 1], maxRadius, out Circle candidate)
                && candidate.GetDeviationSumSquared(points, tolerance, out _))
            {
                circle = candidate;
                return true;
            }

            if (count == 3)
                return false;

            // the circle through the first, one inner and the last point with the least deviation
            double leastDeviation = double.MaxValue;
            for (int index = 1; index < count - 1; index++)
            {
                if (TryCreateCircle(points[0], points[index], points[count - 1], maxRadius, out Circle test)
                    && test.GetDeviationSumSquared(points, tolerance, out double deviation)
                    && deviation < leastDeviation)
                {
                    leastDeviation = deviation;
                    circle = test;
                }
            }
            return circle != null;
        }

        private static bool TryCreateCircle(IntPoint p1, IntPoint p2, IntPoint p3, double maxRadius, out Circle circle)
        {
            circle = null;
            double x1 = p1.X, y1 = p1.Y;
            double x2 = p2.X, y2 = p2.Y;
            double x3 = p3.X, y3 = p3.Y;

            // the three points must not be collinear
            double cross = (x2 - x1) * (y3 - y2) - (y2 - y1) * (x3 - x2);
            if (Math.Abs(cross) <= SCALED_EPSILON)
                return false;

            double a = x1 * (y2 - y3) - y1 * (x2 - x3) + x2 * y3 - x3 * y2;
            double b = (x1 * x1 + y1 * y1) * (y3 - y2) + (x2 * x2 + y2 * y2) * (y1 - y3) + (x3 * x3 + y3 * y3) * (y2 - y1);
            double c = (x1 * x1 + y1 * y1) * (x2 - x3) + (x2 * x2 + y2 * y2) * (x3 - x1) + (x3 * x3 + y3 * y3) * (x1 - x2);
            double centerX = -b / (2.0 * a);
            double centerY = -c / (2.0 * a);
            double radius = Math.Sqrt((centerX - x1) * (centerX - x1) + (centerY - y1) * (centerY - y1));
            if (double.IsNaN(radius) || radius > maxRadius)
                return false;

            circle = new Circle(new IntPoint((long)Math.Round(centerX), (long)Math.Round(centerY), p1.Z), radius);
            return true;
        }

        private bool GetDeviationSumSquared(List<IntPoint> points, double tolerance, out double totalDeviation)
        {
            totalDeviation = 0;
            for (int index = 1; index < points.Count - 1; index++)
            {
                double deviation = Math.Abs(DistanceToCenter(points[index].X, points[index].Y) - Radius);
                totalDeviation += deviation * deviation;
                if (deviation > tolerance)
                    return false;
            }
            for (int index = 1; index < points.Count; index++)
            {
                double midX = (points[index - 1].X + points[index].X) / 2.0;
                double midY = (points[index - 1].Y + points[index].Y) / 2.0;
                double deviation = Math.Abs(DistanceToCenter(midX, midY) - Radius);
                totalDeviation += deviation * deviation;
                if (deviation > tolerance)
                    return false;
            }
            return true;
        }

        private double DistanceToCenter(double x, double y)
        {
            double dx = x - Center.X;
            double dy = y - Center.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        private static IntPoint Middle(IntPoint a, IntPoint b)
        {
            return new IntPoint((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
        }
    }
}
