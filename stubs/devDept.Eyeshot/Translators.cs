// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Eyeshot.Translators: file readers and the STL writer, as work units. STL and OBJ are
// read for real through the g3 stand-in's StandardMeshReader (one Mesh per file); STEP can't
// be read here. A reader that can't read its input leaves Entities empty (it doesn't throw):
// callers check for no entities (see EyeshotSharedUtils' EntityHelper.LoadEntity).
using System.ComponentModel;
using System.Globalization;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Translators
{
    /// <summary>Reads STL (binary or ASCII) from a file or a stream.</summary>
    public class ReadSTL : WorkUnit
    {
        private readonly string _fileName;
        private readonly Stream _stream;

        /// <summary>The entities read: null before DoWork, empty when the input could not be read.</summary>
        public Entity[] Entities { get; private set; }

        /// <summary>The file read (null when reading a stream).</summary>
        public string FileName => _fileName;

        public ReadSTL(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>Reads from the stream's current position to its end.</summary>
        public ReadSTL(Stream stream)
        {
            _stream = stream;
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            // an STL reader reads STL whatever the file is called (the g3 reader's path overload goes by extension)
            Entities = G3Reading.Read(b =>
            {
                if (_stream != null)
                    return g3.StandardMeshReader.ReadFile(_stream, "stl", new g3.ReadOptions(), b);
                using FileStream stream = File.OpenRead(_fileName);
                return g3.StandardMeshReader.ReadFile(stream, "stl", new g3.ReadOptions(), b);
            });
        }
    }

    /// <summary>Reads OBJ (vertices and faces) from a file.</summary>
    public class ReadOBJ : WorkUnit
    {
        private readonly string _fileName;

        /// <summary>The entities read: null before DoWork, empty when the file could not be read.</summary>
        public Entity[] Entities { get; private set; }

        /// <summary>The file read (null when reading a stream).</summary>
        public string FileName => _fileName;

        public ReadOBJ(string fileName)
        {
            _fileName = fileName;
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            Entities = G3Reading.Read(b =>
            {
                using FileStream stream = File.OpenRead(_fileName);
                return g3.StandardMeshReader.ReadFile(stream, "obj", new g3.ReadOptions(), b);
            });
        }
    }

    /// <summary>STEP: the stand-in has no STEP reader. DoWork reads nothing and leaves Entities empty,
    /// as for any file a reader can't read.</summary>
    public class ReadSTEP : WorkUnit
    {
        private readonly string _fileName;

        /// <summary>Null before DoWork; always empty after it.</summary>
        public Entity[] Entities { get; private set; }

        /// <summary>The file read (null when reading a stream).</summary>
        public string FileName => _fileName;

        public ReadSTEP(string fileName)
        {
            _fileName = fileName;
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            Entities = Array.Empty<Entity>();
        }
    }

    internal static class G3Reading
    {
        /// <summary>Runs a g3 read; each mesh with triangles becomes a Mesh. Any failure gives no entities.</summary>
        internal static Entity[] Read(Func<g3.DMesh3Builder, g3.IOReadResult> read)
        {
            var builder = new g3.DMesh3Builder();
            g3.IOReadResult result;
            try
            {
                result = read(builder);
            }
            catch (IOException)
            {
                return Array.Empty<Entity>();
            }
            catch (UnauthorizedAccessException)
            {
                return Array.Empty<Entity>();
            }
            if (result.code != g3.IOCode.Ok)
                return Array.Empty<Entity>();
            return builder.Meshes.Where(m => m.TriangleCount > 0).Select(ToMesh).ToArray();
        }

        private static Entity ToMesh(g3.DMesh3 source)
        {
            var vertices = new List<Point3D>(source.MaxVertexID);
            for (int v = 0; v < source.MaxVertexID; v++)
            {
                g3.Vector3d p = source.GetVertex(v);
                vertices.Add(new Point3D(p.x, p.y, p.z));
            }
            var triangles = new List<IndexTriangle>(source.TriangleCount);
            for (int t = 0; t < source.TriangleCount; t++)
            {
                g3.Index3i tri = source.GetTriangle(t);
                triangles.Add(new IndexTriangle(tri[0], tri[1], tri[2]));
            }
            var mesh = new Mesh(vertices, triangles, Mesh.natureType.Smooth);
            mesh.Regen(0);
            return mesh;
        }
    }

    /// <summary>What to write: the entities, with the layers and blocks they refer to.</summary>
    public class WriteParams
    {
        public IList<Entity> Entities { get; }
        public LayerKeyedCollection Layers { get; }
        public BlockKeyedCollection Blocks { get; }
        public bool SelectedOnly { get; }

        public WriteParams(IList<Entity> entities, LayerKeyedCollection layers, BlockKeyedCollection blocks, bool selectedOnly)
        {
            Entities = entities;
            Layers = layers;
            Blocks = blocks;
            SelectedOnly = selectedOnly;
        }
    }

    /// <summary>Writes the visible meshes (all triangles, as placed) to a stream as STL, binary or ASCII.
    /// Other entities are skipped. The stream is left open, positioned after the data.</summary>
    public class WriteSTL : WorkUnit
    {
        private readonly WriteParams _params;
        private readonly Stream _stream;
        private readonly bool _ascii;

        public WriteSTL(WriteParams writeParams, Stream stream, bool ascii)
        {
            _params = writeParams;
            _stream = stream;
            _ascii = ascii;
        }

        public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
        {
            var facets = new List<(Vector3D n, Point3D a, Point3D b, Point3D c)>();
            foreach (Entity entity in _params.Entities)
            {
                if (entity is not Mesh mesh || !entity.Visible || (_params.SelectedOnly && !entity.Selected))
                    continue;
                foreach (IndexTriangle t in mesh.Triangles)
                {
                    Point3D a = mesh.Vertices[t.V1], b = mesh.Vertices[t.V2], c = mesh.Vertices[t.V3];
                    facets.Add((Vector3D.Cross(b - a, c - a).Normalized(), a, b, c));
                }
            }
            if (_ascii)
                WriteAscii(facets);
            else
                WriteBinary(facets);
        }

        private void WriteBinary(List<(Vector3D n, Point3D a, Point3D b, Point3D c)> facets)
        {
            using var w = new BinaryWriter(_stream, Encoding.ASCII, leaveOpen: true);
            var header = new byte[80];
            Encoding.ASCII.GetBytes("binary STL written by the devDept Eyeshot stand-in").CopyTo(header, 0);
            w.Write(header);
            w.Write((uint)facets.Count);
            foreach ((Vector3D n, Point3D a, Point3D b, Point3D c) in facets)
            {
                foreach (Point3D p in new[] { n, a, b, c })
                {
                    w.Write((float)p.X);
                    w.Write((float)p.Y);
                    w.Write((float)p.Z);
                }
                w.Write((ushort)0);
            }
        }

        private void WriteAscii(List<(Vector3D n, Point3D a, Point3D b, Point3D c)> facets)
        {
            static string F(Point3D p) => string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R}", p.X, p.Y, p.Z);
            using var w = new StreamWriter(_stream, new UTF8Encoding(false), 4096, leaveOpen: true);
            w.NewLine = "\n";
            w.WriteLine("solid Eyeshot");
            foreach ((Vector3D n, Point3D a, Point3D b, Point3D c) in facets)
            {
                w.WriteLine("  facet normal " + F(n));
                w.WriteLine("    outer loop");
                w.WriteLine("      vertex " + F(a));
                w.WriteLine("      vertex " + F(b));
                w.WriteLine("      vertex " + F(c));
                w.WriteLine("    endloop");
                w.WriteLine("  endfacet");
            }
            w.WriteLine("endsolid Eyeshot");
        }
    }
}
