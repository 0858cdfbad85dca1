/*
 * Builds the post-processor blocks for a tool change on a multi-slot printer, along with helpers
 * for extrusion resets, comments and entity-type markers. AddChangeExtruder drives the change:
 * sync motion, retract and lift the old slot, park at the wipe tower or the parking spot, then set
 * temperatures and fans. After that it optionally primes the new slot, wipes on the tower,
 * switches tools and unparks. AddPreheat inserts a heat-up back into the already built block list
 * so heating overlaps earlier motion. The methods share the builder's blocks, lastSlot,
 * lastExtrudePlastic, LastPoint and PrinterState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MSClipperLib;
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.PostProcessor.Time;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.LayersStruct.PrintLayer;

using Cyrinia.SettingsDB;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;

using System.Linq;
using Cyrinia.SettingsDB.Models;
using EntityType = Cyrinia.SettingsDB.Enums.EntityType;
using FeederType = Cyrinia.Aura.Models.Enums.FeederType;

namespace Cyrinia.LayersStruct.PPBlocksCollection;

public sealed partial class PPBlocksCollectionBuilder : IPPBlocksCollectionBuilder
{
    /// <summary>
    /// Pushes back what the new slot last retracted plus the material's extra tool-change length,
    /// then retracts again by the travel retraction plus the printer's additional retract. Example:
    /// last value -2 and extra 0.5 give an unretract of 2.5; travel retraction 1 and additional 0.2
    /// give a retract of 1.2.
    /// </summary>
    public void AddUnretractAndRetractForNewExtruder(ISEMPP newSlot)
    {
        // A last value within 1e-4 of zero means nothing is left to restore, so no blocks are
        // emitted.
        if (Math.Abs(lastExtrudePlastic[newSlot.SlotIndex]) <= Math.Pow(10, -4))
        {
            return;
        }
        var material = newSlot.Material;
        var unretractLength = Math.Abs(lastExtrudePlastic[newSlot.SlotIndex])
            + material.ExtraLengthPOnToolChange.Total;
        var currentRetractLength =
            material.RetractionLengthOnTravel.Total > 0
            ? material.RetractionLengthOnTravel.Total +
            session.Printer.AdditionalRetract.Total
            : 0;

        // The cast assumes a plastic slot carries PlasticSettings; a mismatch throws
        // InvalidCastException.
        if (newSlot is ISEMPPPlastic slotPlastic)
        {
            AddExtrusionP(slotPlastic, ((PlasticSettings)material).ExtrusionSpeedP.Total, unretractLength);
            if (currentRetractLength > 0)
            {
                AddRetract(slotPlastic, currentRetractLength, ((PlasticSettings)material).RetractionSpeed.Total);
            }
        }

        if (newSlot is ISEMPPComposite slotComposite)
        {
            // Composite priming feeds plastic only; the fiber amount is zero.
            AddExtrusionPF(slotComposite, unretractLength, 0,
                       ((CompositeSettings)material).ExtrusionSpeedP.Total);
            if (currentRetractLength > 0)
            {
                AddRetract(slotComposite, currentRetractLength, ((CompositeSettings)material).RetractionSpeed.Total);
            }
        }
    }
    public void ExtruderUp(ISEMPP slot)
    {
        // The lift is scaled by 1000 and truncated to the integer units of IntPoint, so 0.5
        // becomes 500.
        var zLift = (int)(session.Printer.ZLiftOnToolchange.Total * 1000);
        var last = new IntPoint(LastPoint.X, LastPoint.Y, LastPoint.Z + zLift);

        AddTravel(slot, last);
    }

    /// <summary>
    /// With a tower, the travel keeps the current Z and moves only in X and Y to the tower's change
    /// point.
    /// </summary>
    public void ParkOnChangeExtruder(ISEMPP oldData, IWipeTower wt = null)
    {
        if (wt != null)
        {
            AddTravel(oldData, new IntPoint(wt.PointForChange.X, wt.PointForChange.Y, LastPoint.Z));
        }
        else
        {
            AddParking();
        }
    }

    /// <summary>
    /// Does nothing without a tower. Otherwise it moves to the change point at layer height, then
    /// traces the tower's clear polygon segment by segment.
    /// </summary>
    public void ClearExtruderAtWipeTower(ISEMPP slot, long currentLayerZ, IWipeTower wt = null)
    {
        if (wt != null)
        {
            AddTravel(slot,
                new IntPoint(wt.PointForChange.X, wt.PointForChange.Y, currentLayerZ));
            // Works on a clone so that setting Z does not alter the tower's own polygon. First()
            // throws if the polygon is empty.
            var clearPolygon = PolygonHelper.Clone(wt.ClearPolygon);
            PolygonHelper.SetZ(clearPolygon, currentLayerZ);
            var point = clearPolygon.First().StartPoint;
            AddTravel(slot, point, false, 30);
            foreach (var segment in clearPolygon)
            {
                AddTravel(slot, segment.EndPoint, false, 30);
            }
        }
    }

    /// <summary>
    /// Preheat time is the temperature gap divided by heat-up speed, e.g. (220-200)/5 = 4. The time
    /// planner maps that time to a block index and a ratio within that block.
    /// </summary>
    public void AddPreheat(ISEMPP newSlot)
    {
        var material = newSlot.Material;
        if (!material.EnablePreheat.Total)
        {
            return;
        }
        var heatSpeed = newSlot.Extruder.HeatupSpeed.Total;
        int index;
        double ratio;
        PPBlock splittedBlock;
        double preheatTimeT;
        preheatTimeT = (material.TemperaturePreheat.Total - material.TemperatureWait.Total) / heatSpeed;
        // Equal preheat and wait temperatures give zero time, so no heat-up is inserted.
        if (preheatTimeT == 0) { return; }
        double eps = 0.1;

        var timePlanner = PPBlocksBuilderHelper.CompatCreateTimePlanner(session.Printer);
        (index, ratio) = timePlanner.GetPreheatIndexAndSplitRatio(blocks, preheatTimeT);
        splittedBlock = blocks[index];
        // Splits only when both parts would be longer than eps, so no near-empty blocks are
        // created. After a split, index points at the second part.
        if (splittedBlock is ISplitBlock sSplittedBlock && sSplittedBlock.GetBlockLength() * ratio >
            eps && sSplittedBlock.GetBlockLength() * (1 - ratio) > eps)
        {
            var splittedBlocks = new List<PPBlock>();
            if (splittedBlock is Move splittedMove)
            {
                splittedBlocks = BlockHelper.SplitBlock(splittedMove, ratio);

            }
            if (splittedBlock is Travel splittedTravel)
            {
                splittedBlocks = BlockHelper.SplitBlock(splittedTravel, ratio);
            }
            if (splittedBlocks.Count > 0)
            {
                blocks.RemoveAt(index);
                blocks.InsertRange(index, splittedBlocks);
                index++;
            }

        }
        else if (ratio > 0.5)
        {
            index++;
        }

        var finalHeatup =
            blockFactory.CreateHeatupFast(newSlot.SlotIndex, material.TemperaturePreheat.Total);

        newSlot.Temperature = material.TemperaturePreheat.Total;

        // The insertion point is then adjusted for the planner's block buffer size before the
        // heat-up block goes in.
        helperWrapper.SplitToFillBufferIfNeed(index, eps, blocks, timePlanner.BlockBufferSize);
        index = helperWrapper.GetOffsetIndexByBufferSize(index, blocks, timePlanner.BlockBufferSize);
        blocks.Insert(index, finalHeatup);
    }

    /// <summary>
    /// Restores slot state without retraction, lifting or parking: there is no previous slot, and
    /// true is passed to ChangeExtruderToNew.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ApplyExtruderSlot(ISEMPP slot)
    {
        AddComment("Restore after change");
        AddSyncMotion();
        CoolInactiveExtruders(slot);
        SwitchOffActiveFan(slot);
        HeatUpActiveExtruder(slot);
        SwitchOffInactiveExtruder(slot);
        ChangeExtruderToNew(slot, null, true);
        UpdateFanIndex(slot);
        AddComment("Restore after change");
    }

    /// <summary>
    /// The order matters. The old slot is retracted and lifted before it moves, and heating is set
    /// before priming. When no previous slot exists, the lift uses the new slot.
    /// </summary>
    public void AddChangeExtruder(ISEMPP newSlot, IWipeTower wt = null)
    {
        var customText = session.Printer.GCodeBeforeExtruderChange.Total;
        var lastSlot = GetLastSlot();
        UpdateFanIndex(newSlot);
        AddComment("Change extruder");
        if (!string.IsNullOrEmpty(customText))
        {
            AddCustomText(customText);
        }

        AddSyncMotion();
        AddRetractForOldExtruder(lastSlot);
        ExtruderUp(lastSlot == null ? newSlot : lastSlot);
        ParkOnChangeExtruder(lastSlot, wt);
        CoolInactiveExtruders(newSlot);
        SwitchOffActiveFan(newSlot);
        AddPreheat(newSlot);
        HeatUpActiveExtruder(newSlot);
        if (session.Printer.DoUnretractBeforeToolChange.Total)
        {
            AddUnretractAndRetractForNewExtruder(newSlot);
        }

        // The old slot is wiped before the switch and the new slot after it. Unparking happens
        // only without a tower, since the tower path already ends on the tower.
        ClearExtruderAtWipeTower(lastSlot, CurrentZUM, wt);
        SwitchOffInactiveExtruder(newSlot);
        ChangeExtruderToNew(newSlot, lastSlot, false);
        if (wt == null)
        {
            AddUnparking();
        }

        ClearExtruderAtWipeTower(newSlot, CurrentZUM, wt);
        var postCustomText = session.Printer.GCodeAfterExtruderChange.Total;
        if (!string.IsNullOrEmpty(postCustomText))
        {
            AddCustomText(postCustomText);
        }

        AddComment("Change extruder");
    }

    /// <summary>
    /// Plastic slots reset only the plastic axis; composite slots reset both plastic and fiber.
    /// </summary>
    private void ResetAllExtrusion()
    {
        foreach (var data in plasticSlots)
        {
            AddResetExtrusionP(data);
        }

        foreach (var data in compositeSlots)
        {
            AddResetExtrusionP(data);
            AddResetExtrusionF(data);
        }
    }

    public void AddResetExtrusionP(ISEMPPPlastic data)
    {
        var block = blockFactory.CreateResetExtrusion(data.SlotIndex);
        // The plastic path resets the slot's consumption directly, while the composite overloads
        // go through PrinterState helpers.
        PrinterState.GetSlotById(data.SlotIndex).Consumption.ResetAmountPlastic();
        AddBlock(block);
    }

    public void AddResetExtrusionP(ISEMPPComposite data)
    {
        var block = blockFactory.CreateResetExtrusion(data.SlotIndex);
        PrinterState.ResetAmountPlasticAndAddToTotalBySlotId(data.SlotIndex);
        AddBlock(block);
    }

    public void AddResetExtrusionF(ISEMPPComposite data)
    {
        var block = blockFactory.CreateResetExtrusion(data.SlotIndex, FeederType.Fiber);
        PrinterState.ResetAmountFiberAndAddToTotalBySlotId(data.SlotIndex);
        AddBlock(block);
    }

    public ISEMPP GetLastSlot()
    {
        return lastSlot;
    }

    [ExcludeFromCodeCoverage]
    public void AddComment(string comment)
    {
        var block = blockFactory.CreateComment(comment);
        AddBlock(block);
    }

    public void AddCurrentEntityType(EntityType entityType)
    {
        // Both enums share a name, and the cast between them maps by numeric value, so their
        // members must keep matching values.
        PrinterState.CurrentEntityType = (Cyrinia.Aura.Models.Enums.EntityType)entityType;
        var block = blockFactory.CreateCurrentEntityType((Cyrinia.Aura.Models.Enums.EntityType)entityType);
        AddBlock(block);
    }

    public double GetTimeForSegments(List<Segment> polygon, int moveSpeed)
    {
        return PolygonHelper.GetTime(polygon, moveSpeed);
    }
}
