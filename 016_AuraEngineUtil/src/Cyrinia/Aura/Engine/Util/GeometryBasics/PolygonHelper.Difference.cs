/*
 * Subtracts clip shapes from subject shapes, where a shape is a list of IntPoint paths and several
 * shapes nest one level deeper. Each overload first handles an empty or null subject or clip, then
 * collapses nested input with Flatten into a flat path list. It runs a Clipper difference over
 * closed paths, passes the result through CleanPolygons and regroups it with
 * ProcessIntoSeparateIsland. Overloads that take a three-level clip flatten it and hand off to the
 * two-level overload. UnionPoly does the same for a union with one extra path.
 */
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics
{
    public static partial class PolygonHelper
    {
        /// <summary>
        /// With a null or empty clip, the subject comes back as it is, or as a clone when
        /// alwaysCloneSubject is true. If it is not cloned, changing the result also changes the
        /// caller's subject.
        /// </summary>
        public static List<List<List<IntPoint>>> Difference(
          this List<List<List<IntPoint>>> subject, List<List<List<IntPoint>>> clip, int clearDistance = 10,bool alwaysCloneSubject = true, bool doNotDeleteSmallArea=false)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            if (!subject.Any() || (clip == null || !clip.Any()))
                return alwaysCloneSubject ? subject.Clone() : subject;
            List<List<List<IntPoint>>> polygonList = new List<List<List<IntPoint>>>();
            // Both inputs lose one nesting level here, so every path of every shape becomes a
            // separate Clipper subject or clip path. Shape grouping from the input is not kept;
            // the output grouping comes only from ProcessIntoSeparateIsland.
            List<List<IntPoint>> subject1 = subject.Flatten<List<IntPoint>>();
            List<List<IntPoint>> clip1 = clip.Flatten<List<IntPoint>>();
            // Arguments go by position into the overload whose signature is (clip, clearDistance,
            // doNotDeleteSmallArea, alwaysCloneSubject), so this order must match it.
            List<List<List<IntPoint>>> polygonListList = subject1.Difference(clip1, clearDistance, doNotDeleteSmallArea, alwaysCloneSubject);
            // The results are copied into a fresh outer list, so the caller never receives the
            // inner method's list instance.
            if (polygonListList.Any())
                polygonList.AddRange(polygonListList);
            return polygonList;
        }

        /// <summary>
        /// Takes a single shape as the subject. When there is nothing to subtract, it wraps that
        /// shape as the only entry. For example, a two-path subject with a null clip gives a list
        /// with one element that holds both paths.
        /// </summary>
        public static List<List<List<IntPoint>>> Difference(
          this List<List<IntPoint>> subject, List<List<List<IntPoint>>> clip, int clearDistance = 10, bool alwaysCloneSubject = true)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            if (!subject.Any() || (clip == null || !clip.Any()))
                return new List<List<List<IntPoint>>>()
        {
          alwaysCloneSubject?subject.Clone():subject
        };
            List<List<List<IntPoint>>> polygonList = new List<List<List<IntPoint>>>();
            List<List<IntPoint>> clip1 = clip.Flatten<List<IntPoint>>();
            // Overloads that take a three-level clip always pass false for doNotDeleteSmallArea,
            // so callers cannot change that setting through them.
            List<List<List<IntPoint>>> polygonListList = subject.Difference(clip1, clearDistance, false, alwaysCloneSubject);
            if (polygonListList.Any())
                polygonList.AddRange(polygonListList);
            return polygonList;
        }

        /// <summary>
        /// The body is the same as the overload above; it only accepts the clip as IReadOnlyList.
        /// </summary>
        public static List<List<List<IntPoint>>> Difference(
          this List<List<IntPoint>> subject, IReadOnlyList<List<List<IntPoint>>> clip, int clearDistance = 10, bool alwaysCloneSubject = true)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            if (!subject.Any() || (clip == null || !clip.Any()))
                return new List<List<List<IntPoint>>>()
        {
          alwaysCloneSubject?subject.Clone():subject
        };
            List<List<List<IntPoint>>> polygonList = new List<List<List<IntPoint>>>();
            List<List<IntPoint>> clip1 = clip.Flatten<List<IntPoint>>();
            List<List<List<IntPoint>>> polygonListList = subject.Difference(clip1, clearDistance, false, alwaysCloneSubject);
            if (polygonListList.Any())
                polygonList.AddRange(polygonListList);
            return polygonList;
        }

        /// <summary>
        /// Finds a difference of the polygon
        /// </summary>
        /// <param name="subject">The polygon</param>
        /// <param name="clip">Polygon to substract</param>
        /// <returns>List of remaining polygons</returns>
        public static List<List<List<IntPoint>>> Difference(
          this List<IntPoint> subject, List<IntPoint> clip, bool alwaysCloneSubject = true)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            if (!subject.Any() || clip == null || !clip.Any())
                return new List<List<List<IntPoint>>>()
        {
          new List<List<IntPoint>>()
          {
            alwaysCloneSubject?subject.Clone():subject
          }
        };
            List<List<IntPoint>> polyTree = new List<List<IntPoint>>();
            // Every path is added as closed (the final true), so the difference works on filled
            // areas and not on open lines.
            Clipper clipper = new Clipper(0);
            clipper.AddPath(subject, PolyType.ptSubject, true);
            clipper.AddPath(clip, PolyType.ptClip, true);
            clipper.Execute(ClipType.ctDifference, polyTree);
            // The cleanup arguments here are fixed. Unlike the overload below, callers cannot set
            // the clear distance or doNotDeleteSmallArea.
            return polyTree.CleanPolygons(10, false, 8000, 150000).ProcessIntoSeparateIsland();
        }

        /// <summary>
        /// This is the core overload the others delegate to. It is the only one that passes the
        /// caller's clearDistance and doNotDeleteSmallArea on to CleanPolygons.
        /// </summary>
        public static List<List<List<IntPoint>>> Difference(
          this List<List<IntPoint>> subject, List<List<IntPoint>> clip, int clearDistance = 10, bool doNotDeleteSmallArea = false, bool alwaysCloneSubject = true)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            if (!subject.Any() || clip == null || !clip.Any())
                return new List<List<List<IntPoint>>>()
        {
          alwaysCloneSubject?subject.Clone():subject
        };
            List<List<IntPoint>> polyTree = new List<List<IntPoint>>();
            Clipper clipper = new Clipper(0);
            clipper.AddPaths(subject, PolyType.ptSubject, true);
            clipper.AddPaths(clip, PolyType.ptClip, true);
            clipper.Execute(ClipType.ctDifference, polyTree);
            return polyTree.CleanPolygons(clearDistance,doNotDeleteSmallArea, 8000, 150000).ProcessIntoSeparateIsland();
        }

        /// <summary>
        /// Unlike the single-path overload, an empty clip returns the three-level subject unchanged
        /// and does not wrap it again.
        /// </summary>
        public static List<List<List<IntPoint>>> Difference(
        this List<List<List<IntPoint>>> subject, List<IntPoint> clip, bool alwaysCloneSubject = true)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            if (!subject.Any() || clip == null || !clip.Any())
                return alwaysCloneSubject?subject.Clone():subject;

            var polyTree = new List<List<IntPoint>>();

            Clipper clipper = new Clipper(0);
            // All paths of all subject shapes go into one Clipper subject set, and the single clip
            // path is subtracted from their combined area.
            clipper.AddPaths(subject.Flatten<List<IntPoint>>(), PolyType.ptSubject, true);
            clipper.AddPath(clip, PolyType.ptClip, true);



            clipper.Execute(ClipType.ctDifference, polyTree);



            return polyTree.CleanPolygons(10, false, 8000, 150000).ProcessIntoSeparateIsland();
        }

        public static List<List<List<IntPoint>>> Difference(
          this List<List<List<IntPoint>>> subject, List<List<IntPoint>> clip, bool alwaysCloneSubject = true)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            if (!subject.Any() || (clip == null || (!clip.Any())))
                return alwaysCloneSubject?subject.Clone():subject;
            List<List<IntPoint>> polyTree = new List<List<IntPoint>>();
            Clipper clipper = new Clipper(0);
            clipper.AddPaths(subject.Flatten<List<IntPoint>>(), PolyType.ptSubject, true);
            clipper.AddPaths(clip, PolyType.ptClip, true);
            clipper.Execute(ClipType.ctDifference, polyTree);
            return polyTree.CleanPolygons(10,false, 8000, 150000).ProcessIntoSeparateIsland();
        }


        /// <summary>
        /// This overload differs by passing PolyFillType.pftEvenOdd to Execute explicitly. It also
        /// builds Clipper with its parameterless constructor instead of Clipper(0).
        /// </summary>
        public static List<List<List<IntPoint>>> Difference2(
          this List<List<List<IntPoint>>> subject, List<List<List<IntPoint>>> clip, bool alwaysCloneSubject = true)
        {
            if (subject == null || !subject.Any())
                return new List<List<List<IntPoint>>>();
            // Here the empty-clip check does not test the subject again; an empty subject has
            // already returned above.
            if (clip == null || !clip.Any())
                return alwaysCloneSubject ? subject.Clone() : subject;
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            Clipper clipper = new Clipper();
            clipper.AddPaths(subject.Flatten<List<IntPoint>>(), PolyType.ptSubject, true);
            clipper.AddPaths(clip.Flatten<List<IntPoint>>(), PolyType.ptClip, true);
            clipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd);
            return solution.CleanPolygons(10,false, 8000, 150000).ProcessIntoSeparateIsland();
        }


        public static List<List<List<IntPoint>>> UnionPoly(
          this List<List<List<IntPoint>>> one, List<IntPoint> other, bool alwaysClonePolys = true)
        {
            // This overload is the only one in the file that can return null, and it does so only
            // when both inputs are null.
            if (one == null && other == null)
                return null;
            // When one is missing or empty but other has points, the result is other as the only
            // shape. If other is also empty, control falls through to the general path.
            if (one == null || !one.Any<List<List<IntPoint>>>())
            {
                if (other != null && other.Any<IntPoint>())
                    return new List<List<List<IntPoint>>>()
                    {
                        new List<List<IntPoint>>()
                        {
                            alwaysClonePolys ? other.Clone() : other
                        }
                    };
            }
            if (other == null || !other.Any<IntPoint>())
            {
                if (one != null && one.Any<List<List<IntPoint>>>())
                    return new List<List<List<IntPoint>>>(alwaysClonePolys ? one.Clone() : one);
            }
            List<List<List<IntPoint>>> polygonList = new List<List<List<IntPoint>>>();
            List<List<IntPoint>> polyTreeOne = one.Flatten<List<IntPoint>>();
            // A null or empty other becomes an empty path list, so the union is performed on one's
            // paths alone.
            List<List<IntPoint>> polyTreeTwo = other != null && other.Any<IntPoint>() ? new List<List<IntPoint>>() { other } : new List<List<IntPoint>>();
            // Each group from the two-level UnionPoly is split again by ProcessIntoSeparateIsland,
            // and all the pieces are joined into one flat list of shapes.
            foreach (List<List<IntPoint>> polyTree in polyTreeOne.UnionPoly(polyTreeTwo, alwaysClonePolys))
                polygonList.AddRange(polyTree.ProcessIntoSeparateIsland());
            return polygonList;
        }
    }
}
