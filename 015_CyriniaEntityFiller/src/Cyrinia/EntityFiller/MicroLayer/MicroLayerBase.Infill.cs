using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller.MicroLayer;

// The steps of the micro layer that SlicedModel and MicroLayerBase call and no fragment defines.
public abstract partial class MicroLayerBase
{
    /// <summary>Index of the slice within its macro layer (matches Slicer.LayerData.SliceIndex).</summary>
    public int SubLayerIndex { get; set; }

    /// <summary>
    /// Cellular plastic infill of the area left after insets, solid infill and fibre (layers flagged CellularInfill),
    /// for the layer and for each of its internal masks with the mask's own settings.
    /// </summary>
    public void GenerateCellularInfill()
    {
        UpdateInternalMasksAreaRes();

        var area = GetAreaResWithoutMasks();
        if (CellularInfillProducer != null)
            AddCellularInfills(area, SessionSet, LayerEntity, CellularInfillProducer, _cellularInfillAngle, LayerIndex);

        foreach (var mask in InternalMasks)
        {
            if (mask.CellularInfillProducer == null || !mask.AreaRes.TrueAny())
                continue;

            AddCellularInfills(mask.AreaRes, mask.SessionSet, mask.LayerEntity, mask.CellularInfillProducer,
                mask.CellularInfillAngle, LayerIndex);
        }
    }

    /// <summary>
    /// Fibre infill of an area through the producer of its session: the fibre paths go to the fibre infill,
    /// the plastic walls a cellular fibre pattern comes with go to the cellular infill in fibre.
    /// Returns the area the fibre took (all of it when any fibre was laid).
    /// </summary>
    protected List<List<List<IntPoint>>> AddFiberInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet, IFiberInfillProducer producer)
    {
        var taken = new List<List<List<IntPoint>>>();
        if (producer == null || !area.TrueAny())
            return taken;

        var (polygons, plastic) = producer.GetInfills(area, sessionSet, MacroLayerIndex);

        if (polygons.TrueAny())
        {
            var fiberInfill = sessionSet.Profile.InfillFType == FiberInfillType.Solid
                ? _layerStructFactory.CreateFiberInfillSolid(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex)
                : _layerStructFactory.CreateFiberInfillCellular(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);
            fiberInfill.Polygons.AddRange(polygons);
            _fiberInfill ??= new List<IFiberInfill>();
            _fiberInfill.Add(fiberInfill);
            taken.AddRange(area);
        }

        if (plastic.TrueAny())
        {
            var cellularInfill = _layerStructFactory.CreateCellularInfill(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);
            cellularInfill.SegmentPolygons.AddRange(plastic.Select(segment => new List<Segment> { segment }));
            _cellularInfillsInFiber ??= new List<ICellularInfill>();
            _cellularInfillsInFiber.Add(cellularInfill);
        }

        return taken;
    }

    protected void GenerateSolidInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet)
    {
        if (!area.TrueAny())
            return;

        var solidFill = _entityFillerHelper.GenerateInfill(area, sessionSet.Profile.InfillPSolidEWUM, _solidInfillAngle,
            ((ProfileTotal)sessionSet.Profile).InfillExtendIntoPerimeterUM);
        if (!solidFill.TrueAny())
            return;

        var solidInfill = _layerStructFactory.CreateSolidInfill(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);
        solidInfill.SegmentPolygons.AddRange(solidFill);
        _solidInfills ??= new List<ISolidInfill>();
        _solidInfills.Add(solidInfill);
    }

    protected void GenerateOverhangSolidInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet)
    {
        if (!area.TrueAny())
            return;

        var angle = ((ProfileTotal)sessionSet.Profile).GenerateSupport ? sessionSet.Profile.GetOverhangInfillAngle() : _solidInfillAngle;
        var solidFill = _entityFillerHelper.GenerateInfill(area, sessionSet.Profile.InfillPSolidEWUM, angle,
            ((ProfileTotal)sessionSet.Profile).InfillExtendIntoPerimeterUM);
        if (!solidFill.TrueAny())
            return;

        var overhangInfill = _layerStructFactory.CreateOverhangSolidInfill(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);
        overhangInfill.SegmentPolygons.AddRange(solidFill);
        _overhangSolidInfill ??= new List<IOverhangSolidInfill>();
        _overhangSolidInfill.Add(overhangInfill);
    }

    protected void GenerateSolidMicroInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet)
    {
        if (!area.TrueAny())
            return;

        var microFill = _entityFillerHelper.GenerateInfill(area, sessionSet.Profile.GetEWUMInset0(LayerIndex), _solidInfillAngle,
            ((ProfileTotal)sessionSet.Profile).InfillExtendIntoPerimeterUM);
        if (!microFill.TrueAny())
            return;

        var microInfill = _layerStructFactory.CreateMicroInfill(sessionSet, _helpers.PolygonOptimizer, AbsoluteZUM, LayerIndex);
        microInfill.AreaOccupied.AddRange(area);
        microInfill.SegmentPolygons.AddRange(microFill);
        _solidMicroInfills ??= new List<IMicroInfill>();
        _solidMicroInfills.Add(microInfill);
    }

    protected void GenerateOverhangMicroInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet)
    {
        AddOverhangMicroInfill(area, sessionSet);
    }

    /// <summary>
    /// The X perimeters carry no strength setting of their own: the profile has none, so they keep
    /// the width and speed their loops were made with (the overhang pass changes only overhanging parts).
    /// </summary>
    public void SetXPerimeterStrength()
    {
    }

    /// <summary>Slows down and thins the parts of the X plastic perimeters that hang over the border of the layer below.</summary>
    public void SetXPerimeterOverhang(List<List<List<IntPoint>>> prevBorder)
    {
        if (_insetsXPlastic == null || !prevBorder.TrueAny())
            return;

        int speed = SessionSet.Profile.OverhangInsetPSpeed;
        double flow = SessionSet.Profile.OverhangInsetPFlowMultiplier;
        foreach (var insetXP in _insetsXPlastic)
        {
            _entityFillerHelper.MarkSegmentsAsOverhang(insetXP.Outers, prevBorder, speed, flow);
            _entityFillerHelper.MarkSegmentsAsOverhang(insetXP.Inners, prevBorder, speed, flow);
        }
    }

    /// <summary>Slows down and thins the parts of an outer wall that hang over the border of the layer below.</summary>
    protected void MarkInset0SegmentsAsOverhang(IInset0Plastic inset0, List<List<List<IntPoint>>> prevBorder)
    {
        if (inset0 == null || !prevBorder.TrueAny())
            return;

        int speed = SessionSet.Profile.OverhangInsetPSpeed;
        double flow = SessionSet.Profile.OverhangInsetPFlowMultiplier;
        _entityFillerHelper.MarkSegmentsAsOverhang(inset0.Outers, prevBorder, speed, flow);
        _entityFillerHelper.MarkSegmentsAsOverhang(inset0.Inners, prevBorder, speed, flow);
    }
}
