using System;
using System.Collections.Generic;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.Simplify
{
    public static class SimplifyUtility
    {
        /// <summary>
        /// Distance from point a to the straight line through b and p
        /// </summary>
        private static double GetDistance(IntPoint a, IntPoint b, IntPoint p)
        {
            double distance  = 0;
            var    distance2 = Math.Abs((p.Y - b.Y) * a.X - (p.X - b.X) * a.Y + p.X * b.Y - p.Y * b.X);
            distance = Math.Sqrt(Math.Pow((p.X - b.X), 2) + Math.Pow((p.Y - b.Y), 2));
            if (distance - 0.0001 > 0)
            {
                return distance2 / distance;
            }
            else
            {
                return Math.Sqrt(Math.Pow((a.X - b.X), 2) + Math.Pow((a.Y - b.Y), 2));
            }
        }


        /// <param name="srcPoints">The original line</param>
        /// <param name="destPoints">Destination after shrinking the line</param>
        /// <param name="tolerance">tolerance</param>
        private static void SimplifyBetween(
            IReadOnlyList<IntPoint> srcPoints,
            ICollection<IntPoint>   destPoints,
            long                    tolerance,
            int                     startIndex,
            int                     endIndex)
        {
            double notable = -1;
            int    middle  = 0;

            if (startIndex + 1 == endIndex) return;

            for (var i = startIndex + 1; i < endIndex; ++i)
            {
                var distance = GetDistance(srcPoints[i], srcPoints[startIndex], srcPoints[endIndex]);
                if (distance > notable)
                {
                    notable = distance;
                    middle  = i;
                }
            }

            if (notable > tolerance)
            {
                SimplifyBetween(srcPoints, destPoints, tolerance, startIndex, middle);

                destPoints.Add(srcPoints[middle]);


                SimplifyBetween(srcPoints, destPoints, tolerance, middle, endIndex);
            }
        }

        /// <summary>
        /// The algorithm can be described as follows: Assuming that you wish to simplify a polygon described by an array of N points in the following manner:
        /// 
        /// Find the vertex ‘v’ which is farthest from the straight line ‘a’ whose ends are defined by the polygon’s first and last vertices.
        /// 
        /// If the distance from‘v’ to‘a’ is less than the allowed error 'E' then approximate‘a’ by deleting all intermediate vertices.
        /// 
        /// If not, recursively repeat  steps 1 and 2 for the two halfs of the polygon that are defined by the split at vertex ‘v’.
        /// </summary>
        /// <param name="srcPoints">The original line, no native gcode points are fine</param>
        /// <param name="tolerance">Simplify the path of the line</param>
        public static List<IntPoint> DuglasPeucker(List<IntPoint> srcPoints, long tolerance)
        {
            if (tolerance <= 0)
            {
                return srcPoints;
            }

            List<IntPoint> destPoints = new List<IntPoint>() {srcPoints[0]};
            SimplifyBetween(srcPoints, destPoints, tolerance, 0, srcPoints.Count - 1);

            destPoints.Add(srcPoints[srcPoints.Count - 1]);

            return destPoints;
        }
    }
}
