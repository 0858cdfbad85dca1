/*
 * Holds nested sequences of SegmentDTO, one inner sequence for each segment polygon, together with
 * the AbsoluteZUM and LayerIndex values of their layer. The readonly fields and getter-only
 * properties fix every value at construction.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland
{
    public class MicroInfillDTO
    {
        private readonly IEnumerable<IEnumerable<SegmentDTO>> segmentPolygons;

        private readonly long absoluteZUM;

        private readonly int layerIndex;

        /// <summary>
        /// The outer sequence reference is kept exactly as passed. If it is a lazy query, it runs
        /// again each time SegmentPolygons is enumerated.
        /// </summary>
        public MicroInfillDTO(IEnumerable<IEnumerable<SegmentDTO>> segmentPolygons, long absoluteZUM, int layerIndex)
        {
            this.segmentPolygons = segmentPolygons;
            this.absoluteZUM = absoluteZUM;
            this.layerIndex = layerIndex;
        }

        public IEnumerable<IEnumerable<SegmentDTO>> SegmentPolygons
        {
            get
            {
                return this.segmentPolygons;
            }
        }

        public long AbsoluteZUM
        {
            get
            {
                return this.absoluteZUM;
            }
        }

        public int LayerIndex
        {
            get
            {
                return this.layerIndex;
            }
        }
    }
}
