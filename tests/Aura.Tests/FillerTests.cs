using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.EntityFiller;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;
using Xunit;

namespace Aura.Tests;

// Layer filling (015): insets, infill, fibre, masks and supports, wired as 003's SlicingEngine wires them.
[Collection("licence edition")]
public class FillerTests
{
    private static readonly EntityFillerFactory Factory = new();
    private static readonly LayerStructFactory Layers = new();
    private static readonly InsetPlasticHelper InsetPlastic = new();
    private static readonly InfillHelperUtil InfillUtil = new();
    private static readonly InfillHelperPlastic InfillPlastic = new(InfillUtil);
    private static readonly PolygonOptimizer Optimizer = new();
    private static readonly UtilHelpers Helpers = new(InsetPlastic, InfillUtil, InfillPlastic, new InsetFiberHelper(Optimizer), new InfillHelperFiber(InfillUtil), Optimizer);
    private static readonly SupportHelperWrapper Supports = new(InsetPlastic, InfillPlastic);
    private static readonly EntityFillerHelperWrapper Wrapper = new(Helpers, Supports, Layers);
    private const LayerEntity All = LayerEntity.INSET0 | LayerEntity.INSET_XP | LayerEntity.INFILL_P | LayerEntity.FIBER;

    private static List<List<IntPoint>> Square(long x0, long y0, long side) =>
        new() { new List<IntPoint> { new(x0, y0), new(x0 + side, y0), new(x0 + side, y0 + side), new(x0, y0 + side) } };

    private static SessionSet Set(Action<SettingsTests.Session> change)
    {
        var session = new SettingsTests.Session();
        change(session);
        return new SessionSet(session.Model(), Edition.OPEN);
    }

    // the micro layers of a prism: the first layer, then a regular and a macro layer per macro layer
    private static List<MicroLayerBase> MicroLayers(SessionSet set, Func<int, List<List<IntPoint>>> islandAt)
    {
        int first = set.Profile.FLThicknessUM, macro = set.Profile.MacroLayerHeightUM, index = 0;
        var first0 = Factory.CreateMicroLayerFirst(first, index, 0, All | LayerEntity.MACRO, Layers, set, Helpers, Wrapper, Factory);
        first0.CreateAllAreas(new[] { islandAt(first) }, index, 0, first);
        var layers = new List<MicroLayerBase> { first0 };
        for (int m = 1; m <= 6; m++)
        {
            int middle = first + (m - 1) * macro + macro / 2, top = first + m * macro;
            var regular = Factory.CreateMicroLayerRegular(middle, ++index, m, All, Layers, set, Helpers, Wrapper, Factory);
            regular.CreateAllAreas(new[] { islandAt(middle) }, index, m, middle);
            var macroLayer = Factory.CreateMicroLayerMacro(top, ++index, m, All | LayerEntity.MACRO, Layers, set, Helpers, Wrapper, Factory);
            macroLayer.CreateAllAreas(new[] { islandAt(top) }, index, m, top);
            layers.Add(regular);
            layers.Add(macroLayer);
        }

        layers.ForEach(l => l.SetInfillAngles(set.Profile.InfillPSolidFillAngle, set.Profile.InfillPCellularFillAngle, set.Profile.InfillPCellularFillAngle));
        return layers;
    }

    private static List<IModelPrintLayer> Fill(SessionSet set, List<MicroLayerBase> layers)
    {
        var model = new SlicedModel(layers, set, Wrapper);
        var areas = model.GenerateInset0Async(new GenerationService()).GetAwaiter().GetResult();
        return model.GeneratePrintLayersAsync(areas, new GenerationService()).GetAwaiter().GetResult();
    }

    private static int Count<T>(IModelPrintLayer layer, Func<Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.IPrintIsland, List<T>> entities, Func<T, int> paths) =>
        layer.Islands.Sum(i => entities(i)?.Sum(paths) ?? 0);

    [Fact]
    public void ASquareIslandGetsPlasticInsetsAndInfill()
    {
        var set = Set(s => s.Profile.AllowGenerateFiber.Total = false);

        var layers = Fill(set, MicroLayers(set, _ => Square(0, 0, 20000)));

        Assert.All(layers, l => Assert.True(Count(l, i => i.Insets0Plastic, x => x.Outers.Count) > 0, $"no outer wall at {l.AbsoluteZUM}"));
        Assert.Contains(layers, l => Count(l, i => i.SolidInfills, x => x.SegmentPolygons.Count) > 0);
        Assert.Contains(layers, l => Count(l, i => i.CellularInfills, x => x.SegmentPolygons.Count) > 0);
        Assert.All(layers, l => Assert.Equal(0, Count(l, i => i.InsetsXFiber, x => x.Polygons.Count)));

        // concentric loops lie at the density's line spacing (0.9 of it at 50 %): no less line than the line infill
        double Cellular(InfillType type)
        {
            var typed = Set(s => { s.Profile.AllowGenerateFiber.Total = false; s.Profile.InfillPCellularFillType.Total = type; });
            return Fill(typed, MicroLayers(typed, _ => Square(0, 0, 20000))).SelectMany(l => l.Islands).SelectMany(i => i.CellularInfills ?? new())
                .SelectMany(c => c.SegmentPolygons).SelectMany(p => p).Sum(s => s.LengthUM);
        }
        double concentric = Cellular(InfillType.CONCENTRIC), line = Cellular(InfillType.LINE);
        Assert.True(concentric > line, $"concentric {concentric} < line {line}");
    }

    [Fact]
    public void AFibreSlotGivesFibrePerimetersAndInfill()
    {
        var set = Set(s =>
        {
            s.Profile.AllowGenerateFiber.Total = true;
            s.Profile.GenerateFiberPerimeters.Total = true;
            s.Profile.GenerateFiberInfill.Total = true;
            s.Profile.InfillFType.Total = FiberInfillType.SOLID;
        });

        var layers = Fill(set, MicroLayers(set, _ => Square(0, 0, 20000)));

        Assert.Contains(layers, l => Count(l, i => i.InsetsXFiber, x => x.Polygons.Count) > 0);
    }

    [Fact]
    public void AMaskChangesTheInfillWhereItLies()
    {
        var set = Set(s => s.Profile.AllowGenerateFiber.Total = false);
        var denser = Set(s => { s.Profile.AllowGenerateFiber.Total = false; s.Profile.InfillPCellularFillDensity.Total = 90; });
        var masked = MicroLayers(set, _ => Square(0, 0, 20000));
        masked.ForEach(l => l.AddMask(MaskType.InternalChanges, new List<List<List<IntPoint>>> { Square(-1000, -1000, 11000) }, denser, l.LayerEntity, 1));

        double LeftInfill(List<IModelPrintLayer> layers) => layers.SelectMany(l => l.Islands).SelectMany(i => i.CellularInfills ?? new())
            .SelectMany(c => c.SegmentPolygons).SelectMany(s => s).Where(s => s.StartPoint.X + s.EndPoint.X < 20000).Sum(s => s.LengthUM);

        double plain = LeftInfill(Fill(set, MicroLayers(set, _ => Square(0, 0, 20000))));
        double withMask = LeftInfill(Fill(set, masked));

        Assert.True(withMask > plain * 1.3, $"{plain} -> {withMask}");
    }

    private static double SupportArea(SessionSet set, Func<int, List<List<IntPoint>>> islandAt)
    {
        var model = new SlicedModel(MicroLayers(set, islandAt), set, Wrapper);
        model.GenerateInset0Async(new GenerationService()).GetAwaiter().GetResult();
        var models = new List<ISlicedModel> { model };
        var groups = Wrapper.GetMacroGroupsForModels(models, Wrapper.GetUniqueZUms(models).Keys.ToList());
        var modelLayers = groups.SelectMany(g => g).Where(l => l.LayerEntity.HasFlag(LayerEntity.Model)).ToList();
        var areas = Supports.GenerateSupportAreasAsync(modelLayers, groups, set, CancellationToken.None).GetAwaiter().GetResult();
        return areas.Values.Sum(a => (a.Item1 ?? new()).Sum(island => Math.Abs(island.Sum(p => Clipper.Area(p)))));
    }

    [Fact]
    public void SupportGoesUnderAnOverhangAndNowhereElse()
    {
        var set = Set(s =>
        {
            s.Profile.AllowGenerateFiber.Total = false;
            s.Profile.GenerateSupport.Total = true;
            s.Profile.GenerateInternalSupport.Total = false;
        });
        int slabFrom = set.Profile.FLThicknessUM + 3 * set.Profile.MacroLayerHeightUM;

        double underSlab = SupportArea(set, z => z > slabFrom ? Square(0, 0, 20000) : Square(7000, 7000, 6000));
        double underPrism = SupportArea(set, _ => Square(0, 0, 20000));

        Assert.True(underSlab > 100e6, $"{underSlab / 1e6} mm2");
        Assert.Equal(0, underPrism);
    }

    // internal support (on by default) may stand on the part; without it, support stands only on the plate
    [Fact]
    public void SupportOnThePartComesOnlyWithInternalSupport()
    {
        SessionSet Shelf(bool internalSupport) => Set(s =>
        {
            s.Profile.AllowGenerateFiber.Total = false;
            s.Profile.GenerateSupport.Total = true;
            s.Profile.GenerateInternalSupport.Total = internalSupport;
        });
        var set = Shelf(true);
        int baseTo = set.Profile.FLThicknessUM, slabFrom = baseTo + 3 * set.Profile.MacroLayerHeightUM;
        // a 20 mm slab on a 6 mm post that stands on a 20 mm base
        List<List<IntPoint>> ShelfAt(int z) => z <= baseTo || z > slabFrom ? Square(0, 0, 20000) : Square(7000, 7000, 6000);

        Assert.True(SupportArea(set, ShelfAt) > 100e6);
        Assert.Equal(0, SupportArea(Shelf(false), ShelfAt));
    }
}
