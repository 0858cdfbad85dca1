using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland
{
    public class PrintIslandDTO
    {
        private readonly IEnumerable<Inset0PlasticDTO> insetsPlástico;

        private readonly IEnumerable<MicroInfillDTO> microPreenchimento;

        private readonly IEnumerable<OverhangMicroInfillDTO> balanço;

        private readonly IEnumerable<OverhangSolidInfillDTO> galeria;

        private readonly IEnumerable<InsetXPlasticDTO> insetsXPlástico;

        private readonly IEnumerable<InsetsXFiberDTO> insetsXFibra;

        private readonly IEnumerable<SolidInfillDTO> preenchimento;

        private readonly IEnumerable<MicroInfillDTO> sólidoMicroPreenchimentos;

        private readonly IEnumerable<CellularInfillDTO> preenchimentos;

        private readonly IEnumerable<FiberInfillDTO> preenchimentoFibra;

        public PrintIslandDTO(IEnumerable<Inset0PlasticDTO> insets0Plastic, IEnumerable<MicroInfillDTO> microInfill, IEnumerable<OverhangMicroInfillDTO> overhangMicroInfill, IEnumerable<OverhangSolidInfillDTO> overhangSolidInfill, IEnumerable<InsetXPlasticDTO> insetsXPlastic, IEnumerable<InsetsXFiberDTO> insetsXFiber, IEnumerable<SolidInfillDTO> solidInfills, IEnumerable<MicroInfillDTO> solidMicroInfills, IEnumerable<CellularInfillDTO> cellularInfills, IEnumerable<FiberInfillDTO> fiberInfill)
        {
            this.insetsPlástico = insets0Plastic;
            this.microPreenchimento = microInfill;
            this.balanço = overhangMicroInfill;
            this.galeria = overhangSolidInfill;
            this.insetsXPlástico = insetsXPlastic;
            this.insetsXFibra = insetsXFiber;
            this.preenchimento = solidInfills;
            this.sólidoMicroPreenchimentos = solidMicroInfills;
            this.preenchimentos = cellularInfills;
            this.preenchimentoFibra = fiberInfill;
        }

        public IEnumerable<Inset0PlasticDTO> Insets0Plastic
        {
            get
            {
                return this.insetsPlástico;
            }
        }

        public IEnumerable<MicroInfillDTO> MicroInfill
        {
            get
            {
                return this.microPreenchimento;
            }
        }

        public IEnumerable<OverhangMicroInfillDTO> OverhangMicroInfill
        {
            get
            {
                return this.balanço;
            }
        }

        public IEnumerable<OverhangSolidInfillDTO> OverhangSolidInfill
        {
            get
            {
                return this.galeria;
            }
        }

        public IEnumerable<InsetXPlasticDTO> InsetsXPlastic
        {
            get
            {
                return this.insetsXPlástico;
            }
        }

        public IEnumerable<InsetsXFiberDTO> InsetsXFiber
        {
            get
            {
                return this.insetsXFibra;
            }
        }

        public IEnumerable<SolidInfillDTO> SolidInfills
        {
            get
            {
                return this.preenchimento;
            }
        }

        public IEnumerable<MicroInfillDTO> SolidMicroInfills
        {
            get
            {
                return this.sólidoMicroPreenchimentos;
            }
        }

        public IEnumerable<CellularInfillDTO> CellularInfills
        {
            get
            {
                return this.preenchimentos;
            }
        }

        public IEnumerable<FiberInfillDTO> FiberInfill
        {
            get
            {
                return this.preenchimentoFibra;
            }
        }
    }
}
