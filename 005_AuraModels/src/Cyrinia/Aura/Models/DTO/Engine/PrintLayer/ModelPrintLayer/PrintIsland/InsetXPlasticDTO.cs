namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland
{
    using System.Collections.Generic;

    public class InsetXPlasticDTO
    {
        private readonly IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> exterior;

        private readonly IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> contorno;

        private readonly long globalAbsoluteZUM;

        private readonly int layerIndex;

        public InsetXPlasticDTO(IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> outers, IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> inners, long absoluteZUM, int layerIndex)
        {
            this.exterior = outers;
            this.contorno = inners;
            this.globalAbsoluteZUM = absoluteZUM;
            this.layerIndex = layerIndex;
        }

        public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> Outers
        {
            get
            {
                return this.exterior;
            }
        }

        public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> Inners
        {
            get
            {
                return this.contorno;
            }
        }

        public long AbsoluteZUM
        {
            get
            {
                return this.globalAbsoluteZUM;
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
