using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics.Simplify;
using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics;

/// <summary>
/// A polygon with holes: the outer <see cref="contour"/> and the <see cref="holes"/> inside it
/// (an island in the List-of-paths form is the contour followed by its holes).
/// </summary>
public class ExPolygon
{
    // ReSharper disable InconsistentNaming (the names the callers use)
    public List<IntPoint> contour { get; set; } = new List<IntPoint>();

    public Polygons holes { get; set; } = new Polygons();
    // ReSharper restore InconsistentNaming

    public ExPolygon()
    {
    }

    public ExPolygon(List<IntPoint> contour)
    {
        this.contour = contour ?? new List<IntPoint>();
    }

    /// <summary>A deep copy.</summary>
    public ExPolygon(ExPolygon other)
    {
        if (other == null)
            return;
        contour = other.contour != null ? new List<IntPoint>(other.contour) : new List<IntPoint>();
        if (other.holes != null)
            foreach (var hole in other.holes)
                if (hole != null)
                    holes.Add(new List<IntPoint>(hole));
    }

    /// <summary>Number of points of the contour and the holes.</summary>
    public int TotalPointCount => (contour?.Count ?? 0) + (holes?.Sum(h => h?.Count ?? 0) ?? 0);

    public void AddHole(List<IntPoint> hole)
    {
        if (hole == null)
            return;
        holes ??= new Polygons();
        holes.Add(hole);
    }

    /// <summary>No contour with an area (fewer than three points).</summary>
    public bool IsEmpty()
    {
        return contour == null || contour.Count < 3;
    }

    /// <summary>Area of the contour less the areas of the holes (square microns).</summary>
    public double GetTotalArea()
    {
        if (IsEmpty())
            return 0;
        var area = Math.Abs(SignedArea(contour));
        if (holes != null)
            foreach (var hole in holes)
                if (hole != null && hole.Count >= 3)
                    area -= Math.Abs(SignedArea(hole));
        return Math.Max(area, 0);
    }

    /// <summary>Drops points that lie within the tolerance (microns) of the line through their neighbours.</summary>
    public void Simplify(double tolerance = 10.0)
    {
        var distance = (long)Math.Round(tolerance);
        if (distance <= 0 || IsEmpty())
            return;

        var simplified = SimplifyUtility.DuglasPeucker(contour, distance);
        contour = simplified.Count >= 3 ? simplified : new List<IntPoint>();

        if (holes == null)
            return;
        var simplifiedHoles = new Polygons();
        foreach (var hole in holes)
        {
            if (hole == null || hole.Count < 3)
                continue;
            var simplifiedHole = SimplifyUtility.DuglasPeucker(hole, distance);
            if (simplifiedHole.Count >= 3)
                simplifiedHoles.Add(simplifiedHole);
        }

        holes = simplifiedHoles;
    }

    /// <summary>
    /// Grows (positive) or shrinks (negative) the polygon with its holes by the distance (microns).
    /// When a shrink splits it, the largest piece is returned; an empty polygon when nothing is left.
    /// </summary>
    public ExPolygon Offset(double offsetDistance)
    {
        if (IsEmpty())
            return new ExPolygon();

        var paths = new List<List<IntPoint>> { Oriented(contour, true) };
        if (holes != null)
            paths.AddRange(holes.Where(h => h != null && h.Count >= 3).Select(h => Oriented(h, false)));

        var offset = new ClipperOffset(2, 0.25);
        offset.AddPaths(paths, JoinType.jtMiter, EndType.etClosedPolygon);
        var solution = new List<List<IntPoint>>();
        offset.Execute(ref solution, offsetDistance);

        var islands = PolygonHelper.ProcessIntoSeparateIsland(solution);
        var best = islands
            .Where(i => i.Count > 0 && i[0].Count >= 3)
            .Select(FromIsland)
            .OrderByDescending(e => e.GetTotalArea())
            .FirstOrDefault();
        return best ?? new ExPolygon();
    }

    /// <summary>An island (contour first, then holes) as an ExPolygon.</summary>
    public static ExPolygon FromIsland(List<List<IntPoint>> island)
    {
        var result = new ExPolygon();
        if (island == null || island.Count == 0)
            return result;

        result.contour = island[0] ?? new List<IntPoint>();
        for (var i = 1; i < island.Count; i++)
            if (island[i] != null && island[i].Count > 0)
                result.holes.Add(island[i]);
        return result;
    }

    /// <summary>The island form: the contour, then the holes.</summary>
    public List<List<IntPoint>> ToIsland()
    {
        var island = new List<List<IntPoint>> { contour };
        if (holes != null)
            island.AddRange(holes.Where(h => h != null && h.Count > 0));
        return island;
    }

    public override string ToString() => $"ExPolygon ({contour?.Count ?? 0} points, {holes?.Count ?? 0} holes)";

    private static double SignedArea(List<IntPoint> path)
    {
        double area = 0;
        for (int i = 0, j = path.Count - 1; i < path.Count; j = i++)
            area += ((double)path[j].X + path[i].X) * ((double)path[j].Y - path[i].Y);
        return -area / 2;
    }

    /// <summary>The path counter-clockwise (positive) or clockwise, as Clipper expects contours and holes.</summary>
    private static List<IntPoint> Oriented(List<IntPoint> path, bool positive)
    {
        var copy = new List<IntPoint>(path);
        if (SignedArea(copy) > 0 != positive)
            copy.Reverse();
        return copy;
    }
}
