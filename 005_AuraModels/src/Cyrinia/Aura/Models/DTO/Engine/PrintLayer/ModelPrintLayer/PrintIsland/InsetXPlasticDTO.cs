/*
 * Holds two three-level nested sequences of SegmentDTO, outers and inners, together with a long
 * AbsoluteZUM value and an int layer index. The constructor sets every field once, and each
 * read-only property returns its field unchanged.
 */
namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland
{
    using System.Collections.Generic;

    public class InsetXPlasticDTO
    {
        private readonly IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> outers;

        private readonly IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> inners;

        private readonly long absoluteZUM;

        private readonly int layerIndex;

        /// <summary>
        /// No argument is checked or copied. A null passed here comes back from its property as
        /// null, and a lazily built sequence is run again each time a reader enumerates it.
        /// </summary>
        public InsetXPlasticDTO(IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> outers, IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> inners, long absoluteZUM, int layerIndex)
        {
            this.outers = outers;
            this.inners = inners;
            this.absoluteZUM = absoluteZUM;
            this.layerIndex = layerIndex;
        }

        public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> Outers
        {
            get
            {
                return this.outers;
            }
        }

        public IEnumerable<IEnumerable<IEnumerable<SegmentDTO>>> Inners
        {
            get
            {
                return this.inners;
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
