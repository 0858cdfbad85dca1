using System;

namespace Cyrinia.Aura.Models.Entities;

/// <summary>
/// Точка (или вектор) в пространстве модели, мм.
/// </summary>
public class Point3D : ICloneable
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public Point3D()
    {
    }

    public Point3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public object Clone() => new Point3D(X, Y, Z);

    /// <summary>Сравнение по X, затем по Y, затем по Z.</summary>
    public static int LexicographicCompare(Point3D a, Point3D b)
    {
        int c = a.X.CompareTo(b.X);
        if (c != 0)
        {
            return c;
        }

        c = a.Y.CompareTo(b.Y);
        return c != 0 ? c : a.Z.CompareTo(b.Z);
    }

    public override bool Equals(object obj) => obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;

    public override int GetHashCode() => HashCode.Combine(X, Y, Z);

    public override string ToString() => $"({X}; {Y}; {Z})";
}
