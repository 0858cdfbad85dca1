/*
 * Merges and grows or shrinks integer-coordinate polygons with the Clipper library, at three
 * nesting levels: a single path, a flat list of paths, and a list of islands where each island is
 * a list of paths. The island-level unions flatten their input, pass it to the flat-list union,
 * and run every returned island through ProcessIntoSeparateIsland again. The flat and single-path
 * unions run a Clipper union, then pass the output through CleanPolygons and
 * ProcessIntoSeparateIsland. Offset overloads feed all paths into one ClipperOffset and clean the
 * result when clearDistance is positive; only the overloads that take islands regroup the result
 * into islands.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;
public static partial class PolygonHelper
{


    /// <summary>
    /// Unions two island collections. When both are null it returns null, unlike the flat-list
    /// overload, which returns an empty list. When only one side has content, that side comes back
    /// without any clipping.
    /// </summary>
    public static List<List<List<IntPoint>>> UnionPoly(this List<List<List<IntPoint>>> one, List<List<List<IntPoint>>> other, bool alwaysClonePolys = true)
    {
        if (one == null && other == null)
        {
            return null;
        }

        if (one == null || !one.Any())
        {
            if (other != null && other.Any())
            {
                // The outer list is always new, but with alwaysClonePolys false its islands are
                // the caller's own objects, so later edits to either list show in both.
                return new List<List<List<IntPoint>>>(alwaysClonePolys ? Clone(other) : other);
            }
        }

        if (other == null || !other.Any())
        {
            if (one != null && one.Any())
            {
                return new List<List<List<IntPoint>>>(alwaysClonePolys ? Clone(one) : one);
            }
        }


        var union = new List<List<List<IntPoint>>>();
        var onePol =Flatten(one);
        var otherPol = Flatten(other);
        // The flat union already splits its output into islands; each of those is passed through
        // ProcessIntoSeparateIsland once more, and all resulting islands are appended in order.
        foreach (var im in onePol.UnionPoly(otherPol, alwaysClonePolys))
        {
            union.AddRange(ProcessIntoSeparateIsland(im));
        }

        return union;
    }
    
              
    /// <summary>
    /// Unions an island collection with one further island given as a flat list of paths, following
    /// the same null and empty rules as the overload above.
    /// </summary>
    public static List<List<List<IntPoint>>> UnionPoly(this List<List<List<IntPoint>>> one, List<List<IntPoint>> other, bool alwaysClonePolys = true)
    {
        if (one == null && other == null)
        {
            return null;
        }

        if (one == null || !one.Any())
        {
            if (other != null && other.Any())
            {
                // A lone non-empty other is returned as exactly one island, without being split or
                // cleaned.
                return new List<List<List<IntPoint>>> { (alwaysClonePolys ? other.Clone() : other) };
            }
        }

        if (other == null || !other.Any())
        {
            if (one != null && one.Any())
            {
                return new List<List<List<IntPoint>>>(alwaysClonePolys ? Clone(one) : one);
            }
        }
        
        var union = new List<List<List<IntPoint>>>();
        var onePol = Flatten(one);
        
        foreach (var im in onePol.UnionPoly(other, alwaysClonePolys))
        {
            union.AddRange(ProcessIntoSeparateIsland(im));
        }

        return union;
    }


               


    /// <summary>
    /// Unions two single closed paths with no null or empty checks. Both go in as subjects, so with
    /// non-zero filling the result covers any point inside either path: two overlapping squares
    /// give one outline, and two disjoint squares give two outlines.
    /// </summary>
    public static List<List<List<IntPoint>>> UnionPoly(this List<IntPoint> one, List<IntPoint> other)
    {
        var c = new Clipper();

        c.AddPath(one, PolyType.ptSubject, true);
        c.AddPath(other, PolyType.ptSubject, true);
        var union = new List<List<IntPoint>>();
        c.Execute(ClipType.ctUnion, union, PolyFillType.pftNonZero, PolyFillType.pftNonZero);


        // Clipper's raw output is cleaned before it is grouped into islands.
        return ProcessIntoSeparateIsland(CleanPolygons(union));

    }


    /// <summary>
    /// Unions two flat lists of closed paths, treating null and empty inputs alike. When neither
    /// side has content it returns an empty list rather than null.
    /// </summary>
    public static List<List<List<IntPoint>>> UnionPoly(this List<List<IntPoint>> one, List<List<IntPoint>> other, bool alwaysClonePolys = true)
    {
        if ((one == null || !one.Any()) && (other == null || !other.Any()))
        {
            return new List<List<List<IntPoint>>>();
        }

        if (one == null || !one.Any())
        {
            if (other != null && other.Any())
            {
                // These early returns skip CleanPolygons and ProcessIntoSeparateIsland, so the
                // one-sided input comes back as a single island even if its paths do not touch.
                return new List<List<List<IntPoint>>> { (alwaysClonePolys ? other.Clone() : other) };
            }
        }

        if (other == null || !other.Any())
        {
            if (one != null && one.Any())
            {
                return new List<List<List<IntPoint>>> { (alwaysClonePolys ? one.Clone() : one) };
            }
        }

        var c = new Clipper();
        // Both lists are added as subjects, so non-zero filling merges overlapping paths within
        // the same list as well as across the two lists.
        c.AddPaths(one, PolyType.ptSubject, true);
        c.AddPaths(other, PolyType.ptSubject, true);
        var union = new List<List<IntPoint>>();

        c.Execute(ClipType.ctUnion, union, PolyFillType.pftNonZero, PolyFillType.pftNonZero);


        return ProcessIntoSeparateIsland(CleanPolygons(union));

    }




    /// <summary>
    /// Grows a single closed path by distance, or shrinks it when distance is negative, using
    /// mitred corners.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<IntPoint>> Offset(this List<IntPoint> polygon, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        // The arguments are Clipper's miter limit and arc tolerance. A mitred corner may stick out
        // at most twice the offset distance before it is squared off, and round joins may deviate
        // from a true arc by at most 0.25 units.
        var c = new ClipperOffset(2, 0.25);

        c.AddPath(polygon, JoinType.jtMiter, EndType.etClosedPolygon);
        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        // A clearDistance of zero or less skips CleanPolygons and returns Clipper's output
        // unchanged; otherwise clearDistance and doNotDeleteSmallArea are passed on to
        // CleanPolygons.
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return result;
    }

    /// <summary>
    /// Applies the same mitred offset to a flat list of paths. All paths share one offsetter, so
    /// paths that grow into each other come out merged.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<IntPoint>> Offset(this List<List<IntPoint>> polygons, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);
        c.AddPaths(polygons, JoinType.jtMiter, EndType.etClosedPolygon);
        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return result;
    }

    /// <summary>
    /// Offsets every path of every island in one pass, so growing islands that meet are merged,
    /// then regroups the result into islands.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<List<IntPoint>>> Offset(this List<List<List<IntPoint>>> islands, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);
        foreach (var island in islands)
        {
            c.AddPaths(island, JoinType.jtMiter, EndType.etClosedPolygon);
        }

        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return ProcessIntoSeparateIsland(result);
    }

    /// <summary>
    /// Works the same as the overload above, but accepts a read-only list of islands.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<List<IntPoint>>> Offset(this IReadOnlyList<List<List<IntPoint>>> islands, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);
        foreach (var island in islands)
        {
            c.AddPaths(island, JoinType.jtMiter, EndType.etClosedPolygon);
        }

        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return ProcessIntoSeparateIsland(result);
    }

    /// <summary>
    /// Applies a mitred offset to a flat path list with a caller-chosen miter limit, measured as a
    /// multiple of distance. For example, distance 5 with limit 3 lets a sharp corner extend up to
    /// 15 units before it is squared off.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<IntPoint>> Offset(this List<List<IntPoint>> polygons, long distance, double mitterLimit, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25) { MiterLimit = mitterLimit };
        c.AddPaths(polygons, JoinType.jtMiter, EndType.etClosedPolygon);
        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return result;
    }

    /// <summary>
    /// Offsets islands with square joins, which cut each convex corner at the offset distance
    /// instead of extending it to a point, then regroups the result into islands.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<List<IntPoint>>> OffsetSquare(this IReadOnlyList<List<List<IntPoint>>> islands, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);
        foreach (var island in islands)
        {
            c.AddPaths(island, JoinType.jtSquare, EndType.etClosedPolygon);
        }

        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return ProcessIntoSeparateIsland(result);
    }

    /// <summary>
    /// Applies a square-join offset to a flat path list and returns it flat, without island
    /// grouping.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<IntPoint>> OffsetSquare(this List<List<IntPoint>> polygons, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);
        c.AddPaths(polygons, JoinType.jtSquare, EndType.etClosedPolygon);
        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return result;
    }

    /// <summary>
    /// Offsets a single closed path with rounded corners; arcs are approximated to within the 0.25
    /// arc tolerance set below.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<IntPoint>> OffsetRound(this List<IntPoint> polygon, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);

        c.AddPath(polygon, JoinType.jtRound, EndType.etClosedPolygon);
        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return result;
    }

    /// <summary>
    /// Applies a round-join offset to a flat path list and returns the result without grouping.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<IntPoint>> OffsetRound(this List<List<IntPoint>> polygons, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);
        c.AddPaths(polygons, JoinType.jtRound, EndType.etClosedPolygon);
        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return result;
    }

    /// <summary>
    /// Applies a round-join offset to islands but flattens all their paths into one list and
    /// returns a flat list, so callers that need islands must regroup the result themselves.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static List<List<IntPoint>> OffsetRound(this List<List<List<IntPoint>>> polygons, long distance, int clearDistance = 10, bool doNotDeleteSmallArea = false)
    {
        var c = new ClipperOffset(2, 0.25);
        c.AddPaths(polygons.SelectMany(p => p).ToList(), JoinType.jtRound, EndType.etClosedPolygon);
        var result = new List<List<IntPoint>>();
        c.Execute(ref result, distance);
        if (clearDistance > 0)
        {
            result = CleanPolygons(result, clearDistance, doNotDeleteSmallArea);
        }

        return result;
    }




}
