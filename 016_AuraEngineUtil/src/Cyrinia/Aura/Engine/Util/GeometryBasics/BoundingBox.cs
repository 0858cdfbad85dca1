/*
 * Describes an axis-aligned integer rectangle by two corner points, derives its size, center, area
 * and half-diagonal, and tests point containment and overlap; Expand returns a new box.
 */
using System;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    public class BoundingBox
    {
        public IntPoint Min { get; set; }
        public IntPoint Max { get; set; }

        public BoundingBox(IntPoint min, IntPoint max)
        {
            Min = min;
            Max = max;
        }

        public long Width => Max.X - Min.X;
        public long Height => Max.Y - Min.Y;

        public IntPoint Center()
        {
            // Integer division truncates toward zero, so Min.X 1 and Max.X 4 give center X 2.
            return new IntPoint((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, 0);
        }

        public IntPoint Size()
        {
            return new IntPoint(Width, Height, 0);
        }

        public double Radius()
        {
            // Half the diagonal: width 6 and height 8 give sqrt(9 + 16) = 5.
            return Math.Sqrt(Math.Pow(Width / 2.0, 2) + Math.Pow(Height / 2.0, 2));
        }

        public bool Contains(IntPoint point)
        {
            // Edges are inclusive, so a point on the border counts as inside.
            return point.X >= Min.X && point.X <= Max.X &&
                   point.Y >= Min.Y && point.Y <= Max.Y;
        }

        public long Area()
        {
            return Width * Height;
        }

        public BoundingBox Expand(long offset)
        {
            return new BoundingBox(
                new IntPoint(Min.X - offset, Min.Y - offset, 0),
                new IntPoint(Max.X + offset, Max.Y + offset, 0));
        }

        public bool Intersects(BoundingBox other)
        {
            // Boxes that only share an edge count as intersecting.
            return Max.X >= other.Min.X && Min.X <= other.Max.X &&
                   Max.Y >= other.Min.Y && Min.Y <= other.Max.Y;
        }
    }
}
