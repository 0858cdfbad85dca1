using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Base of the fibre infill producers: keeps what the factory hands over and puts
    /// the fibre paths and their plastic perimeters into the layer structures.
    /// </summary>
    public abstract class FiberInfillProducer : IFiberInfillProducer
    {
        protected readonly SessionSet _sessionSet;
        protected readonly ILayerStructFactory _factory;
        protected readonly UtilHelpers _helpers;
        protected readonly long _absoluteZUM;
        protected readonly int _layerIndex;
        protected readonly FiberInfillType _fiberType;

        protected FiberInfillProducer(SessionSet sessionSet, ILayerStructFactory factory, UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType)
        {
            _sessionSet = sessionSet;
            _factory = factory;
            _helpers = helpers;
            _absoluteZUM = absoluteZUM;
            _layerIndex = layerIndex;
            _fiberType = fiberType;
        }

        public FiberInfillType FiberType => _fiberType;

        public abstract (List<PolygonFiber> extractedSegments, List<Segment> extractedPerimeters) GetInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet, int macroLayerIndex);

        (List<PolygonFiber>, List<Segment>) IFiberInfillProducer.GetInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet, int macroLayerIndex)
            => GetInfills(area, sessionSet, macroLayerIndex);

        public void FillIntoPrintIsland(IPrintIsland printIsland, List<PolygonFiber> polygonsAndTails, List<List<Segment>> plastic)
        {
            if (polygonsAndTails != null && polygonsAndTails.Count > 0)
            {
                var fiberInfill = _fiberType == FiberInfillType.Solid
                    ? _factory.CreateFiberInfillSolid(_sessionSet, _helpers.PolygonOptimizer, _absoluteZUM, _layerIndex)
                    : _factory.CreateFiberInfillCellular(_sessionSet, _helpers.PolygonOptimizer, _absoluteZUM, _layerIndex);
                fiberInfill.Polygons.AddRange(polygonsAndTails);
                printIsland.FiberInfill ??= new();
                printIsland.FiberInfill.Add(fiberInfill);
            }

            if (plastic != null && plastic.Any(x => x != null && x.Count > 0))
            {
                var cellularInfill = _factory.CreateCellularInfill(_sessionSet, _helpers.PolygonOptimizer, _absoluteZUM, _layerIndex);
                cellularInfill.SegmentPolygons.AddRange(plastic.Where(x => x != null && x.Count > 0));
                printIsland.CellularInfills ??= new();
                printIsland.CellularInfills.Add(cellularInfill);
            }
        }
    }
}
