/*
 * Generates anisogrid fiber infill for a layer region by reading the cellular fiber and anisogrid
 * settings from the session profile and the fiber extruder. It packs them into FiberInfillData,
 * wraps that in AnisogridFiberInfillData and passes it with the area to the shared
 * FiberInfillHelper. The helper's extracted segments and perimeters are returned as they are. A
 * null or empty area, or a zero anisogrid fill density, returns a pair of nulls instead.
 */
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using InfillHelper = Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

namespace Cyrinia.EntityFiller
{
    public class FiberInfillProducerCellularAnisogrid : FiberInfillProducer
    {
        public FiberInfillProducerCellularAnisogrid(SessionSet sessionSet, ILayerStructFactory factory, UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType)
            : base(sessionSet, factory, helpers, absoluteZUM, layerIndex, fiberType)
        {

        }

        public override (List<PolygonFiber> extractedSegments, List<Segment> extractedPerimeters) GetInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet, int macroLayerIndex)
        {

            // Callers get nulls rather than empty lists here, so they must check for null.
            if (area == null || !area.Any())
            {
                return (null, null);
            }

            var SEW = sessionSet.Profile.InfillFCellularEWUM;

            

            int extendIntoPerimeters = sessionSet.Profile.InfillFCellularExtendIntoPerimetersUM;
            
            // The extruder's cut distance plus a fixed 5000; for example, a cut distance of 20000
            // gives 25000.
            int CRUM = sessionSet.InfillFiberSlot.ExtruderC.CutDistanceUM + 5000;

            var fillDensity = sessionSet.Profile.InfillFAnisogridFillDensity;

            var p = sessionSet.Profile.InfillPCellularEWUM;

            // True only for Normal rib placement; any other placement passes false.
            var fbPlacement = (sessionSet.Profile.InfillFAnisogridRibPlacement == AnisogridRibPlacement.Normal);

            // A zero density returns before any helper data is built.
            if (fillDensity == 0)
            {
                return (null, null);
            }

            var fd = new InfillHelper.FiberInfillData(SEW, p/*EW стенок*/, sessionSet.Profile.InfillFCellularMinSegmentLengthUM, CRUM, extendIntoPerimeters);

            var af = new InfillHelper.AnisogridFiberInfillData(fd, fillDensity, sessionSet.Profile.InfillFAnisogridFillAngle, sessionSet.Profile.InfillFAnisogridRibsAngle, fbPlacement);

            return _helpers.FiberInfillHelper.GetAnisogridInfill(area, af);

        }


    }
}
