/*
 * Presents the helper's tri-hexagon generator as an ICellularInfillProducer. The stored helper
 * receives the caller's area, extrusion, density, angle and layer values, and GetTriHexagonInfill
 * produces the segment lists that are returned.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.EntityFiller
{
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerTriHexagon : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic helper;

        public CellularInfillProducerTriHexagon(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        /// <summary>
        /// The helper's list is returned as is, so the caller gets the same list objects the helper
        /// built; nothing is copied or filtered here.
        /// </summary>
        public List<List<Segment>> GetInfills(
            List<List<List<MSClipperLib.IntPoint>>> area,
            int ewUM,
            int infillPercent,
            double startingAngle,
            int extendIntoPerimeter,
            int layerIndex,
            double infillLayerHeight,
            long absoluteZUM)
            => this.helper.GetTriHexagonInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight);
    }
}
