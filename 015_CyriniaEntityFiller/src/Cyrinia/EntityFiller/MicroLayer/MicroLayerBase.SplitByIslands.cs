/*
 * Splits the layer's stored print entities (insets, infills and fiber paths) into print islands,
 * one island per polygon group in the given area. Each group is grown by an offset distance, and
 * each entity list is cut to that grown area. Passes repeat with a larger distance until the layer
 * reports empty or the maximum distance is reached, so one group can produce islands in several
 * passes.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using MSClipperLib;

namespace Cyrinia.EntityFiller.MicroLayer;

public abstract partial class MicroLayerBase : IInfillAngles, ILayerEntity, IExtrusionPathProvider
{
    /// <summary>
    ///     Разделить слой на острова
    /// </summary>
    public List<IPrintIsland> SplitByIslands(List<List<List<IntPoint>>> area)
    {
        // The offset distance starts at the minimum, and the step is the finer first-stage step
        // until the switch below.
        var minDistance = SPLIT_ISLAND_MIN_DISTANCE;
        var distanceStep = SPLIT_ISLAND_DISTANCE_STEP_FIRST_STAGE;

        var r = new List<IPrintIsland>();

        // The loop stops when IsLayerEmpty reports nothing left, or once the offset reaches
        // SPLIT_ISLAND_MAX_DISTANCE. Each pass walks the same area list again.
        while (minDistance < SPLIT_ISLAND_MAX_DISTANCE && !IsLayerEmpty())
        {
            foreach (var poly in area)
            {
                // The island's outline is the group's first polygon, and the whole group is its
                // area. An empty group makes First() throw.
                var printIsland = new PrintIsland(
                    new List<List<IntPoint>> { poly.First() },
                    poly
                );
                // The group is grown by the current distance, and this grown area is what every
                // entity list below is cut to.
                var ClipPolygons = PolygonHelper.Offset(poly, minDistance, SPLIT_ISLAND_MIN_DISTANCE, true);
                // A null field leaves the matching island property unset. Cuts that come back with
                // no outers and no inners are dropped.
                if (_insets0Plastic != null)
                    printIsland.Insets0Plastic = _insets0Plastic
                        .Select(x => x.TakeInset0ByArea(ClipPolygons))
                        .Where(x => x.Outers.Count > 0 || x.Inners.Count > 0).ToList();
                if (_insetsXPlastic != null)
                    printIsland.InsetsXPlastic = _insetsXPlastic
                        .Select(x => x.TakeInsetXPByArea(ClipPolygons))
                        .Where(x => x.Outers.Count > 0 || x.Inners.Count > 0).ToList();
                if (_insetsXFiber != null)
                    printIsland.InsetsXFiber = _insetsXFiber
                        .Select(x => x.TakeInsetXFByArea(ClipPolygons))
                        .Where(x => x.Polygons.Count > 0).ToList();
                if (_solidInfills != null)
                    printIsland.SolidInfills = _solidInfills
                        .Select(x => x.TakeSolidInfillByArea(ClipPolygons))
                        .Where(x => x.SegmentPolygons.Count > 0).ToList();
                if (_fiberInfill != null)
                    printIsland.FiberInfill = _fiberInfill
                        .Select(x => x.TakeFiberInfillByArea(ClipPolygons))
                        .Where(x => x.Polygons.Count > 0).ToList();
                if (_microInfill != null)
                    printIsland.MicroInfill = _microInfill
                        .Select(x => x.TakeMicroInfillByArea(ClipPolygons))
                        .Where(x => x.SegmentPolygons.Count > 0).ToList();
                if (_overhangMicroInfill != null)
                    printIsland.OverhangMicroInfill = _overhangMicroInfill
                        .Select(x => x.TakeOverhangMicroInfillByArea(ClipPolygons))
                        .Where(x => x.SegmentPolygons.Count > 0).ToList();
                if (_overhangSolidInfill != null)
                    printIsland.OverhangSolidInfill = _overhangSolidInfill
                        .Select(x => x.TakeOverhangSolidInfillByArea(ClipPolygons))
                        .Where(x => x.SegmentPolygons.Count > 0).ToList();
                if (_solidMicroInfills != null)
                    printIsland.SolidMicroInfills = _solidMicroInfills
                        .Select(x => x.TakeMicroInfillByArea(ClipPolygons))
                        .Where(x => x.SegmentPolygons.Count > 0).ToList();
                if (_cellularInfills != null)
                    printIsland.CellularInfills = _cellularInfills
                        .Select(x => x.TakeCellularInfillByArea(ClipPolygons))
                        .Where(x => x.SegmentPolygons.Count > 0).ToList();
                // Cellular infill inside fiber gets no list of its own. It is appended to
                // CellularInfills, or becomes that list when no plain cellular infill was set.
                if (_cellularInfillsInFiber != null)
                {
                    var infills = _cellularInfillsInFiber
                        .Select(x => x.TakeCellularInfillByArea(ClipPolygons))
                        .Where(x => x.SegmentPolygons.Count > 0).ToList();
                    if (printIsland.CellularInfills == null)
                        printIsland.CellularInfills = infills;
                    else
                        printIsland.CellularInfills.AddRange(infills);
                }


                // An island is kept only if some entity fell inside its grown area.
                if (!printIsland.IsEmpty())
                    r.Add(printIsland);
            }

            // For example, with a minimum of 50 and a first step of 20, the distances are 50, 70,
            // …, 150, 170. At 170 the excess is 120, which is over 100, so the next distance is
            // 270 and later steps are 100.
            if (minDistance - SPLIT_ISLAND_MIN_DISTANCE > 100) distanceStep = 100;

            minDistance += distanceStep;
        }

        // The list holds islands from every pass in the order they were made, and it is empty if
        // no cut hit anything.
        return r;
    }
}
