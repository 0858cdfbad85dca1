/*
 * Turns a micro layer's area into cellular and micro infill from a producer's segments, starts
 * overhang marking on background tasks, and keeps the layer's mask collections consistent with
 * each other. Cellular infill is appended to a list that is created on first use, while micro
 * infill replaces any earlier one. Each new mask trims the masks already stored, so the newest
 * mask keeps any overlapping area. Full masks also cut their area out of AllArea. The
 * task-returning methods only start work, and callers must await the returned tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller.MicroLayer;

public abstract partial class MicroLayerBase : IInfillAngles, ILayerEntity, IExtrusionPathProvider
{
    private void AddCellularInfills(
        List<List<List<IntPoint>>> completeMicroLayerArea,
        SessionSet sessionSet,
        LayerEntity layerEntity,
        ICellularInfillProducer producer,
        double fillDensity,
        int angle)
    {
        // Produces nothing when the entity lacks the CellularInfill flag, when TrueAny finds
        // nothing in the area, or when the profile's cellular density is zero.
        if (!layerEntity.HasFlag(LayerEntity.CellularInfill) ||
            !completeMicroLayerArea.TrueAny() || sessionSet.Profile.InfillPCellularFillDensity == 0) return;

        var subLayerEntityWidthUM = sessionSet.Profile.InfillPCellularEWUM;
        var cellularFillD = sessionSet.Profile.InfillPCellularFillDensity;
        var infillExtendIntoPerimUm = sessionSet.Profile.InfillExtendIntoPerimeterUM;
        // The division is done in floating point, so a 300 macro height with a ratio of 8 gives
        // 37.5 rather than a truncated 37.
        var densitySubLayer = (double)sessionSet.Profile.MacroLayerHeight / sessionSet.Profile.InfillRatioToMacro;
        var zUM = AbsoluteZUM;

        var cellularSegments = producer.GetInfills(
            completeMicroLayerArea,
            subLayerEntityWidthUM,
            cellularFillD,
            fillDensity,
            infillExtendIntoPerimUm,
            angle,
            densitySubLayer,
            zUM);

        if (cellularSegments.TrueAny())
        {
            // The list stays null until some call yields segments, and each such call appends one
            // more cellular infill.
            _cellularInfills ??= [];
            var cellularInfill = _layerStructFactory.CreateCellularInfill(
                sessionSet,
                _helpers.PolygonOptimizer,
                AbsoluteZUM,
                LayerIndex);

            cellularInfill.SegmentPolygons.AddRange(cellularSegments);
            _cellularInfills.Add(cellularInfill);
        }
    }

    /// <summary>
    /// Matches AddCellularInfills, except that there is no layer entity flag check and the input
    /// area is stored as the infill's occupied area.
    /// </summary>
    private void AddMicroInfills(
        List<List<List<IntPoint>>> completeMicroLayerArea,
        SessionSet sessionSet,
        ICellularInfillProducer producer,
        double fillDensity,
        int angle)
    {
        if (!completeMicroLayerArea.TrueAny() || sessionSet.Profile.InfillPCellularFillDensity == 0) return;

        var subLayerEntityWidthUM = sessionSet.Profile.InfillPCellularEWUM;
        var cellularFillD = sessionSet.Profile.InfillPCellularFillDensity;
        var infillExtendIntoPerimUm = sessionSet.Profile.InfillExtendIntoPerimeterUM;
        var densitySubLayer = (double)sessionSet.Profile.MacroLayerHeight / sessionSet.Profile.InfillRatioToMacro;
        var zUM = AbsoluteZUM;

        var cellularSegments = producer.GetInfills(
            completeMicroLayerArea,
            subLayerEntityWidthUM,
            cellularFillD,
            fillDensity,
            infillExtendIntoPerimUm,
            angle,
            densitySubLayer,
            zUM);

        if (cellularSegments.TrueAny())
        {
            var microInfill = _layerStructFactory.CreateMicroInfill(
                sessionSet,
                _helpers.PolygonOptimizer,
                AbsoluteZUM,
                LayerIndex);

            microInfill.AreaOccupied.AddRange(completeMicroLayerArea);
            microInfill.SegmentPolygons.AddRange(cellularSegments);
            // Assignment replaces any earlier micro infill, so only the latest call that yields
            // segments survives. A call with no segments leaves the previous one in place.
            _microInfill = [microInfill];
        }
    }

    public List<Task> GetTasksForMarkSegmentsAsOverhangInset0(
        List<List<List<IntPoint>>> prevBorder,
        CancellationToken token = default)
    {
        List<Task> tasks = [];
        // Returns an empty list, not null, when there are no plastic inset0 entries.
        if (_insets0Plastic == null) return tasks;

        foreach (var inset0 in _insets0Plastic)
            tasks.Add(Task.Run(() =>
                MarkInset0SegmentsAsOverhang(inset0, prevBorder), token));

        return tasks;
    }

    public List<Task> GetTasksForMarkSegmentsAsOverhangInsetXP(
        List<List<List<IntPoint>>> prevBorder,
        CancellationToken token = default)
    {
        // Both tasks run concurrently on the same instance, with no ordering between the strength
        // and overhang passes.
        var task1 = Task.Run(() => this.SetXPerimeterStrength(), token);

        var task2 = Task.Run(() => this.SetXPerimeterOverhang(prevBorder), token);
        return [task1, task2];
    }

    public void AddMask(MaskType maskType, List<List<List<IntPoint>>> maskArea, SessionSet sessionSet,
        LayerEntity layerEntity, int priority)
    {
        // An empty mask area creates no mask and changes nothing.
        if (maskArea.Count == 0) return;

        switch (maskType)
        {
            case MaskType.BlockSupport:
                var blockSupportMask = new BlockSupportMask(priority, maskArea, sessionSet, layerEntity);
                // The new mask trims every existing block and enforce mask before it is added, so
                // it never trims itself and wins over older overlapping masks of both support
                // kinds.
                SupportBlockMasks.ForEach(mask => mask.TrimByOtherMask(blockSupportMask));
                SupportEnforceMasks.ForEach(mask => mask.TrimByOtherMask(blockSupportMask));
                SupportBlockMasks.Add(blockSupportMask);
                return;
            case MaskType.EnforceSupport:
                var enforceSupportMask = new EnforceSupportMask(priority, maskArea, sessionSet, layerEntity);
                SupportEnforceMasks.ForEach(mask => mask.TrimByOtherMask(enforceSupportMask));
                SupportBlockMasks.ForEach(mask => mask.TrimByOtherMask(enforceSupportMask));
                SupportEnforceMasks.Add(enforceSupportMask);
                return;
            case MaskType.InternalChanges:
            {
                var internalMask = new InternalMask(priority, maskArea, sessionSet, layerEntity, this,
                    _entityFillerFactory, _helpers, _layerStructFactory);

                // The mask is added before the trim loop, so the loop also calls TrimByOtherMask
                // on the new mask with itself as argument.
                InternalMasks.Add(internalMask);
                internalMask.TrimByLayerArea(AllArea);
                InternalMasks.ForEach(mask => mask.TrimByOtherMask(internalMask));
                // Full masks are trimmed by internal masks as well.
                _fullMasks.ForEach(mask => mask.TrimByOtherMask(internalMask));
                return;
            }
            case MaskType.Full:
                var fullMask = new FullMask(priority, maskArea, sessionSet, layerEntity);
                // The mask is clipped to the layer first. Its area is then removed from AllArea,
                // so later internal masks clipped to AllArea exclude it.
                fullMask.TrimByLayerArea(AllArea);
                AllArea = PolygonHelper.Difference(AllArea, fullMask.AllArea, SPLIT_ISLAND_MIN_DISTANCE);
                // As with internal masks, it is added before the loop, so it is also passed to its
                // own TrimByOtherMask.
                _fullMasks.Add(fullMask);
                InternalMasks.ForEach(mask => mask.TrimByOtherMask(fullMask));
                _fullMasks.ForEach(mask => mask.TrimByOtherMask(fullMask));
                return;
            default:
                throw new ArgumentOutOfRangeException(nameof(maskType), maskType, null);
        }
    }

    public void UpdateInternalMasksAreaRes()
    {
        InternalMasks.ForEach(CorrectMaskArea);
    }

    public List<List<List<IntPoint>>> GetAreaResWithoutMasks()
    {
        // Cloning means the result is never the same list as AreaRes, even when there are no
        // internal masks to subtract.
        var areaRes = PolygonHelper.Clone(AreaRes);
        foreach (var internalMask in InternalMasks)
        {
            areaRes = PolygonHelper.Difference(areaRes, internalMask.AreaRes, SPLIT_ISLAND_MIN_DISTANCE);
        }

        return areaRes;
    }

    public IReadOnlyList<FullMask> GetFullMasks()
    {
        // A read-only view over the live list: callers cannot add or remove masks, but they see
        // later changes.
        return _fullMasks.AsReadOnly();
    }

    public FullMask? GetFullMaskByPriority(int priority)
    {
        // Returns the earliest added mask with a matching priority, or null if none matches.
        return _fullMasks.FirstOrDefault(m => m.Priority == priority);
    }

    public void ClearFullMasks()
    {
        // Only the list is cleared. The holes that full masks cut into AllArea remain.
        _fullMasks.Clear();
    }
}
