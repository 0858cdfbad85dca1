// Stand-in for geometry3Sharp: MeshTransforms and MeshMeasurements with only the members the repo calls.
namespace g3
{
    public static class MeshTransforms
    {
        /// <summary>Rotates vertices (and normals) by q about origin.</summary>
        public static void Rotate(IDeformableMesh mesh, Vector3d origin, Quaterniond q)
        {
            bool normals = mesh.HasVertexNormals;
            for (int i = 0, max = mesh.MaxVertexID; i < max; i++)
            {
                if (!mesh.IsVertex(i))
                    continue;
                mesh.SetVertex(i, q.Rotate(mesh.GetVertex(i) - origin) + origin);
                if (normals)
                    mesh.SetVertexNormal(i, Vector3f.From(q.Rotate(mesh.GetVertexNormal(i).ToVector3d())));
            }
        }

        /// <summary>Scales vertices per axis about origin; normals get the inverse scale and are renormalised.</summary>
        public static void Scale(IDeformableMesh mesh, Vector3d scale, Vector3d origin)
        {
            bool normals = mesh.HasVertexNormals;
            for (int i = 0, max = mesh.MaxVertexID; i < max; i++)
            {
                if (!mesh.IsVertex(i))
                    continue;
                Vector3d v = mesh.GetVertex(i) - origin;
                mesh.SetVertex(i, new Vector3d(v.x * scale.x, v.y * scale.y, v.z * scale.z) + origin);
                if (normals && scale.x != 0 && scale.y != 0 && scale.z != 0)
                {
                    Vector3d n = mesh.GetVertexNormal(i).ToVector3d();
                    n = new Vector3d(n.x / scale.x, n.y / scale.y, n.z / scale.z);
                    double len = n.LengthInternal;
                    if (len > 0)
                        mesh.SetVertexNormal(i, Vector3f.From(n / len));
                }
            }
        }

        /// <summary>Moves every vertex by translation.</summary>
        public static void Translate(IDeformableMesh mesh, Vector3d translation)
        {
            for (int i = 0, max = mesh.MaxVertexID; i < max; i++)
            {
                if (mesh.IsVertex(i))
                    mesh.SetVertex(i, mesh.GetVertex(i) + translation);
            }
        }
    }

    public static class MeshMeasurements
    {
        /// <summary>Bounding box of the mesh's vertices, each first mapped through transformF if not null.
        /// An empty mesh gives an inverted box (Min = +max, Max = -max).</summary>
        public static AxisAlignedBox3d Bounds(IMesh mesh, Func<Vector3d, Vector3d> transformF)
        {
            AxisAlignedBox3d box = AxisAlignedBox3d.Empty;
            for (int i = 0, max = mesh.MaxVertexID; i < max; i++)
            {
                if (!mesh.IsVertex(i))
                    continue;
                Vector3d v = mesh.GetVertex(i);
                box.Contain(transformF != null ? transformF(v) : v);
            }
            return box;
        }
    }
}
