/*
 * Makes the helper's line pattern available as an ICellularInfillProducer. The helper is supplied
 * at construction, and each GetInfills call passes its arguments straight to GetLineInfill and
 * returns the segments that method builds.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.EntityFiller
{
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerLine : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic helper;

        /// <summary>
        /// There is no null check, so a null helper is accepted here and only throws later, when
        /// GetInfills calls into it.
        /// </summary>
        public CellularInfillProducerLine(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        public List<List<Segment>> GetInfills(
            List<List<List<MSClipperLib.IntPoint>>> area,
            int ewUM,
            int infillPercent,
            double startingAngle,
            int extendIntoPerimeter,
            int layerIndex,
            double infillLayerHeightt,
            long absoluteZUM)
            => this.helper.GetLineInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeightt, absoluteZUM);
    }
}
