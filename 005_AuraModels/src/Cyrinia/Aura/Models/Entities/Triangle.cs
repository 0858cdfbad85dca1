/*
 * Holds a triangle as a list of Point3D vertices. The parameterless constructor leaves the list
 * empty, with room for three.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.Entities;

public class Triangle
{
    public List<Point3D> Vertices { get; set; }

    public Triangle()
    {
        Vertices = new List<Point3D>(3);
    }

    public Triangle(Point3D v1, Point3D v2, Point3D v3)
    {
        Vertices = new List<Point3D>(3) { v1, v2, v3 };
    }
}
