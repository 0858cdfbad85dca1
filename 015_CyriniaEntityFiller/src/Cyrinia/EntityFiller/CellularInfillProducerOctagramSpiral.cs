/*
 * Adapts the shared plastic infill helper to the cellular infill producer interface, so code
 * holding only that interface gets octagram-spiral infill segments for a layer's area.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using MSClipperLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.EntityFiller
{
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerOctagramSpiral(InfillHelperPlastic infillHelper) : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic _infillHelper = infillHelper;

        /// <summary>
        /// Passes every argument unchanged, in declared order, to the helper's octagram-spiral
        /// routine and returns its segment lists as is; nothing is checked here, so empty or odd
        /// input reaches the helper directly.
        /// </summary>
        public List<List<Segment>> GetInfills(List<List<List<IntPoint>>> area, int ewUM, int infillPercent, double startingAngle, int extendIntoPerimeter, int layerIndex, double infillLayerHeight, long absoluteZUM)
             => _infillHelper.GetOctagramSpiralInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight, absoluteZUM);
    }
}
