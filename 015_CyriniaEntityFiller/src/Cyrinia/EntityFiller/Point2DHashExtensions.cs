/*
 * Equality comparers for Point2D sets and dictionaries: one matches exact coordinates, and the
 * other treats points in the same grid cell as equal.
 */
using System.Collections.Generic;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.EntityFiller;

public static class Point2DHashExtensions
{
  public struct PointHash : IEqualityComparer<Point2D>
  {
    public bool Equals(Point2D x, Point2D y)
    {
      return x.X == y.X && x.Y == y.Y;
    }

    public int GetHashCode(Point2D point)
    {
      return point.GetHashCode();
    }
  }

  public struct GridAlignedPointHash : IEqualityComparer<Point2D>
  {
    private readonly long gridSizeMicrons;

    public GridAlignedPointHash(double gridSizeMM)
    {
      gridSizeMicrons = Point2D.MMToMicrons(gridSizeMM);
    }

    public bool Equals(Point2D x, Point2D y)
    {
      // Integer division truncates toward zero, so with a 1000-micron grid both x = -500 and x =
      // 500 fall in cell 0, which makes the cells at the origin twice as wide.
      long num = x.X / gridSizeMicrons;
      long num2 = x.Y / gridSizeMicrons;
      long num3 = y.X / gridSizeMicrons;
      long num4 = y.Y / gridSizeMicrons;
      return num == num3 && num2 == num4;
    }

    public int GetHashCode(Point2D point)
    {
      long num = point.X / gridSizeMicrons;
      long num2 = point.Y / gridSizeMicrons;
      return (int)(num * 73856093 ^ num2 * 19349663);
    }
  }
}
