/*
 * Bundles a sequence of PolygonFiberDTO values with the AbsoluteZUM height value and the
 * LayerIndex they belong to. All three are set once in the constructor and are only read
 * afterwards.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland
{
    public class InsetsXFiberDTO
    {
        private readonly IEnumerable<PolygonFiberDTO> polygons;
        private readonly long absoluteZUM;
        private readonly int layerIndex;

        /// <summary>
        /// No argument is checked. A null polygons sequence is stored as is and comes back as null
        /// from Polygons.
        /// </summary>
        public InsetsXFiberDTO(IEnumerable<PolygonFiberDTO> polygons, long absoluteZUM, int layerIndex)
        {
            this.polygons = polygons;
            this.absoluteZUM = absoluteZUM;
            this.layerIndex = layerIndex;
        }

        public IEnumerable<PolygonFiberDTO> Polygons
        {
            get { return this.polygons; }
        }

        public long AbsoluteZUM
        {
            get { return this.absoluteZUM; }
        }

        public int LayerIndex
        {
            get { return this.layerIndex; }
        }
    }
}
