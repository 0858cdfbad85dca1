/*
 * Reduces and filters integer polygons and segment chains, and intersects them through the Clipper
 * library. CleanPolygon is the core cleaner. Clipper first removes near-duplicate and collinear
 * vertices using half the given distance. ClearDegeneratePath then drops short two-point paths,
 * lone points and, unless told not to, polygons whose perimeter and area are both small. The
 * CleanPolygons overloads apply this over polygon lists and islands, and every polygon Intersect
 * overload runs its Clipper output through them, while separate in-place passes remove spikes,
 * simplify by Douglas–Peucker or delete small areas on a single polygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics.Simplify;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    public static partial class PolygonHelper
    {
        /// <summary>
        /// Default cleaning distance for CleanPolygons, ClearPolygon, ClearPolygons and
        /// ClearPolygonDeleteColinears; the Intersect overloads depend on it through CleanPolygons.
        /// </summary>
        public const int CLEAR_DISTANCE=10;
        /// <summary>
        /// Default distance for ClearPolygonDeleteSpikes, where it is squared before comparison,
        /// giving 10000.
        /// </summary>
        public const int CLEAR_DISTANCE_SUPPORT=100;
        /// <summary>Clearing distance for inset X'.</summary>
        public const int CLEAR_DISTANCE_INSET_XP = 10;
        /// <summary>Clearing distance for inset X.</summary>
        public const int CLEAR_DISTANCE_INSET_XF = 5;
        public const int CLEAR_DISTANCE_INFILL = 50;
        
        /// <summary>
        /// Clipper receives half of each cleaning distance, so a distance of 10 passes 5.0.
        /// </summary>
        const double HalfDivisor = 2;
        const int MinimumVertexCount = 5;
        const int MaxSegmentCount = 15;

        /// <summary>
        /// Shrinks the list in place after Clipper cleaning. A two-point path shorter than distance
        /// is emptied, and paths of three or more points go to the small-area check. A single
        /// leftover point is emptied because it encloses nothing. A path emptied by the first test
        /// makes the later steps no-ops.
        /// </summary>
        private static void ClearDegeneratePath(this List<IntPoint> polygon, int distance, bool doNotDeleteSmallArea = false, int thresholdPerimeter = 8000, int thresholdArea = 150000) {
            if (polygon.Count == 2 && IntPointHelper.Length(polygon[0] - polygon[1]) < distance) polygon.Clear();
            if (!doNotDeleteSmallArea && polygon.Count > 2) polygon.ClearPolygonsDeleteSmallAreas(thresholdPerimeter, thresholdArea);
            if (polygon.Count == 1) polygon.Clear();
        }
        
        /// <summary>Reducing the number of points. distanceUM e.g. clearDistanceUM 10, doNotDeleteSmallArea e.g. deleteSmallAreas: true</summary>
        public static List<IntPoint> CleanPolygon(List<IntPoint> polygon, int distanceUM, bool doNotDeleteSmallArea = false, int thresholdPerimeter = 8000, int thresholdArea = 150000) {
            // Null or empty input is returned as the same reference, and a distance of zero
            // returns a copy without cleaning.
            if (polygon == null || !polygon.Any()) return polygon;
            if (distanceUM == 0) return polygon.Clone();
            List<IntPoint> result = polygon;
            // Only paths with more than two points go through Clipper. Shorter ones are copied, so
            // the in-place degenerate check below works on a copy rather than on the caller's
            // list.
            result = result.Count > 2
              ? Clipper.CleanPolygon(result, distanceUM / HalfDivisor, true)
              : polygon.Clone();
            result.ClearDegeneratePath(distanceUM, doNotDeleteSmallArea, thresholdPerimeter, thresholdArea);

            return result;
        }
            
        public static List<List<IntPoint>> CleanPolygons(this List<List<IntPoint>> polygons, int distanceUM = CLEAR_DISTANCE, bool doNotDeleteSmalls = false, int thresholdPerimeter = 8000,int thresholdArea = 150000) {
            // A zero distance returns the input list itself, not a copy. Otherwise each polygon is
            // cleaned and polygons failing the TrueAny test are dropped.
            if (distanceUM == 0) return polygons;
            return polygons.Select(x => CleanPolygon(x, distanceUM, doNotDeleteSmalls,thresholdPerimeter,thresholdArea))
                .Where(x1 => x1.TrueAny())
                .ToList();
        }
        public static List<List<List<IntPoint>>> CleanPolygons(this List<List<List<IntPoint>>> islands, int distanceUM = CLEAR_DISTANCE, bool doNotDeleteSmalls = false, int thresholdPerimeter = 8000,int thresholdArea = 150000) {
            if (distanceUM == 0) return islands;
            List<List<List<IntPoint>>> resultIslands = new List<List<List<IntPoint>>>();
            // Walks islands from last to first, so the result lists surviving islands in reverse
            // input order; islands left with no polygons are omitted.
            for (int i = islands.Count - 1; i >= 0; i--) {
                List<List<IntPoint>> resultIsland = CleanPolygons(islands[i], distanceUM, doNotDeleteSmalls,thresholdPerimeter,thresholdArea);
                if (resultIsland.TrueAny()) resultIslands.Add(resultIsland); //Удаляем безразмерные и безликие метафигуры
            }
            return resultIslands;
        }
        /// <summary>Deletes identical adjacent points, and colinears points</summary>
        public static void ClearPolygon(this List<Segment> polygon, long distance = CLEAR_DISTANCE) {
            // Nothing is done when the TrueAny test fails or distance is zero. A lone segment
            // shorter than distance is removed outright.
            if (polygon.TrueAny() == false || distance == 0) return;
            if (polygon.Count == 1 && polygon[0].LengthUM < distance) {
                polygon.Clear(); return;
            }
            // The chain counts as closed when the first segment's start equals the last segment's
            // end. That flag goes both to Clipper and to the rebuild into segments, so an open
            // chain stays open.
            bool closed = polygon[0].StartPoint == polygon[polygon.Count - 1].EndPoint;
            List<IntPoint> clean = Clipper.CleanPolygon(polygon.SegmentsToPoints(), distance / HalfDivisor, closed);
            polygon.Clear();
            polygon.AddRange(clean.PointsToSegments(closed, 1d));
        }
        public static void ClearPolygons(this List<List<Segment>> polygons, long distanceUM = CLEAR_DISTANCE) {
            if (distanceUM == 0) return;
            // Iterates backward so that RemoveAt on an emptied chain does not shift chains not yet
            // visited.
            for (int i = polygons.Count - 1; i >= 0; i--) {
                List<Segment> clean = polygons[i];
                clean.ClearPolygon(distanceUM);
                polygons[i] = clean;
                if (clean.Count <= 0) polygons.RemoveAt(i);
            }
        }
        /// <summary>
        /// First check triangle spikes
        /// </summary>
        public static bool CheckForSpikes(IntPoint firstPoint, IntPoint secondPoint, IntPoint thirdIntPoint, long distanceSquared) {
          // distanceSquared must be passed already squared, since every comparison uses squared
          // lengths. First test: the outer points are closer than the distance. For example,
          // points 60 apart against distance 100 give 3600 < 10000, which is a spike.
          if (IntPointHelper.LengthSquared(firstPoint - thirdIntPoint) < distanceSquared) return true;
          // Second test: first is projected onto the line through second and third. It counts only
          // if the foot lies on that segment and is within distance of first.
          IntPoint projectedPoint = IntPointHelper.ProjectPointOnLine(firstPoint, secondPoint, thirdIntPoint);

          // Is it on the segment.
          if (projectedPoint.IsPointOnSegment(secondPoint, thirdIntPoint)) {
            if (IntPointHelper.LengthSquared(firstPoint - projectedPoint) < distanceSquared) return true;
          }

          // Third test mirrors the second, projecting third onto the segment first–second.
          projectedPoint = IntPointHelper.ProjectPointOnLine(thirdIntPoint, firstPoint, secondPoint);

          // Is it on the segment.
          if (projectedPoint.IsPointOnSegment(firstPoint, secondPoint)) {
            if (IntPointHelper.LengthSquared(thirdIntPoint - projectedPoint) < distanceSquared) return true;
          }
          return false;
        }
        
        /// <summary>Удаляет ненужные точки с подозрением на неудалёнку.</summary>
        public static void ClearPolygonDeleteSpikes(this List<IntPoint> polygon, long distance = PolygonHelper.CLEAR_DISTANCE_SUPPORT) {
            if (polygon == null || !polygon.Any()) return;
            // Squared once here for CheckForSpikes; the default of 100 gives 10000.
            long distanceDdistance = distance * distance;
           
            // First check triangle spikes
            for (int vertexIndex = 0; vertexIndex < polygon.Count - 2;) {
              
              IntPoint firstIntPoint = polygon[vertexIndex];
              IntPoint secondIntPoint = polygon[vertexIndex + 1];
              IntPoint thirdIntPoint = polygon[vertexIndex + 2];

               // On a spike the middle point is removed and the index is not advanced, so the new
               // triple starting at the same point is checked again. The loop bound follows the
               // shrinking count.
               if (CheckForSpikes(firstIntPoint,secondIntPoint,thirdIntPoint,distanceDdistance)){
                 polygon.RemoveAt(vertexIndex + 1); 
               } else {
                 vertexIndex++;
               }
            }
            // The wrap-around checks below read two points from the end, so at least two are
            // needed.
            if (polygon.Count < 2) return;

            // Check firstIntPoint-1-2
            IntPoint preLastIntPoint = polygon[polygon.Count - 2];
            IntPoint lastIntPoint = polygon[polygon.Count - 1];
            IntPoint firstIntPoint1 = polygon[0];
            // The triple ending at the first point is checked first and removes the last point.
            // The triple centred on the first point is then re-read, because the first check may
            // have removed a point.
            if (CheckForSpikes(preLastIntPoint,lastIntPoint,firstIntPoint1,distanceDdistance))
            {
              polygon.RemoveAt(polygon.Count - 1);
            } 
            if (polygon.Count < 2) return;
            IntPoint preLastIntPoint1 = polygon[polygon.Count - 1];
            IntPoint firstIntPoint2 = polygon[0];
            IntPoint secondIntPoint1 = polygon[1];
            if (CheckForSpikes(preLastIntPoint1,firstIntPoint2,secondIntPoint1,distanceDdistance))
            {
              polygon.RemoveAt(0);
            }
        }

        /// <summary>Удаляет ненужные точки на прямых линиях, которые лежат на одной прямой, остальные точки полигона сохраняются.</summary>
        public static void ClearPolygonDeleteColinears(this List<IntPoint> polygon, long distance = CLEAR_DISTANCE) {
            if (polygon == null || !polygon.Any()) return;
            // Uses distance as the Douglas–Peucker tolerance. The list contents are replaced in
            // place, so callers holding the reference see the result.
            List<IntPoint> simplified = SimplifyUtility.DuglasPeucker(polygon, distance);
            polygon.Clear();
            polygon.AddRange(simplified);
        }
        /// <summary>Удаляет полигоны/точки для экономии памяти, временных ресурсов при печати и нагрузки на жалкий, на этот позор современного набора инструкций, слабый проц.</summary>
        /// <param name="polygon">Один полигон.</param>
        public static void ClearPolygonsDeleteSmallAreas(this List<IntPoint> polygon, int thresholdPerimeter = 8000, int thresholdArea = 150000) {
            if (polygon == null || !polygon.Any()) return;
            // Compares the sum of squared edge lengths with the squared threshold, so no square
            // roots are taken; the default 8000 becomes 64000000.
            thresholdPerimeter *= thresholdPerimeter; //Перимерт в квадратах, чтоб не извлекать корни
     
            IntPoint prev = polygon[0];
            long perimeter = 0;
            for (var i = 1; i < polygon.Count; i++) {
              perimeter += IntPointHelper.LengthSquared(polygon[i] - prev);
              // Returns as soon as the running sum passes the threshold, and such a polygon is
              // kept.
              if (perimeter > thresholdPerimeter) return;
              prev = polygon[i];
            }
            // Adds the closing edge from the last point back to the first.
            perimeter += IntPointHelper.LengthSquared(polygon[polygon.Count - 1] - polygon[0]); 
            if (perimeter > thresholdPerimeter) return;

            prev = polygon[0];
            long polarity = 0;
            for (var i = 1; i < polygon.Count; i++) {
              // Shoelace term for each edge, with integer division truncating each term; the
              // absolute total is the area whatever the winding. A 100 by 100 square traced from
              // (0,0) gives terms 0, 0 and -10000, plus a closing term of 0, for a total of -10000
              // and an area of 10000.
              long vector = (prev.Y + polygon[i].Y) * (polygon[i].X - prev.X) / 2;//Simplified shoelace formula.
               polarity += vector;
                prev = polygon[i];
            }
            long vector1 = (polygon[polygon.Count - 1].Y + polygon[0].Y) * (polygon[0].X - polygon[polygon.Count - 1].X) / 2;
            polarity += vector1;
            // A polygon is cleared only if it passed both tests: a small squared-edge sum and an
            // area of at most thresholdArea. The square above, with a squared-edge sum of 40000
            // and an area of 10000, is cleared under the defaults.
            if (Math.Abs(polarity) > thresholdArea) return;
            polygon.Clear();
        }
        
    /// <summary>Пересечение островов, либо примитивов деталей, решочек, пата, короче очень утилитарный метод </summary>
    public static List<List<List<IntPoint>>> Intersect(this List<List<List<IntPoint>>> firstIslands, List<List<List<IntPoint>>> secondIslands) {
      // A null or empty island list on either side yields a new empty list.
      if (firstIslands == null || !firstIslands.Any()) return new List<List<List<IntPoint>>>();
      if (secondIslands == null || !secondIslands.Any()) return new List<List<List<IntPoint>>>();

      List<List<List<IntPoint>>> islands = new List<List<List<IntPoint>>>();//Корзина островов
      foreach (List<List<IntPoint>> firstIsland in firstIslands) {
      foreach (List<List<IntPoint>> secondIsland in secondIslands) {
        // Every island of the first list is intersected with every island of the second. The
        // result holds at most the product of the two counts, ordered by first island then second,
        // and empty intersections are skipped.
        List<List<IntPoint>> island = Intersect(firstIsland, secondIsland);
        if (island.Any()) islands.Add(island); 
      }
      }

      islands = islands.SelectMany(x => new List<List<List<IntPoint>>> { x }).ToList();

      return islands;
    }

    /// <summary>Пересечение граато с представлением пересечения твёрдого тела и грато/поддержек. Грато необходимо вычесть из слоя, таким образом избежать вылезания грато, сделать контакт идеальным.</summary>
    public static List<List<IntPoint>> Intersect(this List<IntPoint> subject, List<List<IntPoint>> clip) {
      // Execute with no fill types uses Clipper's default even-odd filling for both subject and
      // clip. ClosedPathsFromPolyTree flattens outer contours and holes into one list, which is
      // then cleaned at CLEAR_DISTANCE with small areas removed.
      Clipper clipper = new Clipper();
      clipper.AddPath(subject, PolyType.ptSubject, true);
      clipper.AddPaths(clip, PolyType.ptClip, true);
      PolyTree polyTree = new PolyTree();
      clipper.Execute(ClipType.ctIntersection, polyTree);
      return CleanPolygons(Clipper.ClosedPathsFromPolyTree(polyTree));
    }
    public static List<List<IntPoint>> Intersect(this List<List<IntPoint>> subject, List<List<IntPoint>> clip) {
      // Like the single-polygon overload, but all subject paths enter Clipper together, so
      // overlapping subject paths are combined under even-odd filling before intersecting.
      Clipper clipper = new Clipper();
      clipper.AddPaths(subject, PolyType.ptSubject, true);
      clipper.AddPaths(clip, PolyType.ptClip, true);
      PolyTree polyTree = new PolyTree();
      clipper.Execute(ClipType.ctIntersection, polyTree);
      return CleanPolygons(Clipper.ClosedPathsFromPolyTree(polyTree));
    }
        /// <summary>Пересечение линий и представления пересечения твёрдого тела и грато/поддержек.</summary>
        public static List<Segment> Intersect(this List<Segment> segments, List<List<IntPoint>> clip) {
          // Each segment becomes an open two-point subject path, since Clipper returns clipped
          // open paths only through a PolyTree. The clip uses even-odd filling, so a region
          // covered by an even number of clip paths counts as outside.
          Clipper clipper = new Clipper();
          List<List<IntPoint>> subject = new List<List<IntPoint>>();
          foreach (Segment segment in segments) subject.Add(new List<IntPoint>() { segment.StartPoint, segment.EndPoint });
          clipper.AddPaths(subject, PolyType.ptSubject, false);
          clipper.AddPaths(clip, PolyType.ptClip, true);
          PolyTree polyTree = new PolyTree();
          clipper.Execute(ClipType.ctIntersection, polyTree, PolyFillType.pftPositive, PolyFillType.pftEvenOdd);
          // Clipped pieces are two-point paths, so CleanPolygon copies them and
          // ClearDegeneratePath empties any shorter than CLEAR_DISTANCE before the TrueAny filter;
          // for example, a 7-long piece is emptied.
          List<List<IntPoint>> polygons = CleanPolygons(Clipper.OpenPathsFromPolyTree(polyTree));
          List<Segment> result = new List<Segment>();
          foreach(List<IntPoint> segment in polygons) {
            // Only the first two points of each clipped piece are read.
            result.Add(new Segment(segment[0], segment[1]));
          }
          return result;
        }
    }
}
