/*
 * A double-precision 3D vector with component-wise arithmetic, exact equality, dot and cross
 * products, lengths and normalization. It can be built from raw values, from a Clipper IntPoint,
 * or from the difference between two IntPoints. Static helpers work directly on IntPoints:
 * GetLineSide classifies a point against a 2D line, and Normalize gives the unit direction from
 * one point to another.
 */
using MSClipperLib;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Aura.Engine.Util
{
  [ExcludeFromCodeCoverage]
  public struct Vector3
  {
    public double X;

    public double Y;

    public double Z;

    public Vector3(double x, double y, double z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public Vector3(IntPoint v0)
    {
      X = v0.X;
      Y = v0.Y;
      Z = v0.Z;
    }

    /// <summary>
    /// Direction from start to end: start (1,2,0) and end (4,6,0) give (3,4,0), with length 5.
    /// </summary>
    public Vector3(IntPoint start, IntPoint end)
    {
      X = end.X - start.X;
      Y = end.Y - start.Y;
      Z = end.Z - start.Z;
    }

    public static readonly Vector3 Up = new Vector3(0, 0, 1);

    public static Vector3 operator +(Vector3 left, Vector3 right)
    {
      return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
    }

    public static Vector3 operator -(Vector3 left, Vector3 right)
    {
      return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
    }

    public static Vector3 operator *(Vector3 p, double d)
    {
      return new Vector3(p.X * d, p.Y * d, p.Z * d);
    }

    public static Vector3 operator /(Vector3 p, double d)
    {
      return new Vector3(p.X / d, p.Y / d, p.Z / d);
    }

    /// <summary>
    /// Components are compared exactly with no tolerance, so values that differ only by rounding
    /// are unequal.
    /// </summary>
    public static bool operator ==(Vector3 p0, Vector3 p1)
    {
      return p0.X == p1.X && p0.Y == p1.Y && p0.Z == p1.Z;
    }

    public static bool operator !=(Vector3 p0, Vector3 p1)
    {
      return p0.X != p1.X || p0.Y != p1.Y || p0.Z != p1.Z;
    }

    /// <summary>
    /// Returns the largest component value, not its axis; ties with X fall through, so (2,2,1)
    /// returns Y = 2.
    /// </summary>
    double MaxAxis()
    {
      if (X > Y && X > Z)
        return X;
      if (Y > Z)
        return Y;

      return Z;
    }

    public double LengthSquared()
    {
      return X * X + Y * Y + Z * Z;
    }

    /// <summary>
    /// Angle in radians from the acos of the dot product over the product of lengths; a zero-length
    /// input gives 0/0 and so NaN.
    /// </summary>
    public static double CalculateAngle(Vector3 first, Vector3 second)
    {
      return Math.Acos(Dot(first, second) / (first.Length * second.Length));
    }

    public double Length => Math.Sqrt(LengthSquared());

    public static double Dot(Vector3 left, Vector3 right)
    {
      return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
    }

    /// <summary>
    /// Sign of the 2D cross product of (end - start) and (pointToTest - start), ignoring Z.
    /// Example: start (0,0), end (1,0) and point (0,1) give 1*1 - 0*0 = 1, the left side in a Y-up
    /// frame; a collinear point gives 0.
    /// </summary>
    public static int GetLineSide(IntPoint pointToTest, IntPoint start, IntPoint end)
    {
      var side = (end.X - start.X) * (pointToTest.Y - start.Y) - (end.Y - start.Y) * (pointToTest.X - start.X);
      if (side > 0)
      {
        return 1;
      }

      if (side < 0)
      {
        return -1;
      }

      return 0;
    }

    /// <summary>
    /// Right-handed: (1,0,0) crossed with (0,1,0) gives (0,0,1), which equals Up.
    /// </summary>
    public Vector3 Cross(Vector3 p)
    {
      return new Vector3(Y * p.Z - Z * p.Y, Z * p.X - X * p.Z, X * p.Y - Y * p.X);
    }

    public override bool Equals(object obj)
    {
      if (!(obj is Vector3))
        return false;
      return Equals((Vector3)obj);
    }

    public bool Equals(Vector3 other)
    {
      return X == other.X && Y == other.Y && Z == other.Z;
    }

    public override int GetHashCode()
    {
      return (X, Y, Z).GetHashCode();
    }

    /// <summary>
    /// Compares squared lengths to avoid a square root; an equal length counts as shorter.
    /// </summary>
    bool IsShorterThan(double a)
    {
      return SquareABs() <= a * a;
    }

    double SquareABs()
    {
      return X * X + Y * Y + Z * Z;
    }

    double ABs()
    {
      return Math.Sqrt(SquareABs());
    }

    /// <summary>
    /// Divides by Length, so a zero vector gives NaN components.
    /// </summary>
    public Vector3 Normalize()
    {
      return this / Length;
    }

    /// <summary>
    /// Unit vector from pStart toward pEnd; coincident points give NaN components.
    /// </summary>
    public static Vector3 Normalize(IntPoint pStart, IntPoint pEnd)
    {
      var segment = new Vector3(pStart, pEnd);
      return segment / segment.Length;
    }
  }
}
