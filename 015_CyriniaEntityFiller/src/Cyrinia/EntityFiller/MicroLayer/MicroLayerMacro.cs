/*
 * Turns one layer's resulting area into plastic insets (XP), fiber insets (XF) and support-in-area
 * polygons (SIA), shrinking AreaRes to what remains after each step. Each public Generate pass
 * first refreshes the internal masks, then splits the layer's own area and every mask's area by
 * their LayerEntity flags. Areas that match are processed island by island with their own
 * SessionSet, and the others pass through. The results become the new AreaRes. XP generation
 * appends to AreaInsetGaps, which AddGapsToSIA later folds into SIA, and XF generation both reads
 * and extends SIA, so the order of the passes matters.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.Slicer;
using Cyrinia.LayersStruct;

namespace Cyrinia.EntityFiller.MicroLayer
{
    public partial class MicroLayerMacro : MicroLayerBase
    {
        /// <summary>
        /// Adds no state of its own; every argument is handed to MicroLayerBase.
        /// </summary>
        public MicroLayerMacro(int absoluteZUM, int layerIndex, int macroLayerIndex, LayerEntity layerEntity, ILayerStructFactory geometryFact, SessionSet sessionSet, UtilHelpers helpers, IEntityFillerHelperWrapper entityFillerHelper, IEntityFillerFactory eff) : base(absoluteZUM, layerIndex, macroLayerIndex, layerEntity, geometryFact, sessionSet, helpers, entityFillerHelper, eff)
        { }

        /// <summary>
        /// Finds narrow strips of AreaRes, joins them with SIA and the recorded inset gaps, and
        /// then removes the resulting SIA from AreaRes.
        /// </summary>
        public void AddGapsToSIA()
        {
            // Gap widths are scaled from the nozzle of the infill plastic extruder, whatever
            // extruder later prints this area.
            var nozzleDiameterUM = (SessionSet.InfillPlasticCellularSlot.Extruder as ExtruderPSettings)!.NozzleDiameterUM;
            var offsetSIA = new List<List<List<IntPoint>>>();
            // Works on a clone so that the offsets below never alter AreaRes before the final
            // ChangeAreaRes.
            var clonedSIA = AreaRes != null ? PolygonHelper.Clone(AreaRes) : null;
            if (clonedSIA != null)
            {
                foreach (var polygon in clonedSIA)
                {
                    // A negative offset by half of nozzleDiameterUM * MAX_GAP_WIDTH_COEFF,
                    // followed at the next line by a positive offset of the same size, is a
                    // shrink-then-grow round trip that loses any part of the island narrower than
                    // that width.
                    var offsetInside = PolygonHelper.Offset(polygon, (long)(-nozzleDiameterUM * MAX_GAP_WIDTH_COEFF) / 2, 10, 10, true);
                    var insetIn = PolygonHelper.Offset(offsetInside, (long)(nozzleDiameterUM * MAX_GAP_WIDTH_COEFF) / 2, 10, 10, true);
                    // Subtracting the round-trip result from the original island leaves just those
                    // lost narrow strips.
                    var newPolygons = PolygonHelper.Difference(polygon, insetIn, 10, false, false);
                    // OffsetPolygons negates its amount, so this offsets by -1.5 nozzle widths
                    // (for example -600 for a 400 µm nozzle) and drops strips that vanish.
                    newPolygons = OffsetPolygons(newPolygons, (long)(nozzleDiameterUM * 1.5));
                    offsetSIA.AddRange(newPolygons.Select(p => PolygonHelper.Offset(p, 10, 10, false)).ToList());
                }
            }

            // The gap strips are unioned into the existing SIA rather than appended, so overlaps
            // collapse.
            SIA = PolygonHelper.UnionPoly(SIA, offsetSIA, false);
            SIA.AddRange(PolygonHelper.Clone(AreaInsetGaps));
            // Another pass through OffsetPolygons at 2 nozzle widths (Offset -800 for a 400 µm
            // nozzle) removes SIA pieces too thin to survive it.
            SIA = OffsetPolygons(SIA, nozzleDiameterUM * 2L);
            // joinedBusbarAreaSIA is only an alias of SIA, not a copy; the cleaned result is
            // written back into SIA.
            var joinedBusbarAreaSIA = SIA;
            joinedBusbarAreaSIA = PolygonHelper.CleanPolygons(joinedBusbarAreaSIA, 50, false, 8000, 150000);
            SIA = joinedBusbarAreaSIA;

            // With no SIA left, AreaRes is kept unchanged.
            if (!SIA?.TrueAny() ?? true) return;

            // Subtracting from the original AreaRes, not the clone, removes the SIA region from
            // the area later passes see.
            ChangeAreaRes(PolygonHelper.Difference(AreaRes, SIA, 10, true, false));
        }

        private List<List<List<IntPoint>>> OffsetPolygons(List<List<List<IntPoint>>> polygons, long amount)
        {
            // Null or empty input is returned as is; otherwise each island is offset by -amount
            // and islands whose result is empty are dropped.
            return polygons == null || !polygons.Any() ? polygons : polygons.Select(p => PolygonHelper.Offset(p, -amount)).Where(p => p is { Count: > 0 } && p.Any()).ToList();
        }

        /// <summary>
        /// Masks are refreshed before the area is split, so the mask areas read below match the
        /// current layer geometry.
        /// </summary>
        public void GenerateInsetXF()
        {
            UpdateInternalMasksAreaRes();

            var clonedAreaRes = GetAreaResWithoutMasks();
            var stripIslands = new List<(List<List<List<IntPoint>>>?, SessionSet)>();
            var resultArea = new List<List<List<IntPoint>>>();

            // When the layer is fiber, its whole mask-free area goes through fiber inset
            // generation; otherwise it is copied into the result unchanged.
            if (LayerEntity.HasFlag(LayerEntity.Fiber))
                stripIslands.Add((clonedAreaRes, this.SessionSet));
            else
            {
                if (clonedAreaRes?.TrueAny() ?? false)
                    resultArea.AddRange(clonedAreaRes);
            }

            foreach (var mask in InternalMasks)
            {
                // Each mask is handled with its own SessionSet, so masks can use fiber settings
                // that differ from the layer's.
                if (mask.LayerEntity.HasFlag(LayerEntity.Fiber))
                    stripIslands.Add((mask.AreaRes, mask.SessionSet));
                else
                {
                    if (mask.AreaRes?.TrueAny() ?? false)
                        resultArea.AddRange(PolygonHelper.Clone(mask.AreaRes));
                }
            }

            // Fiber results that are null or empty are skipped, so an island fully used by fiber
            // insets contributes nothing to the new AreaRes.
            resultArea.AddRange(stripIslands.Select(p => GenerateInsetXFiber(p.Item2, p.Item1)).Where(p => p?.TrueAny() ?? false).SelectMany(p => p!));
            ChangeAreaRes(resultArea);
        }

        protected List<List<List<IntPoint>>>? GenerateInsetXFiber(SessionSet sessionSet, List<List<List<IntPoint>>>? areaRes)
        {
            // Null or empty input returns null, which the caller's Where filter discards.
            if (!areaRes?.TrueAny() ?? true) return null;

            var areaResPf = new List<List<List<IntPoint>>>();
            foreach (var island in areaRes!)
            {
                var insetsXF = GenerateInsetXF(island, sessionSet);
                if (insetsXF?.TrueAny() ?? false)
                    areaResPf.AddRange(insetsXF);
            }
            return areaResPf;
        }

        /// <summary>
        /// Lays out outer and inner fiber perimeters in one island, records them in _insetsXFiber,
        /// adds their support areas to SIA, and returns the area left for later passes.
        /// </summary>
        protected List<List<List<IntPoint>>> GenerateInsetXF(List<List<IntPoint>> island, SessionSet sessionSet)
        {
            if (!island?.TrueAny() ?? true)
                return new List<List<List<IntPoint>>>();

            // && binds tighter than ||, so the island passes through unchanged when both fiber
            // counts are zero or when fiber perimeters are turned off.
            if (sessionSet.Profile.InsetFOuterCount == 0 && sessionSet.Profile.InsetFInnerCount == 0 || !sessionSet.Profile.GenerateFiberPerimeters)
                return new List<List<List<IntPoint>>> { PolygonHelper.Clone(island) };

            // Upper bound on inner-count increases, in the outer-first order, before the retry
            // loop falls back to the configured counts.
            const int externalDoublingTry = 30;
            var widthUM = sessionSet.Profile.InsetXFEWUM;

            var workingIslands = new List<List<List<IntPoint>>> { PolygonHelper.Clone(island) };
            // These counts are read by CalcOuters and CalcInners each time they run, so the retry
            // loops change what is generated just by changing these values.
            var remainingOuterCount = sessionSet.Profile.InsetFOuterCount;
            var remainingInnerCount = sessionSet.Profile.InsetFInnerCount;
            var cutDistance = ((sessionSet.InsetFiberSlot!.Extruder as ExtruderCSettings)!).CutDistanceUM;
            var minPerimeterLength = sessionSet.Profile.MinimumPerimeterLength.ToUM();
            // The profile value is scaled by 1000 before it is passed on, so 0.5 becomes 500.
            var maxArcSegmentLength = (int)(sessionSet.Profile.FiberMaxArcSegmentLength * 1000);
            var outerFibers = new List<PolygonFiber>();
            var outerOccupiedArea = new List<List<List<IntPoint>>>();
            var outerSupportArea = new List<List<List<IntPoint>>>();
            var outerGapAreas = new List<List<List<IntPoint>>>();
            var innerFibers = new List<PolygonFiber>();
            var innerOccupiedArea = new List<List<List<IntPoint>>>();
            var innerSupportArea = new List<List<List<IntPoint>>>();
            var innerGapAreas = new List<List<List<IntPoint>>>();
            // Order 0 lays outers on the island and inners in the outer gaps; order 1 does the
            // reverse. With any other value no calculation runs and every list stays empty.
            var calculationOrder = sessionSet.Profile.InsetXFCalcOrder;
            var mustGenerateFiberPerimeters = sessionSet.Profile.MustGenerateFiberPerimeters;
            var outerFinished = false;
            var innerFinished = false;

            // Without the must-generate option, each order makes a single attempt, with no count
            // changes.
            if (!mustGenerateFiberPerimeters)
            {
                if (calculationOrder == 0)
                {
                    CalcOuters(workingIslands);
                    CalcInners(outerGapAreas);
                }
                else if (calculationOrder == 1)
                {
                    CalcInners(workingIslands);
                    // When the inner pass yields no fibers, no occupied area and no support area,
                    // the state is cleared and the outer-first order is used instead.
                    if (InnersEmpty())
                    {
                        ResetFiberState();
                        CalcOuters(workingIslands);
                        CalcInners(outerGapAreas);
                    }
                    else
                        CalcOuters(innerGapAreas);
                }
            }
            else
            {
                var outerRetries = 0;
                var innerRetries = 0;
                var iterations = 0;
                // The configured counts are kept so that the retry branches can restore them.
                var originalOuterCount = remainingOuterCount;
                var originalInnerCount = remainingInnerCount;

                if (calculationOrder == 0)
                {
                    var innerTries = 0;
                    // Each pass recomputes outers with the current counts. A missing outer result
                    // raises the outer count, and a missing inner result raises the inner count,
                    // until both exist or a limit is hit.
                    while (!outerFinished)
                    {
                        CalcOuters(workingIslands);

                        // A zero outer count skips the outer-fiber check, so only inner success
                        // decides the outcome.
                        if (remainingOuterCount == 0)
                        {
                            CalcInners(outerGapAreas);
                            if (HasInnerFibers())
                            {
                                outerFinished = true;
                                innerFinished = true;
                                innerTries = 0;
                            }
                            else
                            {
                                remainingInnerCount++;
                                innerRetries++;
                                innerTries++;
                            }
                        }
                        else if (HasOuterFibers())
                        {
                            CalcInners(outerGapAreas);
                            // With the inner count at zero, having outers is accepted and the loop
                            // ends with outerFinished still false.
                            if (remainingInnerCount == 0)
                                break;

                            if (HasInnerFibers())
                            {
                                outerFinished = true;
                                innerFinished = true;
                                innerTries = 0;
                            }
                            else
                            {
                                remainingInnerCount++;
                                innerRetries++;
                                innerTries++;
                            }
                        }
                        else
                        {
                            // outerRetries grows here but only the order-1 loop tests it; in this
                            // order the 100-iteration cap bounds repeated outer increases.
                            remainingOuterCount++;
                            outerRetries++;
                        }

                        // innerTries is not cleared by the every-10 reset below, so it counts all
                        // inner increases; at 30 (three rounds of ten) the configured counts are
                        // restored, computed once, and accepted.
                        if (innerTries >= externalDoublingTry)
                        {
                            remainingOuterCount = originalOuterCount;
                            remainingInnerCount = originalInnerCount;
                            ResetFiberState();
                            CalcOuters(workingIslands);
                            CalcInners(outerGapAreas);
                            outerFinished = HasOuterFibers();
                            innerFinished = false;
                            break;
                        }

                        // After ten failed inner increases, one outer loop is given up to make
                        // room for inners, and the inner count starts again from its configured
                        // value.
                        if (innerRetries >= 10)
                        {
                            if (remainingOuterCount > 0)
                            {
                                remainingOuterCount--;
                                CalcOuters(workingIslands);
                                // If one fewer outer loop yields no outer fibers, the previous
                                // count is restored and recomputed, and the loop stops with the
                                // inners of the last pass.
                                if (!HasOuterFibers())
                                {
                                    remainingOuterCount++;
                                    CalcOuters(workingIslands);
                                    break;
                                }
                            }
                            remainingInnerCount = originalInnerCount;
                            innerRetries = 0;
                        }

                        iterations++;
                        // Hard cap, so the loop always ends even if neither side ever succeeds.
                        if (iterations >= 100)
                            break;
                    }
                }
                else if (calculationOrder == 1)
                {
                    // Mirror of the outer-first loop with inners computed first, except that it
                    // has no 30-try fallback.
                    while (!innerFinished)
                    {
                        CalcInners(workingIslands);

                        // A completely empty inner result switches once to the outer-first order
                        // and ends the loop; the finished flags are set only if both kinds of
                        // fiber appear.
                        if (InnersEmpty())
                        {
                            ResetFiberState();
                            CalcOuters(workingIslands);
                            CalcInners(outerGapAreas);
                            MarkFinishedIfBothGenerated();
                            break;
                        }

                        if (remainingInnerCount == 0)
                        {
                            CalcOuters(innerGapAreas);
                            if (HasOuterFibers())
                            {
                                outerFinished = true;
                                innerFinished = true;
                            }
                            else
                            {
                                remainingOuterCount++;
                                outerRetries++;
                            }
                        }
                        else if (HasInnerFibers())
                        {
                            CalcOuters(innerGapAreas);
                            // With the outer count at zero, having inners is accepted as is.
                            if (remainingOuterCount == 0)
                                break;

                            if (HasOuterFibers())
                            {
                                outerFinished = true;
                                innerFinished = true;
                            }
                            else
                            {
                                remainingOuterCount++;
                                outerRetries++;
                            }
                        }
                        else
                        {
                            remainingInnerCount++;
                            innerRetries++;
                        }

                        // After ten failed outer increases, one inner loop is given up and the
                        // outer count is restored.
                        if (outerRetries >= 10)
                        {
                            if (remainingInnerCount > 0)
                            {
                                remainingInnerCount--;
                                CalcInners(workingIslands);
                                if (!HasInnerFibers())
                                {
                                    remainingInnerCount++;
                                    CalcInners(workingIslands);
                                    break;
                                }
                            }
                            remainingOuterCount = originalOuterCount;
                            outerRetries = 0;
                        }

                        iterations++;
                        if (iterations >= 100)
                            break;
                    }
                }
            }

            // Outer fibers are placed before inner fibers in the result.
            var resultFiber = new List<PolygonFiber>();

            if (outerFibers?.TrueAny() ?? false)
                resultFiber.AddRange(outerFibers);

            if (innerFibers?.TrueAny() ?? false)
                resultFiber.AddRange(innerFibers);

            var totalOccupiedAreaBeforeRemoval = new List<List<List<IntPoint>>>();

            if (outerOccupiedArea?.TrueAny() ?? false)
                totalOccupiedAreaBeforeRemoval = PolygonHelper.UnionPoly(totalOccupiedAreaBeforeRemoval, outerOccupiedArea, false);

            if (innerOccupiedArea?.TrueAny() ?? false)
                totalOccupiedAreaBeforeRemoval = PolygonHelper.UnionPoly(totalOccupiedAreaBeforeRemoval, innerOccupiedArea, false);

            // SIA is created only when there is support area to add, so a null SIA stays null
            // otherwise.
            if (SIA == null)
            {
                if ((outerSupportArea?.TrueAny() ?? false) || (innerSupportArea?.TrueAny() ?? false))
                    SIA = new List<List<List<IntPoint>>>();
            }

            // Support areas are appended without a union, so they may overlap existing SIA
            // polygons.
            if (outerSupportArea?.TrueAny() ?? false)
                SIA!.AddRange(outerSupportArea);

            if (innerSupportArea?.TrueAny() ?? false)
                SIA!.AddRange(innerSupportArea);

            // A fiber inset layer is registered only when at least one fiber was produced; its
            // occupied area is the union of the outer and inner occupied areas.
            if (resultFiber.TrueAny())
            {
                var fiberLayer = _layerStructFactory.CreateInsetXFiber(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);
                fiberLayer.Polygons.AddRange(resultFiber);
                fiberLayer.AreaOccupied = PolygonHelper.UnionPoly(fiberLayer.AreaOccupied, totalOccupiedAreaBeforeRemoval, false);
                _insetsXFiber ??= new List<IInsetXFiber>();
                _insetsXFiber.Add(fiberLayer);
            }

            // innerGapAreas is the base in both orders. In order 1 it is the area around the
            // inners where outers were then placed, so the occupied area is subtracted next.
            var remainingArea = innerGapAreas;
            if (totalOccupiedAreaBeforeRemoval.TrueAny())
                remainingArea = PolygonHelper.Difference2(remainingArea, totalOccupiedAreaBeforeRemoval, true);
            // SIA covers the whole layer, including support areas added for earlier islands, so
            // those are removed here as well.
            if (SIA.TrueAny())
                remainingArea = PolygonHelper.Difference2(remainingArea, SIA, true);

            remainingArea = PolygonHelper.CleanPolygons(remainingArea, 10, false, 8000, 3000000);

            return remainingArea;

            // Overwrites all four outer lists of the enclosing method, so a call discards any
            // earlier outer result.
            void CalcOuters(List<List<List<IntPoint>>> areas)
            {
                (outerFibers, outerOccupiedArea, outerSupportArea, outerGapAreas) = _helpers.InsetFiberHelper.CalcInsetOuters(areas, widthUM, remainingOuterCount, minPerimeterLength, cutDistance + 15000, MacroLayerIndex, maxArcSegmentLength);
            }

            // Inners also get the enclosing area of the island, which is looked up again on each
            // call.
            void CalcInners(List<List<List<IntPoint>>> areas)
            {
                (innerFibers, innerOccupiedArea, innerSupportArea, innerGapAreas) = _helpers.InsetFiberHelper.CalcInsetInners(areas, widthUM, remainingInnerCount, GetEnclosingArea(island), minPerimeterLength, cutDistance + 15000, MacroLayerIndex, maxArcSegmentLength);
            }

            bool HasInnerFibers() => innerFibers.Count > 0;

            bool HasOuterFibers() => outerFibers.Count > 0;

            // Treats inners as empty only when fibers, occupied area and support area are all
            // missing.
            bool InnersEmpty() => innerFibers.Count == 0 && innerOccupiedArea.Count == 0 && innerSupportArea.Count == 0;

            // Restores the working island and clears all eight result lists; the counts and retry
            // counters are left unchanged.
            void ResetFiberState()
            {
                workingIslands = new List<List<List<IntPoint>>> { PolygonHelper.Clone(island) };
                outerFibers = new List<PolygonFiber>();
                outerOccupiedArea = new List<List<List<IntPoint>>>();
                outerSupportArea = new List<List<List<IntPoint>>>();
                outerGapAreas = new List<List<List<IntPoint>>>();
                innerFibers = new List<PolygonFiber>();
                innerOccupiedArea = new List<List<List<IntPoint>>>();
                innerSupportArea = new List<List<List<IntPoint>>>();
                innerGapAreas = new List<List<List<IntPoint>>>();
            }

            void MarkFinishedIfBothGenerated()
            {
                if (HasInnerFibers() && HasOuterFibers())
                {
                    outerFinished = true;
                    innerFinished = true;
                }
            }
        }

        /// <summary>
        /// Same split as GenerateInsetXF, but selects areas whose LayerEntity has the Plastic flag.
        /// </summary>
        public void GenerateInsetXPFirstPart()
        {
            UpdateInternalMasksAreaRes();

            var clonedAreaRes = GetAreaResWithoutMasks();
            var stripIslands = new List<(List<List<List<IntPoint>>>?, SessionSet)>();
            var resultArea = new List<List<List<IntPoint>>>();

            if (LayerEntity.HasFlag(LayerEntity.Plastic))
                stripIslands.Add((clonedAreaRes, this.SessionSet));
            else
            {
                if (clonedAreaRes?.TrueAny() ?? false)
                    resultArea.AddRange(clonedAreaRes);
            }

            foreach (var mask in InternalMasks)
            {
                if (mask.LayerEntity.HasFlag(LayerEntity.Plastic))
                    stripIslands.Add((mask.AreaRes, mask.SessionSet));
                else
                {
                    if (mask.AreaRes?.TrueAny() ?? false)
                        resultArea.AddRange(PolygonHelper.Clone(mask.AreaRes));
                }
            }

            resultArea.AddRange(stripIslands.Select(p => GenerateInsetXPFirstPart(p.Item2, p.Item1)).Where(p => p?.TrueAny() ?? false).SelectMany(p => p!));
            ChangeAreaRes(resultArea);
        }

        public void GenerateInsetXPSecondPart()
        {
            UpdateInternalMasksAreaRes();

            var clonedAreaRes = GetAreaResWithoutMasks();
            var stripIslands = new List<(List<List<List<IntPoint>>>?, SessionSet)>();
            var resultArea = new List<List<List<IntPoint>>>();

            // Only areas with both the Plastic and Fiber flags get a second plastic pass.
            if (LayerEntity.HasFlag(LayerEntity.Plastic) && LayerEntity.HasFlag(LayerEntity.Fiber))
                stripIslands.Add((clonedAreaRes, this.SessionSet));
            else
            {
                if (clonedAreaRes?.TrueAny() ?? false)
                    resultArea.AddRange(PolygonHelper.Clone(clonedAreaRes));
            }

            foreach (var mask in InternalMasks)
            {
                if (mask.LayerEntity.HasFlag(LayerEntity.Plastic) && mask.LayerEntity.HasFlag(LayerEntity.Fiber))
                    stripIslands.Add((mask.AreaRes, mask.SessionSet));
                else
                {
                    if (mask.AreaRes?.TrueAny() ?? false)
                        resultArea.AddRange(PolygonHelper.Clone(mask.AreaRes));
                }
            }

            resultArea.AddRange(stripIslands.Select(p => GenerateInsetXPSecondPart(p.Item2, p.Item1)).Where(p => p?.TrueAny() ?? false).SelectMany(p => p!));
            ChangeAreaRes(resultArea);
        }

        /// <summary>
        /// Builds LoopsCountForInsetXP plastic loops per island and returns the flattened, cloned
        /// remainder.
        /// </summary>
        public List<List<List<IntPoint>>>? GenerateInsetXPFirstPart(SessionSet sessionSet, List<List<List<IntPoint>>>? areaRes)
        {
            if (!areaRes?.TrueAny() ?? true) return null;

            var insetLoopsCount = sessionSet.Profile.LoopsCountForInsetXP;

            // Select is lazy, so GenerateInsetXP and its side effects on _insetsXPlastic and
            // AreaInsetGaps run only when the sequence is enumerated.
            return PolygonHelper.Clone(PolygonHelper.Flatten(
                areaRes!.Select(polygons =>
                    this.GenerateInsetXP(sessionSet, insetLoopsCount, polygons))));
        }

        public List<List<List<IntPoint>>>? GenerateInsetXPSecondPart(SessionSet sessionSet, List<List<List<IntPoint>>>? areaRes)
        {
            if (!areaRes?.TrueAny() ?? true) return null;

            // When fiber perimeters are off or the inner-with-fiber count is zero, the input list
            // itself is returned, not a copy.
            if ((!sessionSet.Profile.GenerateFiberPerimeters || sessionSet.Profile.InsetXPInnerWithFiberCount == 0))
                return areaRes;

            return PolygonHelper.Clone(PolygonHelper.Flatten(
                areaRes!.Select(polygons =>
                    this.GenerateInsetXP(sessionSet, sessionSet.Profile.InsetXPInnerWithFiberCount, polygons))));
        }

        protected IEnumerable<List<List<IntPoint>>> GenerateInsetXP(SessionSet sessionSet, int insetLoopsCount,
            List<List<IntPoint>> islands)
        {
            if (!islands?.TrueAny() ?? true)
                return new List<List<List<IntPoint>>>();

            // Extrusion width can vary with LayerIndex.
            var flpd = sessionSet.Profile.GetInsetXPlasticEWUM(LayerIndex);

            var insetsXP = _layerStructFactory.CreateInsetXPlastic(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);
            // The helper splits the island into the remaining polygons, outer and inner loops, and
            // no-man's-land gaps that no loop covers.
            var (polygonRemaining, outers, inners, noMansLand) = _helpers.InsetPlasticHelper.GenerateInsets(flpd, insetLoopsCount, islands, true, true, true);

            if (outers?.TrueAny() ?? false)
                insetsXP.Outers.AddRange(outers);
            if (inners?.TrueAny() ?? false)
                insetsXP.Inners.AddRange(inners);

            // An inset container is kept only if it holds at least one outer or inner loop.
            if ((insetsXP.Outers?.TrueAny() ?? false) || (insetsXP.Inners?.TrueAny() ?? false))
            {
                _insetsXPlastic ??= new List<IInsetXPlastic>();
                _insetsXPlastic.Add(insetsXP);
            }

            // These gaps reach SIA only when AddGapsToSIA runs after this method.
            if (noMansLand?.TrueAny() ?? false)
                AreaInsetGaps.AddRange(noMansLand);

            return polygonRemaining;
        }

        /// <summary>
        /// Merges outer and inner plastic loops that lie close together in every recorded inset
        /// container, using the extrusion settings of the given SessionSet.
        /// </summary>
        public void MergeCloseInsets(SessionSet sessionSet)
        {
            if (!_insetsXPlastic?.TrueAny() ?? true)
                return;

            foreach (var insetPlasticCollection in _insetsXPlastic!)
                MergeCloseInsets(insetPlasticCollection, sessionSet);
        }

        private void MergeCloseInsets(IInsetXPlastic? insetsXP, SessionSet sessionSet)
        {
            if (insetsXP == null)
                return;

            var flpd = sessionSet.Profile.GetInsetXPlasticEWUM(LayerIndex);
            // Merge distance is 1.7 nozzle widths minus the extrusion width; for example 400 µm
            // and 450 µm give 680 - 450 = 230.
            var maxDist = (long)(((sessionSet.InsetPlasticSlot!.Extruder as ExtruderPSettings)!).NozzleDiameterUM * 1.7 - flpd);
            // When both lists are empty this is -1 and the loop does not run.
            var internalLoopsCount = Math.Max(insetsXP.Outers.Count, insetsXP.Inners.Count) - 1;
            // Walking from the highest index down means that RemoveAt never shifts an entry not
            // yet visited.
            for (var index = internalLoopsCount; index >= 0; index--)
            {
                // A side with fewer loops passes null at the indices it lacks.
                var currentOutside = index < insetsXP.Outers.Count ? insetsXP.Outers[index] : null;
                var currentInside = index < insetsXP.Inners.Count ? insetsXP.Inners[index] : null;
                var (outsideMerged, insideMerged) = PolygonHelper.TryMergeInsets(currentOutside, currentInside, maxDist, flpd);

                // An empty merge result removes the loop at that index instead of storing an empty
                // entry.
                if (outsideMerged?.TrueAny() ?? false)
                    insetsXP.Outers[index] = outsideMerged;
                else if (index < insetsXP.Outers.Count)
                    insetsXP.Outers.RemoveAt(index);

                if (insideMerged?.TrueAny() ?? false)
                    insetsXP.Inners[index] = insideMerged;
                else if (index < insetsXP.Inners.Count)
                    insetsXP.Inners.RemoveAt(index);
            }
        }

        /// <summary>
        /// Finds the polygon in AllArea that encloses the island, using the layer's own SessionSet
        /// rather than that of the island.
        /// </summary>
        private List<List<IntPoint>> GetEnclosingArea(List<List<IntPoint>> island)
        {
            // With no plain or XP-with-fiber outer insets, the island is its own enclosing area.
            if (SessionSet.Profile.Inset0Count == 0 && SessionSet.Profile.InsetXPOuterWithFiberCount == 0)
                return island;
            // Tests only the first point of the first contour; the island was checked as non-empty
            // before inner calculation.
            var point = island.First().First();
            foreach (var areaAllAreasInLayer in AllArea!)
                if (PolygonHelper.IsInside(point, areaAllAreasInLayer))
                    return areaAllAreasInLayer;
            // Reached when no polygon in AllArea contains that point.
            throw new Exception();
        }
    }
}
