/*
 * Bundles ten sequences of DTOs, one for each category named by its field, such as insets and
 * micro, overhang, solid, cellular and fiber infill. The constructor takes them in a fixed
 * positional order and assigns each to a readonly field. Each getter returns its field unchanged,
 * so the class does no work beyond carrying references from the code that builds it to the code
 * that reads it.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland
{
    public class PrintIslandDTO
    {
        private readonly IEnumerable<Inset0PlasticDTO> insets0Plastic;

        private readonly IEnumerable<MicroInfillDTO> microInfill;

        private readonly IEnumerable<OverhangMicroInfillDTO> overhangMicroInfill;

        private readonly IEnumerable<OverhangSolidInfillDTO> overhangSolidInfill;

        /// <summary>
        /// Each InsetXPlasticDTO item carries its own layer index and AbsoluteZUM value alongside
        /// nested outer and inner segment sequences.
        /// </summary>
        private readonly IEnumerable<InsetXPlasticDTO> insetsXPlastic;

        private readonly IEnumerable<InsetsXFiberDTO> insetsXFiber;

        private readonly IEnumerable<SolidInfillDTO> solidInfills;

        /// <summary>
        /// This field shares the element type MicroInfillDTO with microInfill, so the compiler
        /// cannot catch the two being swapped in the constructor call. The second and eighth
        /// constructor arguments must be kept in their order.
        /// </summary>
        private readonly IEnumerable<MicroInfillDTO> solidMicroInfills;

        private readonly IEnumerable<CellularInfillDTO> cellularInfills;

        private readonly IEnumerable<FiberInfillDTO> fiberInfill;

        /// <summary>
        /// No argument is checked or copied. A null passed here comes back from its property as
        /// null, and a lazily built sequence is run again each time a reader enumerates it.
        /// </summary>
        public PrintIslandDTO(IEnumerable<Inset0PlasticDTO> insets0Plastic, IEnumerable<MicroInfillDTO> microInfill, IEnumerable<OverhangMicroInfillDTO> overhangMicroInfill, IEnumerable<OverhangSolidInfillDTO> overhangSolidInfill, IEnumerable<InsetXPlasticDTO> insetsXPlastic, IEnumerable<InsetsXFiberDTO> insetsXFiber, IEnumerable<SolidInfillDTO> solidInfills, IEnumerable<MicroInfillDTO> solidMicroInfills, IEnumerable<CellularInfillDTO> cellularInfills, IEnumerable<FiberInfillDTO> fiberInfill)
        {
            this.insets0Plastic = insets0Plastic;
            this.microInfill = microInfill;
            this.overhangMicroInfill = overhangMicroInfill;
            this.overhangSolidInfill = overhangSolidInfill;
            this.insetsXPlastic = insetsXPlastic;
            this.insetsXFiber = insetsXFiber;
            this.solidInfills = solidInfills;
            this.solidMicroInfills = solidMicroInfills;
            this.cellularInfills = cellularInfills;
            this.fiberInfill = fiberInfill;
        }

        public IEnumerable<Inset0PlasticDTO> Insets0Plastic
        {
            get
            {
                return this.insets0Plastic;
            }
        }

        public IEnumerable<MicroInfillDTO> MicroInfill
        {
            get
            {
                return this.microInfill;
            }
        }

        public IEnumerable<OverhangMicroInfillDTO> OverhangMicroInfill
        {
            get
            {
                return this.overhangMicroInfill;
            }
        }

        public IEnumerable<OverhangSolidInfillDTO> OverhangSolidInfill
        {
            get
            {
                return this.overhangSolidInfill;
            }
        }

        public IEnumerable<InsetXPlasticDTO> InsetsXPlastic
        {
            get
            {
                return this.insetsXPlastic;
            }
        }

        public IEnumerable<InsetsXFiberDTO> InsetsXFiber
        {
            get
            {
                return this.insetsXFiber;
            }
        }

        public IEnumerable<SolidInfillDTO> SolidInfills
        {
            get
            {
                return this.solidInfills;
            }
        }

        public IEnumerable<MicroInfillDTO> SolidMicroInfills
        {
            get
            {
                return this.solidMicroInfills;
            }
        }

        public IEnumerable<CellularInfillDTO> CellularInfills
        {
            get
            {
                return this.cellularInfills;
            }
        }

        /// <summary>
        /// Like the other getters, this one returns the stored reference, so readers share the same
        /// sequence object that the builder passed in.
        /// </summary>
        public IEnumerable<FiberInfillDTO> FiberInfill
        {
            get
            {
                return this.fiberInfill;
            }
        }
    }
}
