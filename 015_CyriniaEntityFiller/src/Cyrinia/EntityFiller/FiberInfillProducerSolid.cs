using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using InfillHelper = Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

namespace Cyrinia.EntityFiller
{
    public class FiberInfillProducerSolid : FiberInfillProducer
    {
        public FiberInfillProducerSolid(SessionSet sessionSet, ILayerStructFactory factory, UtilHelpers helpers, long absoluteZUM, int layerIndex, FiberInfillType fiberType)
            : base(sessionSet, factory, helpers, absoluteZUM, layerIndex, fiberType)
        {

        }

        public override (List<PolygonFiber> extractedSegments, List<Segment> extractedPerimeters) GetInfills(List<List<List<IntPoint>>> area, SessionSet sessionSet, int macroLayerIndex)
        {
            if (area == null || !area.Any())
            {
                return (null, null);
            }

            var SEW = sessionSet.Profile.InfillFSolidEWUM;

            int extendIntoPerimeters = sessionSet.Profile.InfillFSolidExtendIntoPerimetersUM;

            int CRUM = sessionSet.InfillFiberSlot.ExtruderC.CutDistanceUM + 5000;

            var fd = new InfillHelper.FiberInfillData(SEW, sessionSet.Profile.InfillPSolidEWUM, sessionSet.Profile.InfillFSolidMinSegmentLengthUM, CRUM, extendIntoPerimeters);

            var sd = new InfillHelper.SolidFiberInfillData(fd, sessionSet.Profile.GetTrueAngles());

            return _helpers.FiberInfillHelper.GetSolidInfill(area, sd, macroLayerIndex);
        }
    }
}
