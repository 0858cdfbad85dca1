/*
 * Turns leftover layer regions into solid micro infill, overhang micro infill and gap-fill
 * segments, and splits solid areas into supported and overhanging parts before they are filled.
 * The segment generators and the area splits come from _entityFillerHelper or EntityFillerHelper.
 * Each filled result is wrapped in an entity from _layerStructFactory that holds both the segments
 * and the area they occupy. That entity is appended to one of two shared lists, _microInfill or
 * _overhangMicroInfill. GenerateSolidInfill chooses, from the layer flags and the index of the
 * first infill or first inset0 layer, whether the SIA and SIAForMicro areas are split first.
 */
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.Slicer;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using MSClipperLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Cyrinia.EntityFiller.MicroLayer;

public abstract partial class MicroLayerBase : IInfillAngles, ILayerEntity, IExtrusionPathProvider
{
    /// <summary>
    /// Micro layer and Max Gap
    /// Заполнение сплошным инфилом, чтобы не делать много сегметов gap, 
    /// для экономиии ресурсов и не создавать глючных сегментов 
    /// </summary>
    /// <param name="areaForMicroInfill"></param>
    /// <param name="sessionSet"></param>
    protected void GenerateSolidMicroInfill(
        List<List<List<IntPoint>>> areaForMicroInfill, SessionSet sessionSet)
    {
        // Nothing is made for an empty area, or in spiral vase mode on any layer but layer 0, so
        // vase layers above the first get no micro infill.
        if (!areaForMicroInfill.TrueAny()
            || (((ProfileTotal)SessionSet.Profile).IsSpiralVase && LayerIndex != 0))
        {
            return;
        }

        // The line spacing is the outer wall extrusion width for this layer, so the fill lines
        // match that wall's width.
        int inset0 = sessionSet.Profile.GetEWUMInset0(LayerIndex);

        int extendValue = ((ProfileTotal)sessionSet.Profile).InfillExtendIntoPerimeterUM;

        // Lines run at _microInfillAngle and reach extendValue into the perimeter so they bond
        // with the wall.
        List<List<Segment>>? microFill = _entityFillerHelper.GenerateInfill(areaForMicroInfill, inset0, _microInfillAngle, extendValue);

        if (microFill.TrueAny())
        {
            var microInfill = _layerStructFactory
                .CreateMicroInfill(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);

            // Segments and area are stored together so later steps know both the paths and the
            // region they cover.
            microInfill.SegmentPolygons!.AddRange(microFill);
            microInfill.AreaOccupied!.AddRange(areaForMicroInfill);

            // Appends to the shared list when it already has entries; otherwise a new single-item
            // list replaces the field.
            if (_microInfill.TrueAny())
            {
                _microInfill!.AddRange(new List<IMicroInfill> { microInfill });
                return;
            }
            _microInfill = new List<IMicroInfill> { microInfill };
        }
    }

    private void AddOverhangMicroInfill(
        List<List<List<IntPoint>>> areaForMicroInfill, SessionSet sessionSet)
    {
        if (!areaForMicroInfill.TrueAny()) return;

        // Unlike the solid micro path, this uses the profile-wide Inset0EWUM rather than a
        // per-layer width.
        int inset0 = sessionSet.Profile.Inset0EWUM;
        double angle;
        // The switch on 0 with a guard works as an if/else: the overhang infill angle is used only
        // when support generation is on, and the micro infill angle otherwise.
        switch (0)
        {
            case int when ((ProfileTotal)sessionSet.Profile).GenerateSupport:
                angle = SessionSet.Profile.GetOverhangInfillAngle();
                break;
            default:
                angle = _microInfillAngle;
                break;
        }

        int extendValue = ((ProfileTotal)sessionSet.Profile).InfillExtendIntoPerimeterUM;

        var microFill = _entityFillerHelper.GenerateInfill(areaForMicroInfill, inset0, angle, extendValue);

        if (microFill.TrueAny())
        {
            var microInfill = _layerStructFactory
                .CreateOverhangMicroInfill(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);

            microInfill.AreaOccupied!.AddRange(areaForMicroInfill);
            microInfill.SegmentPolygons!.AddRange(microFill);

            if (_overhangMicroInfill.TrueAny())
            {
                _overhangMicroInfill!.AddRange(new List<IOverhangMicroInfill> { microInfill });
                return;
            }

            _overhangMicroInfill = new List<IOverhangMicroInfill> { microInfill };
        }
    }

    /// <summary>
    /// The returned regularArea holds only the slivers too narrow to survive an opening of nozzle
    /// diameter times MAX_GAP_WIDTH_COEFF, and overhangArea holds the rest of the input.
    /// </summary>
    private (List<List<List<IntPoint>>> overhangArea, List<List<List<IntPoint>>> regularArea) SplitRegularAndOverhangAreas(List<List<List<IntPoint>>> a)
    {
        var overhangArea = a.Clone();
        long inset0Ewum = ((ExtruderPSettings)(object)SessionSet.Inset0Slot.Extruder).NozzleDiameterUM;

        var regularArea = new List<List<List<IntPoint>>>();
        if (a != null)
        {
            foreach (var item in overhangArea)
            {
                // Shrinking by half the gap width and growing back is a morphological opening. For
                // example, with a product of 800 the shape shrinks by 400 and grows by 400, so a
                // 600-wide strip disappears and does not return.
                var offsetIn = PolygonHelper.Offset(item, (long)(-inset0Ewum * MAX_GAP_WIDTH_COEFF) / 2, 100, SPLIT_ISLAND_MIN_DISTANCE, true);
                var offsetOut = PolygonHelper.Offset(offsetIn, (long)(inset0Ewum * MAX_GAP_WIDTH_COEFF) / 2, 100, SPLIT_ISLAND_MIN_DISTANCE, true);
                // Subtracting the opened shape from the original leaves just the parts the opening
                // removed, which are the thin strips.
                var offsetDif = PolygonHelper.Difference(item, offsetOut, SPLIT_ISLAND_MIN_DISTANCE, false, true);

                // Rebuilds every point from only its X and Y into new lists before the result is
                // collected.
                offsetDif = offsetDif.Select(x => 
                {  
                    return x.Select(y=>y.Select(z=>new IntPoint(z.X, z.Y)).ToList()).ToList();
                }).ToList();


                regularArea.AddRange(offsetDif);
            }
        }

        // The thin pieces are cleaned and filtered together after all groups are processed.
        regularArea = PolygonHelper.CleanPolygons(regularArea, 50, false, 8 * 1000, 15 * 10000);

        // When nothing thin survives cleaning, the unchanged clone is returned as the whole wide
        // part.
        if (!regularArea.TrueAny())
        {
            return (overhangArea, new List<List<List<IntPoint>>>());
        }

        // The wide part is the input minus the cleaned thin pieces, so the two outputs do not
        // overlap.
        overhangArea = PolygonHelper.Difference(a, regularArea, SPLIT_ISLAND_MIN_DISTANCE, true, false);

        return (overhangArea, regularArea);
    }

    protected void GenerateFillGaps(List<List<List<IntPoint>>> areaForFillGaps, bool isOverhang)
    {
        if (!areaForFillGaps.TrueAny()) return;
        // The layer's outer wall extrusion width is used as the line spacing, while the width
        // limits below come from the nozzle diameter.
        int nozzle = SessionSet.Profile.GetEWUMInset0(LayerIndex);

        int minWidth = 0, maxWidth = 0;
        List<List<Segment>>? gap = null;

        //maximum length of gap filler between extrusion segments to place (external center)
        maxWidth = (int)(((ExtruderPSettings)(object)SessionSet.Inset0Slot.Extruder).NozzleDiameterUM * MAX_GAP_WIDTH_COEFF);
        //the minimum length of fill lines between extrusion segments to place
        minWidth = (int)(((ExtruderPSettings)(object)SessionSet.Inset0Slot.Extruder).NozzleDiameterUM * MIN_GAP_WIDTH_COEFF);

        // Only gaps between minWidth and maxWidth get thin fill lines, so too narrow gaps are left
        // empty and wider ones are left to other fills.
        gap = _entityFillerHelper.GenerateFillThinLines(areaForFillGaps, nozzle, maxWidth, minWidth);

        if (gap.TrueAny())
        {
            // isOverhang decides which shared list the gap fill joins and which kind of entity
            // wraps it.
            if (isOverhang)
            {
                var overhatFillGaps = _layerStructFactory.CreateOverhangMicroInfill(SessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);

                overhatFillGaps.SegmentPolygons!.AddRange(gap);
                overhatFillGaps.AreaOccupied!.AddRange(areaForFillGaps);

                if (_overhangMicroInfill.TrueAny())
                {
                    _overhangMicroInfill!.AddRange(new List<IOverhangMicroInfill> { overhatFillGaps });
                    return;
                }
                _overhangMicroInfill = new List<IOverhangMicroInfill> { overhatFillGaps };
            }
            else
            {
                var microFillGaps = _layerStructFactory.CreateMicroInfill(SessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);

                microFillGaps.AreaOccupied!.AddRange(areaForFillGaps);
                microFillGaps.SegmentPolygons!.AddRange(gap);

                if (_microInfill.TrueAny())
                {
                    _microInfill!.AddRange(new List<IMicroInfill> { microFillGaps });
                    return;
                }
                _microInfill = new List<IMicroInfill> { microFillGaps };
            }


        }

    }


    protected virtual void GenerateFillGaps(List<List<List<IntPoint>>> areaDiff,
        IReadOnlyList<List<List<IntPoint>>> prevBorder, SessionSet sessionSet)
    {
        // With overhang infill on, gaps are split against the previous layer's border. Gaps over
        // open space are filled as overhang micro infill, and gaps on support are filled as
        // regular micro infill.
        if (((ProfileTotal)sessionSet.Profile).GenerateOverhangInfill)
        {
            int countInsets = ((ProfileTotal)sessionSet.Profile).Inset0Count;
            int ewum = sessionSet.Profile.Inset0EWUM;

            // The reach given is the total width of the outer walls, for example 2 walls of 400
            // give 800, together with the profile's self-support distance.
            var gapTuple = _entityFillerHelper.GetRegularAndOverhangAreas(
                areaDiff, prevBorder, countInsets * ewum, sessionSet.Profile.SelfSupportDistanceUM);

            List<List<List<IntPoint>>> overhangArea = gapTuple.Item1;
            List<List<List<IntPoint>>> regularArea = gapTuple.Item2;

            GenerateFillGaps(overhangArea, true);
            GenerateFillGaps(regularArea, false);
        }
        else
        {
            GenerateFillGaps(areaDiff, false);
        }
    }

    /// <summary>
    /// Generates the solid infill if top/bottom layer. Inserts it in the correct order into the islands.
    /// 
    /// In order to prevent artifacts from the 0-inset: Solid regions should not be insetted by the innee diameter of the outer wall,
    /// because that has already been filled by the 0-inset wall.
    /// </summary>
    /// <param name="prevBorder"></param>
    /// <param name="firstInset0Index"></param>
    /// <param name="firstInfillPIndex"></param>
    /// <param name="sessionSet"></param>
    /// <param name="layer"></param>
    [ExcludeFromCodeCoverage]
    public void GenerateSolidInfill(
        IReadOnlyList<List<List<IntPoint>>> prevBorder, int firstInset0Index, int firstInfillPIndex, SessionSet sessionSet, LayerEntity layer)
    {
        // extendValue stays 0 unless overhang infill is enabled, and it is only used in the split
        // branches below, which also need that setting.
        int extendValue = 0;
        if (((ProfileTotal)sessionSet.Profile).GenerateOverhangInfill)
        {
            bool hasFiberPerimeter = ((ProfileTotal)sessionSet.Profile).GenerateFiberPerimeters;
            int inset0Count = ((ProfileTotal)sessionSet.Profile).Inset0Count;

            // With fiber perimeters the inner wall count comes from the outer-with-fiber setting
            // instead of the plain one.
            int insets = hasFiberPerimeter
                ? ((ProfileTotal)sessionSet.Profile).InsetXPOuterWithFiberCount
                : ((ProfileTotal)sessionSet.Profile).InsetXPCount;

            // This is the full wall stack width. For example, 1 outer wall of 400 plus 2 inner
            // walls of 450 gives 400 + 900 = 1300.
            extendValue = inset0Count * sessionSet.Profile.Inset0EWUM + insets * sessionSet.Profile.InsetXPEWUM;
        }

        // Both flag blocks can run on the same layer. The first fills SIA and the second fills
        // SIAForMicro, and each assumes its area is already set.
        if (layer.HasFlag(LayerEntity.MacroInfillSparse))
        {
            switch (0)
            {
                // Splitting happens only on the first infill layer and never on layer 0, which has
                // no layer below to overhang. Other layers send all of SIA to regular solid
                // infill.
                case int when LayerIndex != 0 && LayerIndex == firstInfillPIndex:

                    if (((ProfileTotal)sessionSet.Profile).GenerateOverhangInfill)
                    {
                        // Parts of SIA not supported by prevBorder within the wall stack reach
                        // plus self-support distance become overhang solid infill.
                        var (overhangArea, regularArea) = EntityFillerHelper.GetRegularAndOverhangAreas(
                            SIA!, prevBorder, extendValue, sessionSet.Profile.SelfSupportDistanceUM);

                        GenerateSolidInfills(regularArea, sessionSet);
                        GenerateOverhangSolidInfills(overhangArea, sessionSet);
                        break;
                    }

                    GenerateSolidInfills(SIA!, sessionSet);
                    break;

                default:
                    GenerateSolidInfills(SIA!, sessionSet);
                    break;
            }
        }

        if (layer.HasFlag(LayerEntity.Inset0AndInset1AndExtendInfill))
        {
            switch (0)
            {
                // The same choice keyed on the first inset0 layer decides whether SIAForMicro is
                // split into supported and overhanging micro infill.
                case int when LayerIndex != 0 && LayerIndex == firstInset0Index:
                    if (((ProfileTotal)sessionSet.Profile).GenerateOverhangInfill)
                    {
                        var (overhangArea, regularArea) = EntityFillerHelper.GetRegularAndOverhangAreas(
                            SIAForMicro!, prevBorder, extendValue, sessionSet.Profile.SelfSupportDistanceUM);

                        GenerateSolidMicroInfills(regularArea, sessionSet);
                        GenerateOverhangMicroInfills(overhangArea, sessionSet);
                        break;
                    }

                    GenerateSolidMicroInfills(SIAForMicro!, sessionSet);
                    break;

                default:
                    GenerateSolidMicroInfills(SIAForMicro!, sessionSet);
                    break;
            }
        }
    }
}
