/*
 * Builds the outer perimeter (inset 0) of a model layer, then fills the space between it and the
 * macro layer with micro infill. GenerateInset0 fills AreaAfterInsetP0, BorderInset0, _insetP0Gaps
 * and _insets0Plastic, and GenerateMicroinfill reads them. GenerateMicroinfill subtracts
 * _areaMacroLayer, adds the perimeter gaps, and splits the result into solid and sparse parts. The
 * solid part goes to solid infill and, per internal mask, to AddMicroInfills; the sparse part goes
 * to gap filling. Solid infill may be split again, against the previous layer's border, into
 * overhanging and supported parts.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using IntPoint = MSClipperLib.IntPoint;

namespace Cyrinia.EntityFiller.MicroLayer;

public abstract partial class MicroLayerBase : IInfillAngles, ILayerEntity, IExtrusionPathProvider
{
    public void GenerateInset0()
    {
        // Layers without the MODEL flag keep whatever AreaAfterInsetP0 they already hold.
        if (!LayerEntity.HasFlag(LayerEntity.MODEL))
            return;

        // With no area, the empty area passes through unchanged, so later steps find nothing to
        // fill.
        if (!AllArea.TrueAny())
        {
            AreaAfterInsetP0 = AllArea;
            return;
        }
        
        var inset0 = SessionSet.Profile.GetEWUMInset0(LayerIndex);


        // With zero perimeter loops, the area is only shrunk by one perimeter width. That shrunk
        // area serves as both the fill area and the border, and both properties then refer to the
        // same list.
        if (SessionSet.Profile.Inset0Count == 0)
        {
            AreaAfterInsetP0 = PolygonHelper.Clone(EntityFillerHelper.GetInsetOuter(AllArea, inset0, SPLIT_ISLAND_MIN_DISTANCE)); //рамка НЕ снаружи от модели.
            BorderInset0 = AreaAfterInsetP0;
            return;
        }
        
        var res = new List<List<List<IntPoint>>>();

        var count = SessionSet.Profile.Inset0Count;

        // Each island is handled on its own. The area left inside its loops goes to res, and
        // narrow gaps between loops are kept in _insetP0Gaps for micro infill.
        foreach (var polygons in AllArea)
        {
            (var insetsP0, var outers, var inners, var gapsP0) = _helpers.InsetPlasticHelper.GenerateInsets(inset0, count, polygons, true, true);

            if (insetsP0.TrueAny())
            {
                res.AddRange(insetsP0);
            }

            if (gapsP0.TrueAny())
            {
                _insetP0Gaps.AddRange(gapsP0);
            }

            // A plastic perimeter object is made only for islands that produced at least one
            // non-empty outer loop, and empty loops are filtered out before storing.
            if (outers.TrueAny() && outers.Count(x => x.TrueAny()) > 0)
            {
                var inset0Plastic = _layerStructFactory.CreateInset0Plastic(SessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex, this);

                if (outers.Any())
                {
                    inset0Plastic.Outers.AddRange(outers.Where(x => x.TrueAny()));
                }

                if (inners.Any())
                {
                    inset0Plastic.Inners.AddRange(inners.Where(x => x.TrueAny()));
                }

                // The border uses only the first outer and first inner loop, taken as the start
                // points of their segments. It is widened by half a perimeter width, so a width of
                // 400 gives an offset of 200.
                var border = new List<List<IntPoint>>();

                if (inset0Plastic.Outers.TrueAny())
                {
                    border.AddRange(inset0Plastic.Outers.First()
                        .Where(x => x.TrueAny())
                        .Select(x => x.Select(x2 => x2.StartPoint).ToList())
                        .ToList());
                }

                if (inset0Plastic.Inners.TrueAny())
                {
                    border.AddRange(inset0Plastic.Inners.First()
                        .Where(x => x.TrueAny())
                        .Select(x => x.Select(x2 => x2.StartPoint).ToList())
                        .ToList());
                }

                if (border.TrueAny())
                {
                    BorderInset0.AddRange(
                        PolygonHelper.Offset(PolygonHelper.ProcessIntoSeparateIsland(border), inset0 / 2,
                            SPLIT_ISLAND_MIN_DISTANCE, false));
                }

                // The list is created lazily, so it stays null until the first island that yields
                // loops.
                if (_insets0Plastic == null)
                {
                    _insets0Plastic = new List<IInset0Plastic>();
                }

                _insets0Plastic.Add(inset0Plastic);
            }
        }

        AreaAfterInsetP0 = res;
    }

    public void GenerateMicroinfill(IReadOnlyList<List<List<IntPoint>>> prevBorder, int layerIndex)
    {
        if (!AreaAfterInsetP0.TrueAny() && !_insetP0Gaps.TrueAny()) 
            return;


        var area = new List<List<List<IntPoint>>>();

        if (AreaAfterInsetP0.TrueAny())
        {
            var massDefinition = PolygonHelper.Flatten(AreaAfterInsetP0);
            var massForFill = PolygonHelper.Flatten(_areaMacroLayer);

            // Micro infill covers the space inside the perimeters that the macro layer does not
            // fill.
            area = PolygonHelper.Difference(massDefinition, massForFill, SPLIT_ISLAND_MIN_DISTANCE);
        }

        if (_insetP0Gaps.TrueAny()) area.AddRange(_insetP0Gaps);


        // Cleaning with tolerance 50 may leave nothing, in which case the method stops.
        area = PolygonHelper.CleanPolygons(area, 50);

        if (!area.TrueAny())
            return;

       (List<List<List<IntPoint>>> areaSolid, List<List<List<IntPoint>>> areaSparse) = SplitRegularAndOverhangAreas(area);

        GenerateSolidMicroInfill(areaSolid, prevBorder, SessionSet);

        GenerateFillGaps(areaSparse, prevBorder, SessionSet);

        // The bitwise OR is positive when either count is positive and neither is negative, e.g. 3
        // | 0 = 3. Such profiles skip the mask-based infill below.
        if ((SessionSet.Profile.InfillSTopLayerCount | SessionSet.Profile.InfillSBottomLayerCount) > 0)
        {
            return;
        }

        // Each mask claims its overlap with the solid area. That overlap is removed from
        // areaSolid, so the layer's own settings apply only to what no mask covered.
        foreach (var internalMask in InternalMasks)
        {
            var maskArea = PolygonHelper.Intersect(areaSolid, internalMask.AllArea);
            areaSolid = PolygonHelper.Difference(areaSolid, maskArea, SPLIT_ISLAND_MIN_DISTANCE, true, false);

            // Infill is skipped when the mask's profile has fiber infill on and the macro layer is
            // empty.
            if (!internalMask.SessionSet.Profile.GenerateFiberInfill ||
                !IsAreaMacroLayerEmpty)
            {
                AddMicroInfills(maskArea, internalMask.SessionSet,
                    internalMask.CellularInfillProducer,
                    internalMask.MicroInfillAngle, layerIndex);
            }
        }

        if (!SessionSet.Profile.GenerateFiberInfill ||
            !IsAreaMacroLayerEmpty)
        {
            AddMicroInfills(areaSolid, SessionSet, CellularInfillProducer, _microInfillAngle, layerIndex);
        }

    }
    protected virtual void GenerateSolidMicroInfill(List<List<List<IntPoint>>> area, IReadOnlyList<List<List<IntPoint>>> prevBorder, SessionSet sessionSet)
    {
        if (sessionSet.Profile.GenerateOverhangInfill)
        {
             // Total perimeter width is loop count times one loop width, e.g. 2 × 400 = 800.
             // Together with the self-support distance, it is used to judge overhang against
             // prevBorder.
             var inset0 = sessionSet.Profile.Inset0Count *
                      sessionSet.Profile
                          .GetEWUMInset0(LayerIndex);

            (List<List<List<IntPoint>>> area1, List <List<List<IntPoint>>> areaWithoutOverhang) =
                _entityFillerHelper.GetRegularAndOverhangAreas(area, prevBorder, inset0, sessionSet.Profile.SelfSupportDistanceUM);

             // Overhanging parts get their own infill, and the supported remainder goes to the
             // plain solid overload.
             AddOverhangMicroInfill(area1, sessionSet);

             GenerateSolidMicroInfill(areaWithoutOverhang, sessionSet);

            return;
        }

        // Without overhang handling, the whole area is filled as solid.
        GenerateSolidMicroInfill(area, sessionSet);
    }
}
