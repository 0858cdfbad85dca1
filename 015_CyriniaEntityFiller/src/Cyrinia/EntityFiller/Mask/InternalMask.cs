/*
 * Extends BaseMask with a second polygon set, AreaRes, which starts from AllArea and can then be
 * narrowed by intersection. Construction builds a cellular infill producer from the profile's fill
 * type and, only when fiber infill is enabled, a fiber producer tied to the micro layer's Z and
 * index. Infill angles are stored through SetInfillAngles for later readers.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller.Mask;

public class InternalMask : BaseMask, IInfillAngles, ILayerEntity
{
    private List<List<List<IntPoint>>> areaRes;
    private readonly ICellularInfillProducer cellularInfillProducer;
    private readonly IFiberInfillProducer fiberInfillProducer;

    public List<List<List<IntPoint>>> AreaRes
    {
        get => areaRes;
        protected set => areaRes = value;
    }


    public ICellularInfillProducer CellularInfillProducer => cellularInfillProducer;
    /// <summary>
    /// This is null whenever the profile's GenerateFiberInfill is off, because the constructor
    /// assigns it only in that case.
    /// </summary>
    public IFiberInfillProducer FiberInfillProducer => fiberInfillProducer;
    private double _microInfillAngle;
    public double MicroInfillAngle
    {
        get => _microInfillAngle;
        private set => _microInfillAngle = value;
    }

    private double _cellularInfillAngle;
    public double CellularInfillAngle
    {
        get => _cellularInfillAngle;
        private set => _cellularInfillAngle = value;
    }



    public InternalMask(int priority, List<List<List<IntPoint>>> allArea, SessionSet sessionSet, LayerEntity layerEntity, MicroLayerBase microLayer, IEntityFillerFactory eff, UtilHelpers helpers, ILayerStructFactory layerStructFactory) : base(priority, allArea, sessionSet, layerEntity)
    {
        cellularInfillProducer = eff.CreateCellularInfillProducer(helpers.InfillHelperPlastic, sessionSet.Profile.InfillPCellularFillType);
        if (sessionSet.Profile.GenerateFiberInfill)
        {
            fiberInfillProducer = eff.CreateFiberInfillProducer(sessionSet, eff, layerStructFactory, helpers, microLayer.AbsoluteZUM, microLayer.LayerIndex);
        }
        AreaRes = AllArea.Clone();
    }



    public void CorrectAreaRes(List<List<List<IntPoint>>> areaForIntersect)
    {
        // Calls accumulate: each one keeps only the part of the current AreaRes that also lies
        // inside areaForIntersect.
        AreaRes = PolygonHelper.Clone(PolygonHelper.Intersect(AreaRes, areaForIntersect));
    }

    public override void TrimByOtherMask(BaseMask otherMask)
    {
        base.TrimByOtherMask(otherMask);
        // AreaRes is rebuilt from AllArea after the base trim, so narrowing from earlier
        // CorrectAreaRes calls is replaced; apply CorrectAreaRes afterwards if it should still
        // hold.
        AreaRes = PolygonHelper.Clone(AllArea);
    }

    public void SetInfillAngles(double layerZUM, double microInfillAngle, double cellularInfillAngle)
    {
        MicroInfillAngle = microInfillAngle;
        CellularInfillAngle = cellularInfillAngle;
    }
}
