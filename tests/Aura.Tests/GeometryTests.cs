using System.IO.Compression;
using System.Text;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models.Enums;
using MSClipperLib;
using Optimizer = Cyrinia.Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer;
using Xunit;

namespace Aura.Tests;

// The rules the slicing jobs rest on: polygon operations, meshes, infill, path ordering (016).
public class GeometryTests
{
    private static List<IntPoint> Square(long x, long y, long size) =>
        new() { new(x, y), new(x + size, y), new(x + size, y + size), new(x, y + size) };

    private static double Area(IEnumerable<List<IntPoint>> polygons) => polygons.Sum(p => Clipper.Area(p));

    [Fact]
    public void PolygonHelperUnitesSubtractsAndOffsets()
    {
        var union = PolygonHelper.UnionPoly(Square(0, 0, 10000), Square(5000, 0, 10000));
        Assert.Single(union);
        Assert.Equal(150_000_000, Area(union[0]), 0);

        var withHole = PolygonHelper.Difference(new List<List<List<IntPoint>>> { new() { Square(0, 0, 10000) } },
            new List<List<List<IntPoint>>> { new() { Square(4000, 4000, 2000) } });
        Assert.Single(withHole);
        Assert.Equal(2, withHole[0].Count);
        Assert.Equal(96_000_000, Area(withHole[0]), 0);

        // an inset of an island with a hole: the outline shrinks and the hole grows
        List<List<IntPoint>> inset = withHole[0].Offset(-500);
        Assert.Equal(81_000_000 - 9_000_000, Area(inset), 0);

        // plastic infill keeps out of the hole
        var infill = new InfillHelperPlastic(new InfillHelperUtil()).GetTriHexagonInfill(withHole[0], 400, 20, 0, 0, 0, 0).SelectMany(p => p).ToList();
        Assert.NotEmpty(infill);
        Assert.DoesNotContain(infill, s => Clipper.PointInPolygon(new IntPoint((s.StartPoint.X + s.EndPoint.X) / 2, (s.StartPoint.Y + s.EndPoint.Y) / 2), Square(4000, 4000, 2000)) == 1);
    }

    private static string AsciiStlCube(double size) =>
        File.ReadAllText(CliTests.Box(Path.GetTempPath(), Path.GetRandomFileName() + ".stl", 0, 0, 0, size, size, size));

    private static byte[] BinaryStl(string asciiStl)
    {
        var vertices = asciiStl.Split('\n').Where(l => l.Trim().StartsWith("vertex"))
            .Select(l => l.Trim().Split(' ').Skip(1).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToList();
        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        writer.Write(new byte[80]);
        writer.Write(vertices.Count / 3);
        for (int i = 0; i < vertices.Count; i += 3)
        {
            writer.Write(new byte[12]);
            foreach (float[] v in vertices.Skip(i).Take(3)) { writer.Write(v[0]); writer.Write(v[1]); writer.Write(v[2]); }
            writer.Write((ushort)0);
        }

        return stream.ToArray();
    }

    [Fact]
    public async Task MeshServiceReadsStlFilesAndProjectStrings()
    {
        string ascii = Path.GetTempFileName() + ".stl", binary = Path.GetTempFileName() + ".stl";
        File.WriteAllText(ascii, AsciiStlCube(10));
        File.WriteAllBytes(binary, BinaryStl(AsciiStlCube(20)));

        var loaded = await new MeshService().LoadMeshesAsync(new List<string> { ascii, binary });

        Assert.Equal(new[] { ascii, binary }, loaded.Select(l => l.path));
        Assert.All(loaded, l => Assert.Equal(12, l.meshes.Single().TriangleCount));
        var box = g3.MeshMeasurements.Bounds(loaded[1].meshes[0], null);
        Assert.Equal(20, box.Max.x - box.Min.x, 3);

        // project files keep their models as base64 of gzip STL
        using var packed = new MemoryStream();
        using (var gzip = new GZipStream(packed, CompressionLevel.Optimal, leaveOpen: true))
            gzip.Write(Encoding.ASCII.GetBytes(AsciiStlCube(5)));
        var fromString = MeshService.ConvertStringToMesh(Convert.ToBase64String(packed.ToArray()), ModelType.STL);
        Assert.Equal(12, fromString.Single().TriangleCount);

        await Assert.ThrowsAsync<FileNotFoundException>(() => new MeshService().LoadMeshesAsync(new List<string> { ascii + ".missing" }));
    }

    [Fact]
    public void SolidFibreInfillFillsASquareIsland()
    {
        var island = new List<List<IntPoint>> { Square(0, 0, 20000) };
        var data = new SolidFiberInfillData(new FiberInfillData(900, 400, 1000, 5000, 0), new List<int> { 0, 90 });

        var (paths, _) = new InfillHelperFiber(new InfillHelperUtil()).GetSolidInfill(island, data, 0);

        var lines = paths.SelectMany(p => p.Polygon).ToList();
        Assert.NotEmpty(lines);
        Assert.All(lines, s => Assert.True(Clipper.PointInPolygon(s.StartPoint, Square(-1, -1, 20002)) != 0));
        // the lines at 0 degrees run along X, 900 apart: about 20000 / 900 rows of 20 mm
        double alongX = lines.Where(s => s.StartPoint.Y == s.EndPoint.Y).Sum(s => s.Length);
        Assert.InRange(alongX, 18 * 20 * 0.8, 23 * 20);
    }

    [Fact]
    public void OptimizerOrdersPolygonsNearestFirstAndStartsAtTheClosestPoint()
    {
        var far = Square(50000, 0, 1000).PointsToSegments(true);
        var near = Square(2000, 0, 1000).PointsToSegments(true);
        var middle = Square(20000, 0, 1000).PointsToSegments(true);
        var last = new IntPoint(0, 0);

        var ordered = new Optimizer().Optimize(new List<List<Segment>> { far, near, middle },
            Optimizer.GetPointByClosestPoint, ref last, 0);

        Assert.Equal(new long[] { 2000, 20000, 50000 }, ordered.Select(p => p.Min(s => s.StartPoint.X)));
        Assert.Equal(new IntPoint(2000, 0), ordered[0][0].StartPoint);
        Assert.Equal(ordered[2][^1].EndPoint, last);
    }
}
