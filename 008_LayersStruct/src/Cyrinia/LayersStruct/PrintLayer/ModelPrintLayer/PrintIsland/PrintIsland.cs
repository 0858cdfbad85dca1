/*
 * Holds one island of a model print layer: its outer and full-island polygons as Clipper integer
 * point paths, fixed at construction, plus one list per kind of inset and infill, which outside
 * code assigns through the properties. The class never fills these lists itself. It only reads
 * them in IsEmpty and in the two reinforced checks, which tell callers whether any plastic or
 * fiber content was assigned.
 */
#nullable disable
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland
{
    [ExcludeFromCodeCoverage]
    public class PrintIsland : IPrintIsland
    {
        private readonly List<System.Collections.Generic.List<IntPoint>> outers;
        private readonly List<System.Collections.Generic.List<IntPoint>> fullIsland;

        // hidden variables
        private List<IInset0Plastic> _insets0Plastic;
        private List<IInsetXPlastic> _insetsXPlastic;
        private List<IInsetXFiber> _insetsXFiber;
        private List<ISolidInfill> _SolidInfills;
        private List<IFiberInfill> _FiberInfill;
        private List<IMicroInfill> _MicroInfill;
        private List<IOverhangMicroInfill> _OverhangMicroInfill;
        private List<IOverhangSolidInfill> _OverhangSolidInfill;
        private List<IMicroInfill> _SolidMicroInfills;
        private List<ICellularInfill> _cellularInfills;

        public List<IInset0Plastic> Insets0Plastic 
        {
            get { return _insets0Plastic; }
            set { _insets0Plastic = value; }
        }

        public List<IInsetXPlastic> InsetsXPlastic
        {
            get { return _insetsXPlastic; }
            set { _insetsXPlastic = value; }
        }

        public List<IInsetXFiber> InsetsXFiber
        {
            get { return _insetsXFiber; }
            set { _insetsXFiber = value; }
        }

        public List<ISolidInfill> SolidInfills 
        {
            get { return _SolidInfills; }
            set { _SolidInfills = value; }
        }

        public List<IFiberInfill> FiberInfill 
        {
            get { return _FiberInfill; }
            set { _FiberInfill = value; }
        }

        public List<IMicroInfill> MicroInfill 
        {
            get { return _MicroInfill; }
            set { _MicroInfill = value; }
        }

        public List<IOverhangMicroInfill> OverhangMicroInfill 
        {
            get { return _OverhangMicroInfill; }
            set { _OverhangMicroInfill = value; }
        }

        public List<IOverhangSolidInfill> OverhangSolidInfill 
        {
            get { return _OverhangSolidInfill; }
            set { _OverhangSolidInfill = value; }
        }

        public List<IMicroInfill> SolidMicroInfills 
        {
            get { return _SolidMicroInfills; }
            set { _SolidMicroInfills = value; }
        }

        public List<ICellularInfill> CellularInfills 
        {
            get { return _cellularInfills; }
            set { _cellularInfills = value; }
        }

        public PrintIsland(List<System.Collections.Generic.List<IntPoint>> outers, List<System.Collections.Generic.List<IntPoint>> fullIsland)
        {
            // The given lists are stored by reference, not copied, so later edits by the caller
            // show up through GetOuter and GetFullIsland.
            this.outers = outers;
            this.fullIsland = fullIsland;
        }

        public List<System.Collections.Generic.List<IntPoint>> GetOuter() { return outers; }

        public List<System.Collections.Generic.List<IntPoint>> GetFullIsland() { return fullIsland; }

        public bool IsEmpty()
        {
            // Insets0Plastic is tested only for null, so an assigned but empty list already makes
            // the island non-empty, while the other lists go through TrueAny. Example: with
            // Insets0Plastic null and only FiberInfill holding one item, the last term fails and
            // the result is false.
            if (Insets0Plastic == null
                && !InsetsXPlastic.TrueAny() 
                && !InsetsXFiber.TrueAny()
                && !SolidInfills.TrueAny()
                && !MicroInfill.TrueAny()
                && !SolidMicroInfills.TrueAny()
                && !CellularInfills.TrueAny()
                && !FiberInfill.TrueAny())
            {
                return true;
            }

            return false;
        }

        public bool HasReinforcedInsets()
        {
            // Only fiber insets decide this; fiber infill is reported separately by
            // HasReinforcedInfills.
            return InsetsXFiber.TrueAny();
        }

        public bool HasReinforcedInfills()
        {
            return (FiberInfill.TrueAny());
        }
    }
}
