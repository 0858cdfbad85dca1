using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.PostProcessor.PostProcessors;
using Cyrinia.Aura.Engine.PostProcessor.Time;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using MSClipperLib;
using Xunit;

namespace Aura.Tests;

// The G-code dialects at their own level (012): blocks to each dialect's G-code, the print time, arc fitting.
public class PostProcessorTests
{
    private static IntPoint P(double x, double y, double z) => new((long)(x * 1000), (long)(y * 1000), (long)(z * 1000));

    private static PrinterState State() => new(
        new List<SlotData> { new(0, SlotSlicingType.PLASTIC, 0, 0, 0), new(1, SlotSlicingType.COMPOSITE, 0, 0, 0) },
        new List<FanData> { new(0) });

    // a small print: header, a plastic square, a change to the composite slot, fibre, a cut
    private static List<PPBlock> Blocks(int extraMoves = 0)
    {
        var blocks = new List<PPBlock>
        {
            new SetUnitsToMM(), new SetAbsolutePositioning(), new SetExtruderMode(CoordinateMode.Absolute),
            new Home(P(0, 0, 0), 0, 0, 0), new LayersCount(1), new CurrentLayer(0, 0.2),
            new ChangeExtruder(0, FeederType.PLASTIC, -1, false), new CurrentEntityType(EntityType.INSET0),
            new Travel(P(0, 0, 0), P(10, 10, 0.2), 150),
            new Move(P(10, 10, 0.2), P(30, 10, 0.2), 40, 0.8, 0),
            new Move(P(30, 10, 0.2), P(30, 30, 0.2), 40, 0.8, 0),
            new ArcMove(P(30, 30, 0.2), P(10, 30, 0.2), P(20, 30, 0.2), ArcMoveType.Ccw, 40, 0.8, 0),
        };
        IntPoint last = P(10, 30, 0.2);
        for (int i = 0; i < extraMoves; i++)
        {
            IntPoint next = P(10 + 20 * ((i + 1) % 2), 30 - (i % 40) * 0.5, 0.2);
            blocks.Add(new Move(last, next, 40, 0.8, 0));
            last = next;
        }

        blocks.AddRange(new PPBlock[]
        {
            new Retract(0, 0.8, 30), new ChangeExtruder(1, FeederType.FIBER, 0, true), new CurrentEntityType(EntityType.INSET_XF),
            new Travel(last, P(12, 12, 0.2), 150), new StartReinforcedPolygon(40),
            new Move(P(12, 12, 0.2), P(28, 12, 0.2), 10, 0.3, 16),
            new Cut("M4040 ; cut fibre"), new EndReinforcedPolygon(),
        });
        return blocks;
    }

    private static TimePlanner Planner() =>
        new(1000, KinematicsType.Cartesian, new double[] { 1500, 1500, 100, 1000, 1000 }, new double[] { 8, 8, 0.4, 5, 5 }, 16);

    [Theory]
    [InlineData(PostprocessorType.MARLIN, "G21", "G90", "G1 F1800 E", "M4040 ; cut fibre")]
    [InlineData(PostprocessorType.PROM, "G90; Set absolute positioning", "G0X10 Y10", "Extruder retract", "M6 T2", "I-10 J0 EA")]
    [InlineData(PostprocessorType.NOVA, "G21", "G0 X30A", "G0 X28J", "M4040 ; cut fibre")]
    [InlineData(PostprocessorType.SK3, ";LAYER 0", "G1 X30 E", ";TIME_ELAPSED", "M4040 ; cut fibre")]
    public void EachDialectWritesTheBlocks(PostprocessorType type, params string[] expected)
    {
        PostProcessor postProcessor = type switch
        {
            PostprocessorType.MARLIN => new PostProcessorMarlin(),
            PostprocessorType.PROM => new PostProcessorProm(),
            PostprocessorType.NOVA => new PostProcessorNova(),
            _ => new PostProcessorSk3(),
        };
        List<PPBlock> blocks = Blocks();

        var (code, _, slots) = postProcessor.GetCode(blocks, State(), Planner().Calculate(blocks).TotalAmountTime);

        Assert.All(expected, text => Assert.Contains(text, code));
        Assert.True(slots[0].Consumption.TotalAmountPlastic > 0);
        Assert.True(slots[1].Consumption.TotalAmountFiber > 0);
    }

    [Fact]
    public void PrintTimeGrowsWithTheMoves()
    {
        double few = Planner().Calculate(Blocks(10)).TotalAmountTime;
        double many = Planner().Calculate(Blocks(100)).TotalAmountTime;

        Assert.True(few > 0);
        Assert.True(many > few * 1.3, $"{few} s -> {many} s");
    }

    [Fact]
    public void ThePreheatStartsOnTheMoveWhereTheHeatUpTimeRemains()
    {
        // the same moves alone, and with blocks that take no time and a move too short to plan among them
        var moves = Enumerable.Range(0, 6).Select(i => (PPBlock)new Move(P(10 + 20 * (i % 2), 10 + i, 0.2), P(10 + 20 * ((i + 1) % 2), 11 + i, 0.2), 40, 0.8, 0)).ToList();
        var plain = new List<PPBlock> { new SynchronizeMotions() }.Concat(moves).ToList();
        var mixed = new List<PPBlock> { new SynchronizeMotions(), new Move(P(10, 10, 0.2), P(10.01, 10, 0.2), 40, 0.8, 0) };
        moves.ForEach(move => mixed.AddRange(new[] { move, new CurrentEntityType(EntityType.INSET0) }));

        var (index, ratio) = Planner().GetPreheatIndexAndSplitRatio(plain, 1.2);
        var (mixedIndex, mixedRatio) = Planner().GetPreheatIndexAndSplitRatio(mixed, 1.2);

        Assert.InRange(index, 2, plain.Count - 2);
        Assert.Same(plain[index], mixed[mixedIndex]);
        Assert.Equal(ratio, mixedRatio, 6);
    }

    [Fact]
    public void PointsOnACircleBecomeOneArc()
    {
        var points = Enumerable.Range(0, 25).Select(i => Math.PI * 1.5 * i / 24)
            .Select(a => new IntPoint((long)Math.Round(50000 + 10000 * Math.Cos(a)), (long)Math.Round(50000 + 10000 * Math.Sin(a)), 200)).ToList();
        var fitted = new List<PathFittingData>();

        ArcFitter.DoArcFittingAndSimplify(ref points, fitted, 50);

        PathFittingData arc = Assert.Single(fitted);
        Assert.Equal(EMovePathType.Arc_move_ccw, arc.PathType);
        Assert.Equal(10, arc.ArcData.Radius / 1000, 1);

        var square = new List<IntPoint> { P(0, 0, 0), P(10, 0, 0), P(20, 0, 0), P(20, 10, 0), P(20, 20, 0), P(0, 20, 0) };
        var none = new List<PathFittingData>();
        ArcFitter.DoArcFittingAndSimplify(ref square, none, 50);
        Assert.DoesNotContain(none, f => f.PathType != EMovePathType.Linear_move);
    }
}
