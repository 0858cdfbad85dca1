/*
 * Cuts a print or travel block into two consecutive blocks at a fractional position along its
 * path. The public entry point picks an overload from the block's runtime type: Move, ArcMove or
 * Travel. Each overload returns the original block alone when the ratio is within 0.00001 of 0 or
 * 1. Otherwise it returns the part up to the split point followed by the part after it, both
 * keeping the original speed.
 */
using System;
using System.Collections.Generic;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;

namespace Cyrinia.Aura.Engine.PostProcessor;

public static class BlockHelper
{
    public static List<PPBlock> SplitBlock(ISplitBlock block, double ratio)
    {
        return block switch
        {
            Move t => SplitBlock(t, ratio),
            ArcMove a => SplitBlock(a, ratio),
            Travel t => SplitBlock(t, ratio),
            _ => throw new Exception(nameof(block))
        };
    }

    private static List<PPBlock> SplitBlock(Move block, double ratio)
    {
        // Ratios this close to the ends would leave a near-empty piece, so the block is returned
        // unsplit as a one-element list.
        if (ratio is > 0.99999 or < 0.00001)
        {
            return new List<PPBlock> { block };
        }

        List<PPBlock> result = new();

        MSClipperLib.IntPoint splitpoint = block.Segment.Split(ratio);

        double plastic1 = block.ExtrusionDeltaPlastic * ratio;
        // The second part takes the remainder rather than multiplying by (1 - ratio), so the two
        // amounts add back to the original, e.g. 10 at ratio 0.3 gives 3 and 7.
        double plastic2 = block.ExtrusionDeltaPlastic - plastic1;
        double fiber1 = block.ExtrusionDeltaFiber * ratio;
        double fiber2 = block.ExtrusionDeltaFiber - fiber1;

        result.Add(new Move(block.Segment.StartPoint, splitpoint, block.RequiredSpeed, plastic1,
            fiber1));
        result.Add(new Move(splitpoint, block.Segment.EndPoint, block.RequiredSpeed, plastic2,
            fiber2));

        return result;
    }

    public static List<PPBlock> SplitBlock(ArcMove block, double ratio)
    {
        double deltaAngle;
        long x;
        long y;
        long z;
        MSClipperLib.IntPoint splitPoint;
        double plastic1;
        double plastic2;
        double fiber1;
        double fiber2;

        if (ratio is > 0.99999 or < 0.00001)
        {
            return new List<PPBlock> { block };
        }

        //find radius of rotation
        double radius = Math.Sqrt(
            Math.Pow(block.StartPoint.X - block.CenterPoint.X, 2) +
            Math.Pow(block.StartPoint.Y - block.CenterPoint.Y, 2));

        // A zero radius leaves no arc to place a split point on, so the block is returned whole.
        if (radius < 1e-9) //center of rotation is the same as start: cannot do G2, G3 is a move
        {
            return new List<PPBlock> { block };
        }

        double startAngle =
            Math.Atan2(
                block.StartPoint.Y - block.CenterPoint.Y,
                block.StartPoint.X - block.CenterPoint.X); //angle at which arc take start

        // The raw difference of two Atan2 values lies between -2π and 2π; the branches below fix
        // its sign to match the arc direction.
        deltaAngle = Math.Atan2(
            block.EndPoint.Y - block.CenterPoint.Y,
            block.EndPoint.X - block.CenterPoint.X) - startAngle;

        // Only X and Y are compared, so a helical arc returning to the same XY is treated as one
        // full turn.
        if (block.StartPoint.X == block.EndPoint.X && block.StartPoint.Y == block.EndPoint.Y) //full circle
        {
            deltaAngle = block.MoveType == ArcMoveType.Clockwise ? -2 * Math.PI : 2 * Math.PI;
        }
        else if (block.MoveType == ArcMoveType.Clockwise)
        {
            // Clockwise arcs need a negative sweep, e.g. start 0 and end π/2 give π/2, which
            // becomes -3π/2.
            if (deltaAngle >= 0)
            {
                deltaAngle -= 2 * Math.PI;
            }
        }
        else
        {
            if (deltaAngle <= 0)
            {
                deltaAngle += 2 * Math.PI;
            }
        }

        // The sweep is scaled linearly, so the split point lies at that fraction of the arc
        // length.
        double splitAngle = startAngle + (deltaAngle * ratio);

        // The cast truncates toward zero, so the split point can be off the true circle by less
        // than one unit.
        x = block.CenterPoint.X + (long)(radius * Math.Cos(splitAngle));
        y = block.CenterPoint.Y + (long)(radius * Math.Sin(splitAngle));
        // Z is interpolated linearly across the arc.
        z = (long)(block.StartPoint.Z + ((block.EndPoint.Z - block.StartPoint.Z) * ratio));
        splitPoint = new MSClipperLib.IntPoint(x, y, z);

        plastic1 = block.ExtrusionDeltaPlastic * ratio;
        plastic2 = block.ExtrusionDeltaPlastic - plastic1;
        fiber1 = block.ExtrusionDeltaFiber * ratio;
        fiber2 = block.ExtrusionDeltaFiber - fiber1;

        return new List<PPBlock>
        {
            new ArcMove(block.StartPoint, splitPoint, block.CenterPoint, block.MoveType, block.RequiredSpeed,
                plastic1, fiber1),
            new ArcMove(splitPoint, block.EndPoint, block.CenterPoint, block.MoveType, block.RequiredSpeed,
                plastic2, fiber2)
        };
    }

    private static List<PPBlock> SplitBlock(Travel block, double ratio)
    {
        if (ratio is > 0.99999 or < 0.00001)
        {
            return new List<PPBlock> { block };
        }

        List<PPBlock> result = new();

        MSClipperLib.IntPoint splitpoint = block.Segment.Split(ratio);

        result.Add(new Travel(block.Segment.StartPoint, splitpoint, block.RequiredSpeed));
        result.Add(new Travel(splitpoint, block.Segment.EndPoint, block.RequiredSpeed));

        return result;
    }
}
