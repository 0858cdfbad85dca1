/*
 * Collects six more ICellularInfillProducer strategies: gyroid, 3D honeycomb, cubic, cross-hatch,
 * Hilbert curve and Archimedean chords. Each one keeps the InfillHelperPlastic it was constructed
 * with, and its GetInfills passes the caller's area, extrusion, density, angle and layer arguments
 * to one pattern method of that helper, returning the resulting segment lists unchanged. A caller
 * selects a pattern by choosing which class to instantiate, so all six can be used through the
 * interface.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable IDE0130

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Gyroid variant; GetInfills calls GetGyroidInfill on the stored helper. It is excluded from
    /// coverage because it contains only this single forwarding call.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerGyroid : ICellularInfillProducer
    {
        /// <summary>
        /// Assigned once in the constructor; several producers may share one helper, since nothing
        /// here takes ownership of it or disposes it.
        /// </summary>
        private readonly InfillHelperPlastic helper;

        public CellularInfillProducerGyroid(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        /// <summary>
        /// Argument order must match the helper signature by position; several parameters share the
        /// int or double type, so a swapped pair would still compile.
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
            => this.helper.GetGyroidInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight, absoluteZUM);
    }

    /// <summary>
    /// 3D honeycomb variant; GetInfills calls Get3DHoneycombInfill with the area, extrusion,
    /// density, angle, perimeter, layer index and layer height values.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducer3DHoneycomb : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic helper;

        /// <summary>
        /// Like the other constructors, this one stores the helper without a null check, so a null
        /// helper fails only on the first GetInfills call.
        /// </summary>
        public CellularInfillProducer3DHoneycomb(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        public List<List<Segment>> GetInfills(
            List<List<List<MSClipperLib.IntPoint>>> area,
            int ewUM,
            int infillPercent,
            double startingAngle,
            int extendIntoPerimeter,
            int layerIndex,
            double infillLayerHeight,
            long absoluteZUM)
            => this.helper.Get3DHoneycombInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight);
    }

    /// <summary>
    /// Cubic variant; GetInfills forwards all eight arguments to GetCubicInfill.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerCubic : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic helper;

        public CellularInfillProducerCubic(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        public List<List<Segment>> GetInfills(
            List<List<List<MSClipperLib.IntPoint>>> area,
            int ewUM,
            int infillPercent,
            double startingAngle,
            int extendIntoPerimeter,
            int layerIndex,
            double infillLayerHeight,
            long absoluteZUM)
            => this.helper.GetCubicInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight, absoluteZUM);
    }

    /// <summary>
    /// Cross-hatch variant; the stored helper's GetCrossHatchInfill receives all eight arguments
    /// unchanged.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerCrossHatch : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic helper;

        public CellularInfillProducerCrossHatch(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        public List<List<Segment>> GetInfills(
            List<List<List<MSClipperLib.IntPoint>>> area,
            int ewUM,
            int infillPercent,
            double startingAngle,
            int extendIntoPerimeter,
            int layerIndex,
            double infillLayerHeight,
            long absoluteZUM)
            => this.helper.GetCrossHatchInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight, absoluteZUM);
    }

    /// <summary>
    /// Hilbert curve variant; GetInfills calls GetHilbertCurveInfill and returns its list without
    /// copying it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerHilbertCurve : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic helper;

        public CellularInfillProducerHilbertCurve(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        public List<List<Segment>> GetInfills(
            List<List<List<MSClipperLib.IntPoint>>> area,
            int ewUM,
            int infillPercent,
            double startingAngle,
            int extendIntoPerimeter,
            int layerIndex,
            double infillLayerHeight,
            long absoluteZUM)
            => this.helper.GetHilbertCurveInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight, absoluteZUM);
    }

    /// <summary>
    /// Archimedean chords variant; all eight arguments are forwarded in order to
    /// GetArchimedeanChordsInfill.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CellularInfillProducerArchimedeanChords : ICellularInfillProducer
    {
        private readonly InfillHelperPlastic helper;

        public CellularInfillProducerArchimedeanChords(InfillHelperPlastic infillHelper) => this.helper = infillHelper;

        public List<List<Segment>> GetInfills(
            List<List<List<MSClipperLib.IntPoint>>> area,
            int ewUM,
            int infillPercent,
            double startingAngle,
            int extendIntoPerimeter,
            int layerIndex,
            double infillLayerHeight,
            long absoluteZUM)
            => this.helper.GetArchimedeanChordsInfill(area, ewUM, infillPercent, startingAngle, extendIntoPerimeter, layerIndex, infillLayerHeight, absoluteZUM);
    }
}
