/*
 * Generates tetragrid fiber infill for a layer region. It combines the cellular fiber settings,
 * the tetragrid density and its fill, rib and side angles into TetragridFiberInfillData. It also
 * derives a layer height from the macro layer index and passes both to FiberInfillHelper, whose
 * segments and perimeters it returns. A null or empty area, or a zero tetragrid density, returns a
 * pair of nulls.
 */
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using InfillHelper = Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

namespace Cyrinia.EntityFiller
{
    public class FiberInfillProducerCellularTetragrid : FiberInfillProducer
    {
        public FiberInfillProducerCellularTetragrid(SessionSet sessionSet, ILayerStructFactory factory, UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType)
            : base(sessionSet, factory, helpers, absoluteZUM, layerIndex, fiberType)
        {

        }

        public override (List<PolygonFiber> extractedSegments, List<Segment> extractedPerimeters) GetInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet, int macroLayerIndex)
        {

            if (area == null || !area.Any())
            {
                return (null, null);
            }

            var SEW = sessionSet.Profile.InfillFCellularEWUM;

            int extendIntoPerimeters = sessionSet.Profile.InfillFCellularExtendIntoPerimetersUM;

            // The cut distance plus a fixed 5000; for example, 20000 gives 25000.
            int CRUM = sessionSet.InfillFiberSlot.ExtruderC.CutDistanceUM + 5000;

            var fillDensity = sessionSet.Profile.InfillFTetragridFillDensity;

            var p = sessionSet.Profile.InfillPCellularEWUM;

            // A zero density returns nulls before any infill data is built.
            if (fillDensity == 0)
            {
                return (null, null);
            }

            var fd = new InfillHelper.FiberInfillData(SEW, p/*EW стенок*/, sessionSet.Profile.InfillFCellularMinSegmentLengthUM, CRUM, extendIntoPerimeters);

            // The tetragrid data takes fill, rib and side angles on top of the shared fiber data.
            var tf = new InfillHelper.TetragridFiberInfillData(fd, fillDensity,
                sessionSet.Profile.InfillFTetragridFillAngle,
                sessionSet.Profile.InfillFTetragridRibsAngle, sessionSet.Profile.InfillFTetragridSideAngle);

            // The macro layer index times the macro layer height, plus the FL thickness, truncated
            // to int. For example, index 3 with a height of 200 and a thickness of 100 gives 700,
            // and index 0 gives just the FL thickness.
            var layerThickness = (int)(macroLayerIndex * sessionSet.Profile.MacroLayerHeightUM + sessionSet.Profile.FLThicknessUM);
            return _helpers.FiberInfillHelper.GetTetragridInfill(area, tf, layerThickness);
        }

    }
}
