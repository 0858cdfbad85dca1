// Stand-in for geometry3Sharp: mesh interfaces, DMesh3 and DMesh3Builder with only the members the repo calls.
namespace g3
{
    /// <summary>Read access to an indexed triangle mesh.</summary>
    public interface IMesh
    {
        int TriangleCount { get; }
        int MaxVertexID { get; }
        bool HasVertexNormals { get; }
        bool IsVertex(int vID);
        bool IsTriangle(int tID);
        Vector3d GetVertex(int vID);
        Vector3f GetVertexNormal(int vID);
        Index3i GetTriangle(int tID);
    }

    /// <summary>A mesh whose vertex positions and normals can be changed.</summary>
    public interface IDeformableMesh : IMesh
    {
        void SetVertex(int vID, Vector3d v);
        void SetVertexNormal(int vID, Vector3f n);
    }

    /// <summary>Indexed triangle mesh; vertex and triangle IDs are 0..count-1 (nothing is ever removed).</summary>
    public class DMesh3 : IDeformableMesh
    {
        private readonly List<Vector3d> vertices = new List<Vector3d>();
        private List<Vector3f> normals;              // null: no vertex normals
        private readonly List<Index3i> triangles = new List<Index3i>();

        internal DMesh3()
        {
        }

        public int TriangleCount => triangles.Count;
        public int MaxVertexID => vertices.Count;
        public bool HasVertexNormals => normals != null;

        public bool IsVertex(int vID) => vID >= 0 && vID < vertices.Count;
        public bool IsTriangle(int tID) => tID >= 0 && tID < triangles.Count;

        public Vector3d GetVertex(int vID) => vertices[vID];
        public void SetVertex(int vID, Vector3d v) => vertices[vID] = v;

        public Vector3f GetVertexNormal(int vID) =>
            normals != null ? normals[vID] : throw new InvalidOperationException("DMesh3 has no vertex normals");

        public void SetVertexNormal(int vID, Vector3f n)
        {
            if (!IsVertex(vID))
                throw new ArgumentOutOfRangeException(nameof(vID));
            if (normals == null)
            {
                normals = new List<Vector3f>(vertices.Count);
                for (int i = 0; i < vertices.Count; i++)
                    normals.Add(new Vector3f(0, 0, 1));
            }
            normals[vID] = n;
        }

        public Index3i GetTriangle(int tID) => triangles[tID];

        /// <summary>Reverses the winding of every triangle; flipNormals also negates the vertex normals.</summary>
        public void ReverseOrientation(bool flipNormals = true)
        {
            for (int t = 0; t < triangles.Count; t++)
            {
                Index3i tri = triangles[t];
                triangles[t] = new Index3i(tri.a, tri.c, tri.b);
            }
            if (flipNormals && normals != null)
            {
                for (int i = 0; i < normals.Count; i++)
                {
                    Vector3f n = normals[i];
                    normals[i] = new Vector3f(-n.x, -n.y, -n.z);
                }
            }
        }

        internal int AppendVertex(Vector3d v)
        {
            vertices.Add(v);
            normals?.Add(new Vector3f(0, 0, 1));
            return vertices.Count - 1;
        }

        /// <summary>Adds a triangle; returns -1 (and adds nothing) if an index is invalid or repeated.</summary>
        internal int AppendTriangle(int a, int b, int c)
        {
            if (!IsVertex(a) || !IsVertex(b) || !IsVertex(c) || a == b || b == c || a == c)
                return -1;
            triangles.Add(new Index3i(a, b, c));
            return triangles.Count - 1;
        }
    }

    /// <summary>Collects the meshes a reader builds.</summary>
    public class DMesh3Builder
    {
        public List<DMesh3> Meshes = new List<DMesh3>();

        public DMesh3Builder()
        {
        }
    }
}
