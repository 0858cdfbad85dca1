using System.Text.RegularExpressions;
using Cyrinia.Aura.Engine.PostProcessor.PostProcessors;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;
using Xunit;
using Triangle = Cyrinia.Slicer.Triangle;

namespace Aura.Tests;

// Slicing a mesh into layers (006) and print layers into the block stream and G-code (008).
[Collection("licence edition")]
public class LayersTests
{
    private static TriangleModel Cube(double side, double height)
    {
        var c = new[]
        {
            new Point3D(0, 0, 0), new Point3D(side, 0, 0), new Point3D(side, side, 0), new Point3D(0, side, 0),
            new Point3D(0, 0, height), new Point3D(side, 0, height), new Point3D(side, side, height), new Point3D(0, side, height),
        };
        int[][] faces =
        {
            new[] { 0, 2, 1 }, new[] { 0, 3, 2 }, new[] { 4, 5, 6 }, new[] { 4, 6, 7 }, new[] { 0, 1, 5 }, new[] { 0, 5, 4 },
            new[] { 1, 2, 6 }, new[] { 1, 6, 5 }, new[] { 2, 3, 7 }, new[] { 2, 7, 6 }, new[] { 3, 0, 4 }, new[] { 3, 4, 7 },
        };
        var triangles = faces.Select(f =>
        {
            var t = new Triangle();
            t.SetVertices(f.Select(i => (Point3D)c[i].Clone()).ToList());
            return t;
        }).ToList();
        var model = new TriangleModel("cube");
        model.SetTriangles(triangles, c[0], c[6]);
        return model;
    }

    [Fact]
    public void ACubeSlicesIntoOneClosedSquarePerLayer()
    {
        var layers = SlicerHelper.SliceModel(Cube(20, 10), Enumerable.Range(1, 50).Select(i => i * 200).ToList(), new GenerationService());

        Assert.Equal(50, layers.Count);
        Assert.All(layers, layer =>
        {
            List<IntPoint> square = Assert.Single(layer.PolygonList);
            Assert.InRange(Math.Abs(Clipper.Area(square)), 399_900_000, 400_100_000);
            Assert.Equal((0L, 0L, 20000L, 20000L), (square.Min(p => p.X), square.Min(p => p.Y), square.Max(p => p.X), square.Max(p => p.Y)));
        });
    }

    // a slot heated on a tool change above its first layers gets its print temperature, not its first-layer one
    [Fact]
    public void ASlotHeatedAboveItsFirstLayersGetsItsPrintTemperature()
    {
        var set = new SessionSet(new SettingsTests.Session().Model(), Edition.OPEN);
        var builder = new PPBlocksCollectionBuilder(new BlockFactory(), new PPBlocksBuilderHelperWrapper(), set, new List<MicroLayerContours>(), false, false);
        var slot = set.Inset0Slot;
        builder.CurrentZUM = slot.Plastic.FirstLayersHeightUM + 1000;

        builder.HeatUpActiveExtruder(slot);

        Assert.NotEqual(slot.Plastic.TemperatureOnFLs.Total, slot.Plastic.TemperaturePrint.Total);
        Assert.Equal(slot.Plastic.TemperaturePrint.Total, slot.Temperature);
    }

    [Fact]
    public void EachLayersToolpathsReachTheGCodeOnce()
    {
        var layers = SlicerHelper.SliceModel(Cube(20, 10), new List<int> { 200, 400, 600 }, new GenerationService());
        var set = new SessionSet(new SettingsTests.Session().Model(), Edition.OPEN);
        var factory = new LayerStructFactory();
        var wrapper = new PPBlocksBuilderHelperWrapper();
        var macros = new List<PrintLayerMacro>();
        var contours = new List<MicroLayerContours>();
        foreach (var slice in layers)
        {
            var island = slice.PolygonList.Select(p => p.Select(pt => new IntPoint(pt.X, pt.Y, slice.Z)).ToList()).ToList();
            var inset0 = factory.CreateInset0Plastic(set, new Cyrinia.Aura.Engine.Util.PolygonOptimizer.PolygonOptimizer(), slice.Z, slice.Index, null);
            inset0.Outers.Add(island.Select(p => PolygonHelper.PointsToSegments(p, true)).ToList());
            var printIsland = factory.CreatePrintIsland(island, island);
            printIsland.Insets0Plastic = new List<IInset0Plastic> { inset0 };
            var modelLayer = factory.CreatePrintLayer(slice.Z);
            modelLayer.Islands.Add(printIsland);
            var printLayer = factory.CreatePrintLayer(slice.Z, slice.Index, slice.Index, true, set, wrapper, factory, null);
            printLayer.Models.Add(modelLayer);
            macros.Add(factory.CreatePrintLayerMacro(slice.Index, 0.2, slice.Z / 1000.0, new List<IPrintLayer> { printLayer }));
            contours.Add(new MicroLayerContours { Index = slice.Index, AbsoluteZUM = slice.Z, Islands = new() { island }, IslandsExpanded = new() { island }, IslandsShrinked = new() { island } });
        }

        var collection = new PrintLayersCollection(set, macros);
        IPPBlocksCollectionBuilder builder = new PPBlocksCollectionBuilder(new BlockFactory(), wrapper, set, contours,
            collection.HasReinforcedInsets(), collection.HasReinforcedInfills());
        collection.PrepareAsync(builder, new GenerationService()).GetAwaiter().GetResult();
        collection.GenerateBlocksToCollection(ref builder, new GenerationService());
        var blocks = builder.GetBlocks();
        var (gcode, _, _) = new PostProcessorMarlin().GetCode(blocks, PPBlocksBuilderHelper.CompatCreatePrinterState(set),
            PPBlocksBuilderHelper.CompatCreateTimePlanner(set.Printer).Calculate(blocks).TotalAmountTime);

        // extruding moves per height: the slice's loop once (its points, no repeats)
        var perLayer = new Dictionary<string, List<string>>();
        string z = null;
        foreach (string line in gcode.Split('\n'))
        {
            Match height = Regex.Match(line, @"^G[01] .*Z([-0-9.]+)");
            if (height.Success) z = height.Groups[1].Value;
            if (z != null && Regex.IsMatch(line, @"^G[01] .*[XY][-0-9.]+ ?E[-0-9.]+"))
                (perLayer.TryGetValue(z, out var moves) ? moves : perLayer[z] = new List<string>()).Add(Regex.Replace(line, @" ?[EF][-0-9.]+", "").Trim());
        }

        Assert.Equal(3, perLayer.Count);
        Assert.All(layers.Zip(perLayer.Values), pair =>
        {
            Assert.Equal(pair.First.PolygonList[0].Count, pair.Second.Count);
            Assert.Equal(pair.Second.Count, pair.Second.Distinct().Count());
        });
    }
}
