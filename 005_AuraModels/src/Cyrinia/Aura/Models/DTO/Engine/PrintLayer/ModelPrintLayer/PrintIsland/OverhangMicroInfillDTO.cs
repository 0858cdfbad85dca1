/*
 * Carries overhang micro-infill as nested SegmentDTO sequences, tagged with the AbsoluteZUM and
 * LayerIndex values given to the constructor. Because its fields are readonly, an instance cannot
 * be changed after creation.
 */
namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland
{
    using System.Collections.Generic;

    public class OverhangMicroInfillDTO
    {
        private readonly IEnumerable<IEnumerable<SegmentDTO>> segmentPolygons;
        private readonly long absoluteZUM;
        private readonly int layerIndex;

        /// <summary>
        /// Nothing is validated or copied here, so null or empty segmentPolygons pass through
        /// unchanged. Later changes to a caller's collection stay visible through SegmentPolygons.
        /// </summary>
        public OverhangMicroInfillDTO(IEnumerable<IEnumerable<SegmentDTO>> segmentPolygons, long absoluteZUM, int layerIndex)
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
