/*
 * Converts a g3 deformable mesh into the slicer's Mesh: live triangles are copied with coordinates
 * rounded to three decimals, sorted by a lexicographic triangle comparison, and paired with the
 * source mesh's bounding box.
 */
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Slicer;
using g3;
using Triangle = Cyrinia.Slicer.Triangle;

namespace Cyrinia.SlicingEngine;

public static class PartHelper
{
    public static Mesh CreateMesh(IDeformableMesh rawMesh)
    {
        var triangles = new List<Triangle>();

        for (var tri = 0; tri < rawMesh.TriangleCount; tri++)
        {
            if (!rawMesh.IsTriangle(tri))
                continue;

            var triangleIndex = rawMesh.GetTriangle(tri);
            var vertices      = new List<Point3D>();

            for (var i = 0; i < 3; ++i)
            {
                var vi = triangleIndex[i];
                // Rounding to three decimals turns 1.23456 into 1.235, so coordinates that differ
                // only beyond that become equal.
                var point3d = new Point3D(
                    Math.Round(rawMesh.GetVertex(vi).x, 3),
                    Math.Round(rawMesh.GetVertex(vi).y, 3),
                    Math.Round(rawMesh.GetVertex(vi).z, 3));
                vertices.Add(point3d);
            }

            var triangle  = new Triangle();
            triangle.SetVertices(vertices);
            triangles.Add(triangle);
        }

        var result = new Mesh { Triangles = triangles };
        result.Triangles.Sort(Triangle.LexicographicCompare);

        // The box is measured on the unrounded source vertices, so it can differ slightly from the
        // rounded triangle coordinates.
        var boundingBox = MeshMeasurements.Bounds(rawMesh, null);
        result.BoxMin = new Point3D(boundingBox.Min.x, boundingBox.Min.y, boundingBox.Min.z);
        result.BoxMax = new Point3D(boundingBox.Max.x, boundingBox.Max.y, boundingBox.Max.z);


        return result;
    }
}
