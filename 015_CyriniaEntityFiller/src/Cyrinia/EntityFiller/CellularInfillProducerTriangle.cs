/*
 * Adapts the shared plastic infill helper to the cellular infill producer interface, returning
 * triangle-pattern infill segments; it matches the octagram-spiral producer except for which
 * helper routine it calls.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.EntityFiller
{
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerTriangle(InfillHelperPlastic infillHelper) : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic _infillHelper = infillHelper;

        /// <summary>
        /// Forwards all eight arguments straight to the helper's triangle routine in the same order
        /// and returns its result unmodified, with no checks of its own.
        /// </summary>
        public List<List<Segment>> GetInfills(List<List<List<IntPoint>>> area, int ewUM, int infillPercent, double startingAngle, int extendIntoPerimeter, int layerIndex, double infillLayerHeight, long absoluteZUM)
            => _infillHelper.GetTriangleInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight, absoluteZUM);
    }
}
