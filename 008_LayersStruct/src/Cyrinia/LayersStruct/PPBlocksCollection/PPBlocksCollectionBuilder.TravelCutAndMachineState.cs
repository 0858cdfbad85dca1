/*
 * Appends post-processor blocks for travel moves, fiber cuts, temperatures, acceleration, jerk,
 * layer markers and parking to the builder's block list, and estimates print time for groups of
 * segments. The state setters compare the requested value with PrinterState and add nothing when
 * it already matches. The travel methods start from LastPoint and build up to three moves: a lift,
 * an XY move at the current height, and a descent to the target. AddCut rewrites moves already in
 * the list: it splits an earlier move and inserts the cut command between the two halves.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PPBlocksCollection;

public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder
{
    /// <summary>
    /// Time is the sum of the jumps between consecutive groups at printer travel speed, each
    /// rounded to three decimals, plus each group's length at moveSpeed and 0.001 per segment. For
    /// example, two groups of two 10-long segments at moveSpeed 10, joined by a 100-long jump at
    /// travel speed 50, give 2.0 + 2 × (0.002 + 2) = 6.004. With more than one group, every group
    /// must be non-empty, or Last()/First() throws.
    /// </summary>
    public double GetTimeForSegments(List<List<Segment>> polygons, int moveSpeed)
    {
        var time = 0.0;

        //create our under jump segment
        for (var index = 0; index < polygons.Count; index++)
        {
            // The last group has no following group, so it adds no jump.
            if (index >= polygons.Count - 1) continue;

            var groupStart = polygons[index];
            var groupEnd = polygons[index + 1];

            var jumpSegment = new Segment(groupStart.Last().EndPoint, groupEnd.First().StartPoint);

            time += Math.Round(jumpSegment.Length / session.Printer.TravelSpeedXY.Total, 3);
        }

        time += polygons.Sum(x => x.Count * 0.001 + x.Sum(segment => segment.Length / moveSpeed));

        return time;
    }

    [ExcludeFromCodeCoverage]
    public void AddActiveExtruderHeatupFast()
    {
        // Plastic slots are checked first and composite slots second; any other slot type adds no
        // block.
        if (GetLastSlot() is not ISEMPPPlastic slotP)
        {
            if (GetLastSlot() is not ISEMPPComposite slotC)
                return;

            var material = slotC.Composite;

            var extruderTemp = helperWrapper.GetExtruderTemperature(material, CurrentZUM, allYouNeedFromBuilder);

            // The block is skipped only when the slot's temperature already equals the target
            // exactly.
            if (slotC.Temperature == extruderTemp)
                return;

            AddExtruderHeatupFast(slotC, extruderTemp);
            return;
        }

        var temperature = helperWrapper.GetExtruderTemperature(slotP.Plastic, CurrentZUM, allYouNeedFromBuilder);

        if (slotP.Temperature == temperature)
            return;

        AddExtruderHeatupFast(slotP, temperature);
    }

    [ExcludeFromCodeCoverage]
    private int GetBedTemperatureForLayer(IMaterial material)
    {
        // The threshold is inclusive: with FirstLayersHeightUM 300, CurrentZUM 300 still uses
        // BedTemperatureOnFLs.
        return CurrentZUM <= material.FirstLayersHeightUM
            ? material.BedTemperatureOnFLs.Total
            : material.BedTemperature.Total;
    }

    [ExcludeFromCodeCoverage]
    public void AddBedHeatupFast()
    {
        if (GetLastSlot() is not ISEMPPPlastic slotP)
        {
            if (GetLastSlot() is not ISEMPPComposite slotC)
                return;

            var temperature = GetBedTemperatureForLayer(slotC.Composite);

            // The comparison is with PrinterState rather than with the slot, because the bed is
            // shared by all slots.
            if (PrinterState.BedTemperature == temperature)
                return;

            AddHeatupBedFast(temperature);
            return;
        }

        var bedTemp = GetBedTemperatureForLayer(slotP.Plastic);

        if (PrinterState.BedTemperature == bedTemp)
            return;

        AddHeatupBedFast(bedTemp);
    }

    [ExcludeFromCodeCoverage]
    public void AddChamberHeatupFast()
    {
        // Unlike the extruder and bed methods, the slot type is not checked here; the chamber
        // target comes from the material of whatever slot is last.
        var slotC = GetLastSlot();
        var material = slotC.Material;

        var chamberTemperature = material.ChamberTemperature.Total;

        if (PrinterState.ChamberTemperature != chamberTemperature)
            AddHeatupChamberFast(chamberTemperature);
    }

    [ExcludeFromCodeCoverage]
    public void AddSetAcceleration(int value)
    {
        // When the printer does not use accelerations, no block is added and PrinterState stays
        // unchanged.
        if (!session.Printer.UseAccelerations.Total) return;

        if (PrinterState.Acceleration == value) return;

        var ppBlock = blockFactory.CreateAcceleration(value);
        AddBlock(ppBlock);
        // PrinterState is updated after the block is added, so a repeated call with the same value
        // adds nothing.
        PrinterState.UpdateAcceleration(value);
    }

    [ExcludeFromCodeCoverage]
    public void AddSetJerk(int value)
    {
        // Jerk follows the same rules as acceleration: skip when disabled or unchanged, otherwise
        // add a block and record the value.
        if (!session.Printer.UseJerks.Total) return;

        if (PrinterState.Jerk == value) return;

        var ppBlock = blockFactory.CreateJerk(value);
        AddBlock(ppBlock);
        PrinterState.UpdateJerk(value);
    }

    /// <summary>
    /// Layer markers are added on every call, with no check against earlier values.
    /// </summary>
    public void AddLayerCount(int layerCounts)
    {
        var ppBlock = blockFactory.CreateLayersCount(layerCounts);
        AddBlock(ppBlock);
    }

    public void AddCurrentLayer(int layerNumber)
    {
        var ppBlock = blockFactory.CreateCurrentLayer(layerNumber);
        AddBlock(ppBlock);
    }

    public void AddCurrentMacroLayer(int macroLayerNumber)
    {
        var ppBlock = blockFactory.CreateCurrentMacroLayer(macroLayerNumber);
        AddBlock(ppBlock);
    }

    public void AddParking()
    {
        var ppBlock = blockFactory.CreateParking();
        AddBlock(ppBlock);
    }

    public void AddUnparking()
    {
        var ppBlock = blockFactory.CreateUnparking();
        AddBlock(ppBlock);
    }

    public void AddCut(ISEMPPComposite slotC)
    {
        // If no move block exists yet, there is nothing to cut after, so the method returns
        // without a retract.
        var lastMoveIndex = helperWrapper.GetIndexLastMoveBlock(blocks);
        if (lastMoveIndex == -1)
            return;

        //add retract
        if (slotC.Composite.RetractionLengthOnTravel.Total > 0)
        {
            // The printer-wide AdditionalRetract is added only when the material has its own
            // retraction on travel.
            var retractionLength = slotC.Composite.RetractionLengthOnTravel.Total + session.Printer.AdditionalRetract.Total;
            AddRetract(slotC, retractionLength, slotC.Composite.RetractionSpeed.Total);
        }

        //edit last move
        var moveDistance = slotC.ExtruderC.CutDistanceUM - slotC.ExtruderC.NozzleContactRadiusExtendedUM;
        // The search walks back from the last move by CutDistanceUM minus
        // NozzleContactRadiusExtendedUM, e.g. 20000 − 2000 = 18000, and the leftover
        // newMoveDistance − moveDistance is the offset where that move is split.
        var (newMoveIndex, newMoveDistance) = helperWrapper.GetMoveBlockBefore(lastMoveIndex, moveDistance, blocks);
        // Unlike an empty list, a missing earlier move is an error and throws.
        if (newMoveIndex == -1)
            throw new Exception("Move block for the cut was not found.");

        var (newCutMove, newTravelMove) = helperWrapper.ConvertMoveIntoTwoFiber(newMoveIndex, newMoveDistance - moveDistance, true, true, allYouNeedFromBuilder);

        var cut = blockFactory.CreateCut(slotC.ExtruderC.CutCode.Total);

        // A null half is dropped, so the sequence can hold fewer than three blocks.
        var cutSequence = new List<PPBlock> { newCutMove, cut, newTravelMove }.Where(b => b != null).ToList();

        // Both indices passed to CreateFiberDelay move forward by 2 when all three blocks are
        // present and by 1 otherwise.
        var indexShift = cutSequence.Count < 3 ? 1 : 2;

        blocks.Replace(newMoveIndex, cutSequence);
        helperWrapper.CreateFiberDelay(slotC, newMoveIndex + indexShift, lastMoveIndex + indexShift, allYouNeedFromBuilder);
        // The slot's fiber tracking is reset to -1 after the cut.
        lastExtruderFiber[slotC.SlotIndex] = -1;
    }

    public void AddTravel(ISEMPP slot, IntPoint endPoint, bool doZHop = false, int? travelSpeedXY = null)
    {
        var travelSegment = new Segment
        {
            StartPoint = new IntPoint(LastPoint),
            EndPoint = new IntPoint(endPoint)
        };

        // A zero-length travel adds no blocks.
        if (travelSegment.Direction == Directions.None)
            return;

        var speed = travelSpeedXY ?? session.Printer.TravelSpeedXY.Total;

        IntPoint zHopPoint;
        var zHop = 0;
        // A hop is used only when it is requested, the slot is plastic, and the travel has a Left
        // or Right direction flag.
        if (doZHop)
            if (slot is ISEMPPPlastic slotP)
                if (travelSegment.Direction.HasFlag(Directions.Left) || travelSegment.Direction.HasFlag(Directions.Right))
                    zHop = slotP.Plastic.ZHopPUM;


        // The lift is the hop plus any rise in Z; a drop adds nothing. For example, with a hop of
        // 400, start Z 200 and end Z 300, the lift is 500 to Z 700, then the XY move runs at 700
        // and the descent goes to 300.
        var zDistance = zHop + (travelSegment.EndPoint.Z - travelSegment.StartPoint.Z <= 0 ? 0 : travelSegment.EndPoint.Z - travelSegment.StartPoint.Z);

        switch (zDistance)
        {
            // With no hop and no rise, there is no lift block.
            case > 0:
                zHopPoint = new IntPoint(travelSegment.StartPoint.X, travelSegment.StartPoint.Y, travelSegment.StartPoint.Z + zDistance);
                AddTravelTo(zHopPoint, session.Printer.TravelSpeedZ.Total);
                break;
        }

        //move to mid travel xy
        if (travelSegment.Direction.HasFlag(Directions.Left) || travelSegment.Direction.HasFlag(Directions.Right))
        {
            // The XY move keeps the current LastPoint.Z, so it runs at whatever height the lift
            // left.
            var midWayPoint = new IntPoint(travelSegment.EndPoint.X, travelSegment.EndPoint.Y, LastPoint.Z);
            AddTravelTo(midWayPoint, speed);
        }

        //go down to end point
        if (LastPoint.Z > travelSegment.EndPoint.Z)
        {
            // The descent is added only when the current height is above the target, using the Z
            // travel speed.
            AddTravelTo(travelSegment.EndPoint, session.Printer.TravelSpeedZ.Total);
        }
    }

    public void AddTravelWithZHop(ISEMPP slot, IntPoint endPoint, bool doZHop, int? travelSpeedXY = null)
    {
        var travelSegment = new Segment
        {
            StartPoint = new IntPoint(LastPoint),
            EndPoint = new IntPoint(endPoint)
        };

        if (travelSegment.Direction == Directions.None)
            return;

        var speed = travelSpeedXY ?? session.Printer.TravelSpeedXY.Total;

        IntPoint zHopPoint;
        // Here the lift is always added; slots that are not plastic use a fixed 500, and a plastic
        // slot with ZHopPUM 0 and no rise adds a lift to the same point.
        var zHop = slot is ISEMPPPlastic slotP ? slotP.Plastic.ZHopPUM : 500;

        var zDistance = zHop + (travelSegment.EndPoint.Z - travelSegment.StartPoint.Z <= 0 ? 0 : travelSegment.EndPoint.Z - travelSegment.StartPoint.Z);
        zHopPoint = new IntPoint(travelSegment.StartPoint.X, travelSegment.StartPoint.Y, travelSegment.StartPoint.Z + zDistance);

        AddTravelTo(zHopPoint, session.Printer.TravelSpeedZ.Total);

        //move to mid travel xy
        if (travelSegment.Direction.HasFlag(Directions.Left) || travelSegment.Direction.HasFlag(Directions.Right))
        {
            var midWayPoint = new IntPoint(travelSegment.EndPoint.X, travelSegment.EndPoint.Y, LastPoint.Z);
            AddTravelTo(midWayPoint, speed);
        }

        //go down to end point
        if (LastPoint.Z > travelSegment.EndPoint.Z)
        {
            // As in AddTravel, the descent is added only when the current height is above the
            // target.
            AddTravelTo(travelSegment.EndPoint, session.Printer.TravelSpeedZ.Total);
        }
    }
}
