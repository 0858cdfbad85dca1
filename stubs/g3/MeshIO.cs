// Stand-in for geometry3Sharp: StandardMeshReader with STL (ASCII and binary) and OBJ readers,
// plus ReadOptions, IOReadResult and IOCode, with only the members the repo calls.
using System.Globalization;
using System.Text;

namespace g3
{
    public enum IOCode
    {
        Ok = 0,
        FileAccessError = 1,
        UnknownFormatError = 2,
        FileParsingError = 3,
    }

    public struct IOReadResult
    {
        public IOCode code;
        public string message;

        internal IOReadResult(IOCode code, string message)
        {
            this.code = code;
            this.message = message;
        }

        internal static IOReadResult Ok => new IOReadResult(IOCode.Ok, "");
    }

    /// <summary>Reader options; the stand-in has none to set.</summary>
    public class ReadOptions
    {
        public ReadOptions()
        {
        }
    }

    /// <summary>Reads STL (ASCII or binary, told apart by content) and OBJ meshes into a DMesh3Builder.</summary>
    public static class StandardMeshReader
    {
        /// <summary>Reads the file at path; the format comes from the extension (.stl, .obj, any case).</summary>
        public static IOReadResult ReadFile(string filename, ReadOptions options, DMesh3Builder builder)
        {
            string ext = Path.GetExtension(filename ?? "");
            if (NormaliseFormat(ext) == null)
                return new IOReadResult(IOCode.UnknownFormatError, "format of file " + filename + " is not supported (extension '" + ext + "')");
            byte[] data;
            try
            {
                data = File.ReadAllBytes(filename);
            }
            catch (Exception e)
            {
                return new IOReadResult(IOCode.FileAccessError, "cannot read file " + filename + ": " + e.Message);
            }
            return Read(data, ext, builder);
        }

        /// <summary>Reads a mesh of the given format ("STL", "stl", ".obj", ...) from the stream's current position.</summary>
        public static IOReadResult ReadFile(Stream stream, string sFormat, ReadOptions options, DMesh3Builder builder)
        {
            if (NormaliseFormat(sFormat) == null)
                return new IOReadResult(IOCode.UnknownFormatError, "format '" + sFormat + "' is not supported");
            byte[] data;
            try
            {
                using var ms = new MemoryStream();
                stream.CopyTo(ms);
                data = ms.ToArray();
            }
            catch (Exception e)
            {
                return new IOReadResult(IOCode.FileAccessError, "cannot read stream: " + e.Message);
            }
            return Read(data, sFormat, builder);
        }

        private static string NormaliseFormat(string format)
        {
            string f = (format ?? "").Trim().TrimStart('.').ToLowerInvariant();
            return f == "stl" || f == "obj" ? f : null;
        }

        private static IOReadResult Read(byte[] data, string format, DMesh3Builder builder)
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));
            try
            {
                DMesh3 mesh;
                string error = NormaliseFormat(format) == "stl"
                    ? StlReader.Read(data, out mesh)
                    : ObjReader.Read(data, out mesh);
                if (error != null)
                    return new IOReadResult(IOCode.FileParsingError, error);
                if (mesh.TriangleCount == 0)
                    return new IOReadResult(IOCode.FileParsingError, "no triangles found");
                builder.Meshes.Add(mesh);
                return IOReadResult.Ok;
            }
            catch (Exception e)
            {
                return new IOReadResult(IOCode.FileParsingError, e.Message);
            }
        }

        internal static bool TryParseDouble(string s, out double d) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
    }

    /// <summary>STL: binary if the size matches the triangle count in the header, else ASCII if it starts with "solid".
    /// Identical vertex positions are merged; triangles that collapse (repeated vertex) are dropped.</summary>
    internal static class StlReader
    {
        internal static string Read(byte[] data, out DMesh3 mesh)
        {
            mesh = new DMesh3();
            var index = new Dictionary<(double, double, double), int>();
            bool sizeMatchesBinary = data.Length >= 84 && 84L + 50L * BitConverter.ToUInt32(data, 80) == data.Length;
            if (sizeMatchesBinary || !StartsWithSolid(data))
                return ReadBinary(data, mesh, index);
            return ReadAscii(data, mesh, index);
        }

        private static bool StartsWithSolid(byte[] data)
        {
            int i = 0;
            if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
                i = 3;
            while (i < data.Length && (data[i] == ' ' || data[i] == '\t' || data[i] == '\r' || data[i] == '\n'))
                i++;
            return data.Length - i >= 5 && Encoding.ASCII.GetString(data, i, 5).Equals("solid", StringComparison.OrdinalIgnoreCase);
        }

        private static int Vertex(DMesh3 mesh, Dictionary<(double, double, double), int> index, double x, double y, double z)
        {
            var key = (x, y, z);
            if (!index.TryGetValue(key, out int id))
            {
                id = mesh.AppendVertex(new Vector3d(x, y, z));
                index[key] = id;
            }
            return id;
        }

        private static string ReadBinary(byte[] data, DMesh3 mesh, Dictionary<(double, double, double), int> index)
        {
            if (data.Length < 84)
                return "binary STL too short (" + data.Length + " bytes, header needs 84)";
            uint count = BitConverter.ToUInt32(data, 80);
            if (84L + 50L * count > data.Length)
                return "binary STL declares " + count + " triangles but has only " + (data.Length - 84) / 50 + " (neither valid binary nor ASCII STL)";
            int[] v = new int[3];
            for (long t = 0; t < count; t++)
            {
                int o = (int)(84 + 50 * t) + 12; // skip facet normal
                for (int k = 0; k < 3; k++, o += 12)
                {
                    float x = BitConverter.ToSingle(data, o);
                    float y = BitConverter.ToSingle(data, o + 4);
                    float z = BitConverter.ToSingle(data, o + 8);
                    if (!float.IsFinite(x) || !float.IsFinite(y) || !float.IsFinite(z))
                        return "binary STL triangle " + t + " has a non-finite coordinate";
                    v[k] = Vertex(mesh, index, x, y, z);
                }
                mesh.AppendTriangle(v[0], v[1], v[2]);
            }
            return null;
        }

        private static string ReadAscii(byte[] data, DMesh3 mesh, Dictionary<(double, double, double), int> index)
        {
            string text = Encoding.ASCII.GetString(data);
            string[] lines = text.Split('\n');
            var pending = new List<int>(3);
            for (int ln = 0; ln < lines.Length; ln++)
            {
                string[] tok = lines[ln].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (tok.Length == 0)
                    continue;
                string kw = tok[0].ToLowerInvariant();
                if (kw == "vertex")
                {
                    if (tok.Length < 4
                        || !StandardMeshReader.TryParseDouble(tok[1], out double x)
                        || !StandardMeshReader.TryParseDouble(tok[2], out double y)
                        || !StandardMeshReader.TryParseDouble(tok[3], out double z))
                        return "ASCII STL line " + (ln + 1) + ": bad vertex '" + lines[ln].Trim() + "'";
                    pending.Add(Vertex(mesh, index, x, y, z));
                }
                else if (kw == "endloop")
                {
                    if (pending.Count < 3)
                        return "ASCII STL line " + (ln + 1) + ": loop with " + pending.Count + " vertices";
                    for (int k = 1; k + 1 < pending.Count; k++)
                        mesh.AppendTriangle(pending[0], pending[k], pending[k + 1]);
                    pending.Clear();
                }
            }
            if (pending.Count != 0)
                return "ASCII STL ends inside a facet loop";
            return null;
        }
    }

    /// <summary>OBJ: 'v' and 'f' lines; polygons are fan-triangulated; indices may be negative
    /// (relative) and written as v, v/vt, v//vn or v/vt/vn. Other lines are ignored.</summary>
    internal static class ObjReader
    {
        internal static string Read(byte[] data, out DMesh3 mesh)
        {
            mesh = new DMesh3();
            string text = Encoding.UTF8.GetString(data);
            string[] lines = text.Split('\n');
            var face = new List<int>();
            for (int ln = 0; ln < lines.Length; ln++)
            {
                string line = lines[ln];
                int hash = line.IndexOf('#');
                if (hash >= 0)
                    line = line.Substring(0, hash);
                string[] tok = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (tok.Length == 0)
                    continue;
                if (tok[0] == "v")
                {
                    if (tok.Length < 4
                        || !StandardMeshReader.TryParseDouble(tok[1], out double x)
                        || !StandardMeshReader.TryParseDouble(tok[2], out double y)
                        || !StandardMeshReader.TryParseDouble(tok[3], out double z))
                        return "OBJ line " + (ln + 1) + ": bad vertex '" + line.Trim() + "'";
                    mesh.AppendVertex(new Vector3d(x, y, z));
                }
                else if (tok[0] == "f")
                {
                    face.Clear();
                    for (int k = 1; k < tok.Length; k++)
                    {
                        string first = tok[k].Split('/')[0];
                        if (!int.TryParse(first, NumberStyles.Integer, CultureInfo.InvariantCulture, out int idx) || idx == 0)
                            return "OBJ line " + (ln + 1) + ": bad face index '" + tok[k] + "'";
                        int vid = idx > 0 ? idx - 1 : mesh.MaxVertexID + idx;
                        if (!mesh.IsVertex(vid))
                            return "OBJ line " + (ln + 1) + ": face index " + idx + " out of range (" + mesh.MaxVertexID + " vertices so far)";
                        face.Add(vid);
                    }
                    if (face.Count < 3)
                        return "OBJ line " + (ln + 1) + ": face with fewer than 3 vertices";
                    for (int k = 1; k + 1 < face.Count; k++)
                        mesh.AppendTriangle(face[0], face[k], face[k + 1]);
                }
            }
            return null;
        }
    }
}
