/*
 * Geometry helpers for Point2D: converting to and from Clipper IntPoint lists, measuring closed
 * polygons, averaging vertices, signed angles, point-in-triangle tests and bounding boxes.
 * Polygons are treated as rings whose last vertex joins back to the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MSClipperLib;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.EntityFiller;

public static class Point2DExtensions
{
  public static List<Point2D> ToPoint2DList(this List<IntPoint> points)
  {
    List<Point2D> list = new(points.Count);
    {
      foreach (IntPoint point in points)
      {
        list.Add(new Point2D(point));
      }

      return list;
    }
  }

  public static List<IntPoint> ToIntPointList(this List<Point2D> points)
  {
    List<IntPoint> list = new(points.Count);
    {
      foreach (Point2D point in points)
      {
        list.Add(point.ToIntPoint());
      }

      return list;
    }
  }

  public static double PerimeterMM(this List<Point2D> polygon)
  {
    if (polygon.Count < 2)
    {
      return 0.0;
    }

    double num = 0.0;
    for (int num2 = 0; num2 < polygon.Count; num2++)
    {
      Point2D point = polygon[num2];
      // The modulo closes the ring by pairing the last vertex with index 0, so a two-point list
      // counts its one segment twice.
      Point2D other = polygon[(num2 + 1) % polygon.Count];
      num += point.DistanceToMM(other);
    }

    return num;
  }

  public static double AreaMM2(this List<Point2D> polygon)
  {
    if (polygon.Count < 3)
    {
      return 0.0;
    }

    long num = 0L;
    for (int num2 = 0; num2 < polygon.Count; num2++)
    {
      Point2D point = polygon[num2];
      Point2D other = polygon[(num2 + 1) % polygon.Count];
      num += point.Cross(other);
    }

    // Shoelace sum: halving it and dividing by 1,000,000 turns square microns into square
    // millimetres, and Abs makes the result independent of winding order.
    return Math.Abs(num) / 2000000.0;
  }

  public static Point2D Centroid(this List<Point2D> polygon)
  {
    if (polygon.Count == 0)
    {
      return Point2D.Zero;
    }

    if (polygon.Count == 1)
    {
      return polygon[0];
    }

    long x = 0L;
    long y = 0L;
    using List<Point2D>.Enumerator enumerator = polygon.GetEnumerator();
    while (enumerator.MoveNext())
    {
      Point2D current = enumerator.Current;
      x += current.X;
      y += current.Y;
    }

    // This is a plain vertex average, not the area centroid, and long division truncates:
    // (0,0),(10,0),(10,10) gives (6,3).
    return new Point2D(x / polygon.Count, y / polygon.Count);
  }

  public static double AngleBetween(this Point2D center, Point2D point1, Point2D point2)
  {
    Point2D a = point1 - center;
    Point2D b = point2 - center;
    double num = a.DotMM(b);
    // Atan2 of the cross and dot products gives a signed angle from point1 to point2 between -π
    // and π, with the sign taken from the cross product.
    return Math.Atan2(a.CrossMM(b), num);
  }

  public static double DistanceToLineSegment(this Point2D point, Point2D lineStart, Point2D lineEnd)
  {
    Point2D to = point.ClosestPointOnLine(lineStart, lineEnd);
    return point.DistanceToMM(to);
  }

  public static bool IsInsideTriangle(this Point2D point, Point2D a, Point2D b, Point2D c)
  {
    Point2D point2D = c - a;
    Point2D p = b - a;
    Point2D t = point - a;
    long num = point2D.Dot(point2D);
    long num2 = point2D.Dot(p);
    long num3 = point2D.Dot(t);
    long num4 = p.Dot(p);
    long num5 = p.Dot(t);
    // Barycentric test. For a degenerate triangle this denominator is zero, and the double
    // division yields infinity instead of throwing.
    double num6 = 1.0 / (num * num4 - num2 * num2);
    double num7 = (num4 * num3 - num2 * num5) * num6;
    double num8 = (num * num5 - num2 * num3) * num6;
    // The negated comparisons also return false when a coordinate is NaN. Points on an edge pass
    // because the bounds are inclusive.
    if (!(num7 >= 0.0))
    {
      return false;
    }

    if (!(num8 >= 0.0))
    {
      return false;
    }

    return num7 + num8 <= 1.0;
  }

  public static (Point2D InnerLeftBottom, Point2D OuterRightTop) GetBounds(this IEnumerable<Point2D> points)
  {
    // The list is built once so that the four Min/Max passes below do not each enumerate the
    // source again.
    List<Point2D> source = points.ToList();
    if (source.Count == 0)
    {
      return (InnerLeftBottom: Point2D.Zero, OuterRightTop: Point2D.Zero);
    }

    long item = source.Min((Point2D a) => a.X);
    long item2 = source.Min((Point2D a) => a.Y);
    long item3 = source.Max((Point2D a) => a.X);
    long item4 = source.Max((Point2D a) => a.Y);
    return (InnerLeftBottom: new Point2D(item, item2), OuterRightTop: new Point2D(item3, item4));
  }

  public static Point2D GetCentroid(this IEnumerable<Point2D> points)
  {
    List<Point2D> list = points.ToList();
    if (!list.Any())
    {
      return Point2D.Zero;
    }

    // The means are taken in double and then truncated toward zero by the casts.
    return new Point2D((long)list.Average((Point2D a) => a.X), (long)list.Average((Point2D a) => a.Y));
  }
}
