/*
 * Turns print layers and post-processor code blocks into per-layer toolpath data for a code
 * viewer, running as a background work unit. DoWork first walks the print layers. It groups
 * consecutive layers that share a macro layer index into one MacroLayerVisualData and turns each
 * toolpath category (brim, skirt, supports, island insets and infills, wipe tower) into linear
 * motions at that layer's height. It then hands each code block, in order, to
 * GCodeUtil.SetCodeBlocks, passing the same ref variables to every call so each block sees what
 * the previous block left. Progress counts one step per layer plus one per block, and only the
 * block phase checks for cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Aura.GuiModels.CodeViewer;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Util;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using devDept;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Entities.Toolpath;
using devDept.Geometry;
using MSClipperLib;

namespace Cyrinia.Aura.Util;

/// <summary>
/// MacroLayerVisualData is appended to while DoWork runs, so it holds the finished result only
/// after DoWork returns.
/// </summary>
internal class CodeViewerWorkUnit : WorkUnit
{
    /// <summary>
    /// Read in order. SetGeometryData does nothing when this list is null or empty.
    /// </summary>
    private readonly List<IPrintLayer> _printLayers;
    /// <summary>
    /// Processed in order by DoWork, and its count adds to the total number of progress phases.
    /// </summary>
    private readonly List<PPBlock> _codeBlocks;

    /// <summary>
    /// Holds one entry per run of consecutive print layers that share a macro layer index. A macro
    /// index that comes back after a different one gets a second entry with the same number.
    /// </summary>
    public List<MacroLayerVisualData> MacroLayerVisualData;

    /// <summary>
    /// Keeps references to the caller's lists rather than copies, so changes the caller makes
    /// before DoWork runs are seen by it.
    /// </summary>
    public CodeViewerWorkUnit(List<IPrintLayer> printLayers, List<PPBlock> blocks)
    {
        _printLayers = printLayers;
        _codeBlocks = blocks;
        MacroLayerVisualData = [];
    }

    /// <summary>
    /// Appends every toolpath category of one island to the matching motion list of the micro
    /// layer, at the given height. A null category is skipped as a whole. Inset and fiber paths
    /// also skip polygons with no segments, and micro, overhang and solid micro infill skip entries
    /// whose SegmentPolygons is null.
    /// </summary>
    private void FillFromPrintIsland(MicroLayerVisualData microLayer, IPrintIsland island, double heightInMm)
    {
        // 0 Insets
        if (island.Insets0Plastic != null)
        {
            // Outer and inner loops of the first inset both go into the same Inset0 motion list,
            // outers first.
            foreach (var inset0 in island.Insets0Plastic)
            {
                foreach (var singleOuter in inset0.Outers)
                {
                    foreach (var polygon in singleOuter)
                    {
                        // An empty polygon would add no motions anyway, so skipping it only saves
                        // the call.
                        if (!polygon.Any()) continue;

                        AddTheGeometryPathData(polygon, microLayer.Inset0EntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }

                // The pattern is true for a null Inners as well as an empty one, and in both cases
                // the loop moves on to the next inset.
                if (inset0.Inners is not { Count: > 0 }) continue;

                foreach (var singleInner in inset0.Inners)
                {
                    foreach (var polygon in singleInner)
                    {
                        if (!polygon.Any()) continue;

                        AddTheGeometryPathData(polygon, microLayer.Inset0EntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }
            }
        }

        // MICRO INFILL
        if (island.MicroInfill != null)
        {
            foreach (var microInfill in island.MicroInfill)
            {
                if (microInfill.SegmentPolygons == null) continue;

                foreach (var singleInfill in microInfill.SegmentPolygons)
                {
                    foreach (var innerPerimeter in singleInfill)
                    {
                        // Each segment is wrapped in a one-element list so that
                        // AddTheGeometryPathData can be reused. The motions come out in the same
                        // order as if the whole segment list were passed at once.
                        var singleInfills = new List<Segment> { innerPerimeter };
                        AddTheGeometryPathData(singleInfills, microLayer.MicroInfillPlasticEntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }
            }
        }

        // MICRO INFILL OVERHANG
        if (island.OverhangMicroInfill != null)
        {
            foreach (var microInfill in island.OverhangMicroInfill)
            {
                if (microInfill.SegmentPolygons == null) continue;

                foreach (var singleInfillPerimeter in microInfill.SegmentPolygons)
                {
                    foreach (var singleInfill in singleInfillPerimeter)
                    {
                        var singleInfills = new List<Segment> { singleInfill };
                        // Overhang micro infill has its own motion list, separate from plain micro
                        // infill.
                        AddTheGeometryPathData(singleInfills, microLayer.OverhangMicroInfillEntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }
            }
        }

        // OVERHANG SOLID INFILL
        if (island.OverhangSolidInfill != null)
        {
            foreach (var overhangSolidInfill in island.OverhangSolidInfill)
            {
                if (overhangSolidInfill.SegmentPolygons == null) continue;

                foreach (var singleOverhangPerimeter in overhangSolidInfill.SegmentPolygons)
                {
                    foreach (var singleOverhang in singleOverhangPerimeter)
                    {
                        var lines = new List<Segment> { singleOverhang };
                        // Overhang solid infill likewise gets its own motion list.
                        AddTheGeometryPathData(lines, microLayer.OverhangSolidInfillEntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }
            }
        }

        // SOLID INFILL MICRO
        if (island.SolidMicroInfills != null)
        {
            foreach (var solidMicroInfill in island.SolidMicroInfills)
            {
                if (solidMicroInfill.SegmentPolygons == null) continue;

                foreach (var singleInfillPerimeter in solidMicroInfill.SegmentPolygons)
                {
                    foreach (var singleInfill in singleInfillPerimeter)
                    {
                        var singleInfills = new List<Segment> { singleInfill };
                        // Solid micro infill goes into the same InfillSolidPlastic list as the
                        // regular solid infill further down, so both show as one category.
                        AddTheGeometryPathData(singleInfills, microLayer.InfillSolidPlasticEntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }
            }
        }

        // X Inset
        if (island.InsetsXPlastic != null)
        {
            foreach (var insetXPlastic in island.InsetsXPlastic)
            {
                foreach (var singleOuter in insetXPlastic.Outers)
                {
                    foreach (var polygon in singleOuter)
                    {
                        if (!polygon.Any()) continue;

                        // X plastic insets follow the same outer-then-inner pattern as the first
                        // inset, but feed the InsetXp list.
                        AddTheGeometryPathData(polygon, microLayer.InsetXpEntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }

                if (insetXPlastic.Inners is not { Count: > 0 }) continue;

                foreach (var singleInner in insetXPlastic.Inners)
                {
                    foreach (var polygon in singleInner)
                    {
                        if (!polygon.Any()) continue;

                        AddTheGeometryPathData(polygon, microLayer.InsetXpEntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }
            }
        }

        // SOLID INFILL
        if (island.SolidInfills != null)
        {
            foreach (var solidInfill in island.SolidInfills)
            {
                foreach (var singleInfillPerimeter in solidInfill.SegmentPolygons)
                {
                    foreach (var singleInfill in singleInfillPerimeter)
                    {
                        var singleInfills = new List<Segment> { singleInfill };
                        AddTheGeometryPathData(singleInfills, microLayer.InfillSolidPlasticEntityList.ToolpathEntity.MotionList, heightInMm);
                    }
                }
            }
        }

        // CELLULAR INFILL
        if (island.CellularInfills != null)
        {
            foreach (var cellularInfill in island.CellularInfills)
            {
                foreach (var cellularSegmentPolygon in cellularInfill.SegmentPolygons)
                {
                    // Cellular polygons are passed whole, not one segment at a time. Empty ones
                    // simply add nothing.
                    AddTheGeometryPathData(cellularSegmentPolygon, microLayer.InfillCellularPlasticEntityList.ToolpathEntity.MotionList, heightInMm);
                }
            }
        }

        // X FIBER INSET
        if (island.InsetsXFiber != null)
        {
            foreach (var fiberInset in island.InsetsXFiber)
            {
                foreach (var polygon in fiberInset.Polygons)
                {
                    if (!polygon.Polygon.Any()) continue;

                    // Fiber polygons keep their segments in the Polygon property, which is both
                    // tested for emptiness and passed on.
                    AddTheGeometryPathData(polygon.Polygon, microLayer.InfillInsetXfEntityList.ToolpathEntity.MotionList, heightInMm);
                }
            }
        }

        // FIBER INFILL
        if (island.FiberInfill != null)
        {
            foreach (var fiberInfill in island.FiberInfill)
            {
                foreach (var polygon in fiberInfill.Polygons)
                {
                    if (!polygon.Polygon.Any()) continue;

                    // Fiber infill follows the same pattern as the X fiber insets, with its own
                    // motion list.
                    AddTheGeometryPathData(polygon.Polygon, microLayer.InfillFiberEntityList.ToolpathEntity.MotionList, heightInMm);
                }
            }
        }
    }

    /// <summary>
    /// Adds one LinearMotion per segment, from its start point to its end point, to the given list,
    /// keeping any motions already in it. Both points have their Z replaced by the layer height, so
    /// whatever Z GetPoint3D produces is discarded. All motions of one layer therefore lie in a
    /// single plane.
    /// </summary>
    private void AddTheGeometryPathData(List<Segment> geometryData, List<Motion> motionList, double zHeightInMm)
    {
        foreach (var segment in geometryData)
        {
            var point1 = GCodeUtil.GetPoint3D(segment.StartPoint);
            point1.Z = zHeightInMm;
            var point2 = GCodeUtil.GetPoint3D(segment.EndPoint);
            point2.Z = zHeightInMm;
            motionList.Add(new LinearMotion(point1, point2, motionType.Auto));
        }
    }

    /// <summary>
    /// Builds one MicroLayerVisualData per print layer, attaches it to a macro entry and fills it
    /// with motions, advancing progress by one for each layer. It does not check for cancellation,
    /// so a cancel request takes effect only once the block phase begins.
    /// </summary>
    private void SetGeometryData(BackgroundWorker worker, int totalPhases, string progressLabel, ref int progressIndicator)
    {
        if (_printLayers == null || !_printLayers.Any()) return;

        // Starts at -1 so that the first layer opens a new macro entry, unless its MacroLayerIndex
        // is -2.
        var previousLayer = -1;
        foreach (var printLayer in _printLayers)
        {
            // Both indices are shifted by one, so a MacroLayerIndex of 0 becomes 1.
            var macroLayerIndex = printLayer.MacroLayerIndex + 1;
            var layerIndex = printLayer.LayerIndex + 1;
            // Divides by 1000 and rounds to three decimals: 12345 becomes 12.345 and 200 becomes
            // 0.2. This value is also the Z used for every motion of the layer.
            var layerPosition = Math.Round(printLayer.AbsoluteZUM / 1000.0, 3);

            var newMicroLayer = new MicroLayerVisualData(layerIndex, layerPosition);

            // For layers with macro indices 0, 0, 1, 0, this creates entries 1 (two micro layers),
            // 2 (one) and 1 again (one).
            if (previousLayer != macroLayerIndex)
            {
                previousLayer = macroLayerIndex;
                var newMacroLayer = new MacroLayerVisualData(previousLayer, 0);
                newMacroLayer.MicroLayers.Add(newMicroLayer);
                MacroLayerVisualData.Add(newMacroLayer);
            }
            else
            {
                // This branch runs only after an earlier iteration added an entry, so the list is
                // not empty here. The one exception is the -2 case noted at previousLayer, where
                // the layer is dropped.
                MacroLayerVisualData.LastOrDefault()?.MicroLayers.Add(newMicroLayer);
            }
            // Brim and skirt loops are nested two levels deep. Each inner loop is a segment list
            // that is passed as it is.
            if (printLayer.ModelBrim != null && printLayer.ModelBrim.BrimLoops.Any())
            {
                foreach (var polygon in printLayer.ModelBrim.BrimLoops)
                {
                    foreach (var singlePolygonLoop in polygon)
                        AddTheGeometryPathData(singlePolygonLoop, newMicroLayer.BrimEntityList.ToolpathEntity.MotionList, layerPosition);
                }
            }

            if (printLayer.ModelSkirt != null && printLayer.ModelSkirt.SkirtLoops.Any())
            {
                foreach (var polygon in printLayer.ModelSkirt.SkirtLoops)
                {
                    foreach (var singlePolygonLoop in polygon)
                        AddTheGeometryPathData(singlePolygonLoop, newMicroLayer.SkirtEntityList.ToolpathEntity.MotionList, layerPosition);
                }
            }

            // Support THICK
            if (printLayer.SupportThick != null && printLayer.SupportThick.Any())
            {
                // Perimeters and infill of thick support both land in the SupportThick list,
                // perimeters first. Empty perimeters are skipped.
                foreach (var _support in printLayer.SupportThick)
                {
                    if (_support.Perimeters != null && _support.Perimeters.Any())
                    {
                        foreach (var innerPerimeter in _support.Perimeters)
                        {
                            if (!innerPerimeter.Any()) continue;

                            AddTheGeometryPathData(innerPerimeter, newMicroLayer.SupportThickEntityList.ToolpathEntity.MotionList, layerPosition);
                        }
                    }

                    if (_support.Infill != null && _support.Infill.Any())
                    {
                        foreach (var infill in _support.Infill)
                        {
                            AddTheGeometryPathData(infill, newMicroLayer.SupportThickEntityList.ToolpathEntity.MotionList, layerPosition);
                        }

                    }
                }
            }

            // SUPPORT THIN
            if (printLayer.SupportThin != null && printLayer.SupportThin.Any())
            {
                foreach (var suppportThin in printLayer.SupportThin)
                {
                    if (suppportThin.Perimeters != null && suppportThin.Perimeters.Any())
                    {
                        foreach (var singlePerimeter in suppportThin.Perimeters)
                        {
                            if (!singlePerimeter.Any()) continue;

                            AddTheGeometryPathData(singlePerimeter, newMicroLayer.SupportThickEntityList.ToolpathEntity.MotionList, layerPosition);
                        }
                    }

                    if (suppportThin.Infill != null && suppportThin.Infill.Any())
                    {
                        foreach (var infill in suppportThin.Infill)
                        {
                            AddTheGeometryPathData(infill, newMicroLayer.SupportThickEntityList.ToolpathEntity.MotionList, layerPosition);
                        }
                    }
                }
            }

            // SUPPORT INTERFACE
            if (printLayer.SupportInterface != null && printLayer.SupportInterface.Any())
            {
                foreach (var thickSupport in printLayer.SupportInterface)
                {
                    if (thickSupport.Perimeters != null && thickSupport.Perimeters.Any())
                    {
                        foreach (var singlePerimeter in thickSupport.Perimeters)
                        {
                            if (!singlePerimeter.Any()) continue;

                            // Interface perimeters and infill both feed the SupportInterface
                            // motion list.
                            AddTheGeometryPathData(singlePerimeter, newMicroLayer.SupportInterfaceEntityList.ToolpathEntity.MotionList, layerPosition);
                        }
                    }

                    if (thickSupport.Infill != null && thickSupport.Infill.Any())
                    {
                        foreach (var infill in thickSupport.Infill)
                        {
                            AddTheGeometryPathData(infill, newMicroLayer.SupportInterfaceEntityList.ToolpathEntity.MotionList, layerPosition);
                        }

                    }
                }
            }

            // MODELs
            foreach (var model in printLayer.Models)
            {
                // Each island of every model on this layer is added to the same micro layer, so
                // all models share its category lists.
                if (model.Islands != null && model.Islands.Any())
                {
                    foreach (var printIsland in model.Islands)
                    {
                        FillFromPrintIsland(newMicroLayer, printIsland, layerPosition);
                    }
                }
            }

            // WTPrintPolygons
            foreach (var wtPrintPolygon in printLayer.WTPrintPolygons)
            {
                // Wipe tower polygons go into their own list at the same layer height.
                AddTheGeometryPathData(wtPrintPolygon, newMicroLayer.WipeTowerEntityList.ToolpathEntity.MotionList, layerPosition);
            }

            // The progress counter is passed by ref, so the block phase in DoWork continues
            // counting from where the layer phase stopped.
            UpdateProgress(++progressIndicator, totalPhases, progressLabel, worker);
        }
    }


    /// <summary>
    /// Runs in two phases: geometry from the print layers, then the code blocks. The total is the
    /// layer count plus the block count, so 50 layers and 200 blocks give 250 steps, with progress
    /// at 50 after the geometry phase and at 250 after the last block.
    /// </summary>
    public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
    {
        var totalPhases = _printLayers.Count + _codeBlocks.Count;
        var progressIndicator = 0;
        var progressLabel = "Preparing Rendering Data...";

        // Stats Calc
        var currMode = SlotType.Support;
        var currID = 0;

        var startPosition = new IntPoint();

        var state = 0;
        MicroLayerVisualData currLayer = null;
        MacroLayerVisualData macroLayerVisualData = null;

        // ----->>>>> GEOMETRY DATA <<<<<-----

        SetGeometryData(worker, totalPhases, progressLabel, ref progressIndicator);

        // Only the block phase is guarded here. An exception from SetGeometryData propagates out
        // of DoWork.
        try
        {
            foreach (var codeBlock in _codeBlocks)
            {
                // Returning on cancel leaves MacroLayerVisualData holding all geometry but only
                // the blocks processed so far.
                if (!UpdateProgressAndCheckCancelled(++progressIndicator, totalPhases, progressLabel, worker, doWorkEventArgs)) return;

                // Receives both the shared result list and the ref state, so block processing can
                // work on the layer entries built during the geometry phase.
                GCodeUtil.SetCodeBlocks(
                    codeBlock,
                    MacroLayerVisualData,
                    ref macroLayerVisualData,
                    ref currLayer,
                    ref currMode,
                    ref currID,
                    ref startPosition,
                    ref state);

            }
        }
        catch (Exception e)
        {
            // An exception ends the block loop at the failing block and skips the remaining
            // blocks. After the message is written, DoWork returns normally.
            Console.WriteLine($"Error while processing code blocks: {e.Message}");
        }
    }
}
