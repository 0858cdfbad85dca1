/*
 * Holds one descriptor per mask-rule setting. Each descriptor pairs the editions that offer the
 * setting (an Edition flag combination joined with |) with a default value. Numeric settings also
 * carry two more numbers, and the default always lies between them. Every field is built in its
 * initializer, so each new MaskRuleLimits owns its own descriptor objects and starts from these
 * defaults. The properties hand out the descriptor object itself and let callers replace it whole.
 * Nothing here reads or compares the values, so any edition or range test has to happen in the
 * ValueInfo types or their callers.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Limits
{
    public class MaskRuleLimits
    {
        /// <summary>
        /// The enum member is qualified through the Enums namespace because, inside this class, the
        /// bare name MaskType also names the property below. NEAT, EXT and OPEN all get this
        /// setting.
        /// </summary>
        private ValueInfo<MaskType> _maskType = new ValueInfo<MaskType>(Edition.NEAT | Edition.EXT | Edition.OPEN, Enums.MaskType.INTERNAL_MASK);
        public ValueInfo<MaskType> MaskType
        {
            get { return _maskType; }
            set { _maskType = value; }
        }

        /// <summary>
        /// NEAT is left out of this flag combination, so only EXT and OPEN carry the setting. The
        /// default is 3 within 0 to 10000, the same upper figure every count setting here uses.
        /// </summary>
        private ValueInfoLimit<int> _infillSBottomTopLayerCount = new ValueInfoLimit<int>(Edition.EXT | Edition.OPEN, 3, 0, 10000);
        public ValueInfoLimit<int> InfillSBottomTopLayerCount
        {
            get { return _infillSBottomTopLayerCount; }
            set { _infillSBottomTopLayerCount = value; }
        }

        /// <summary>
        /// This is the only setting limited to the OPEN edition alone. The default is 1 within 0 to
        /// 10000.
        /// </summary>
        private ValueInfoLimit<int> _inset0Count = new ValueInfoLimit<int>(Edition.OPEN, 1, 0, 10000);
        public ValueInfoLimit<int> Inset0Count
        {
            get { return _inset0Count; }
            set { _inset0Count = value; }
        }

        /// <summary>
        /// Unlike the two WithFiber XP counts further down, this plain XP count includes NEAT.
        /// </summary>
        private ValueInfoLimit<int> _insetXPCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 1, 0, 10000);
        public ValueInfoLimit<int> InsetXPCount
        {
            get { return _insetXPCount; }
            set { _insetXPCount = value; }
        }

        /// <summary>
        /// Boolean settings use plain ValueInfo, which takes only the editions and the default and
        /// no range. This one starts off.
        /// </summary>
        private ValueInfo<bool> _generateFiberPerimeters = new ValueInfo<bool>(Edition.NEAT | Edition.EXT | Edition.OPEN, false);
        public ValueInfo<bool> GenerateFiberPerimeters
        {
            get { return _generateFiberPerimeters; }
            set { _generateFiberPerimeters = value; }
        }

        /// <summary>
        /// The outer and inner F inset counts share identical editions, default 2 and span 0 to
        /// 10000.
        /// </summary>
        private ValueInfoLimit<int> _insetFOuterCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 2, 0, 10000);
        public ValueInfoLimit<int> InsetFOuterCount
        {
            get { return _insetFOuterCount; }
            set { _insetFOuterCount = value; }
        }

        private ValueInfoLimit<int> _insetFInnerCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 2, 0, 10000);
        public ValueInfoLimit<int> InsetFInnerCount
        {
            get { return _insetFInnerCount; }
            set { _insetFInnerCount = value; }
        }

        /// <summary>
        /// This count and the next one exclude NEAT, although InsetXPCount above includes it. Both
        /// default to 1.
        /// </summary>
        private ValueInfoLimit<int> _insetXPOuterWithFiberCount = new ValueInfoLimit<int>(Edition.EXT | Edition.OPEN, 1, 0, 10000);
        public ValueInfoLimit<int> InsetXPOuterWithFiberCount
        {
            get { return _insetXPOuterWithFiberCount; }
            set { _insetXPOuterWithFiberCount = value; }
        }

        private ValueInfoLimit<int> _insetXPInnerWithFiberCount = new ValueInfoLimit<int>(Edition.EXT | Edition.OPEN, 1, 0, 10000);
        public ValueInfoLimit<int> InsetXPInnerWithFiberCount
        {
            get { return _insetXPInnerWithFiberCount; }
            set { _insetXPInnerWithFiberCount = value; }
        }

        /// <summary>
        /// This flag excludes NEAT, while the fiber infill type and every pattern setting below it
        /// include NEAT.
        /// </summary>
        private ValueInfo<bool> _generateFiberInfill = new ValueInfo<bool>(Edition.EXT | Edition.OPEN, false);
        public ValueInfo<bool> GenerateFiberInfill
        {
            get { return _generateFiberInfill; }
            set { _generateFiberInfill = value; }
        }

        /// <summary>
        /// The default pattern is CELLULAR_ISOGRID, which sets the starting choice among the
        /// pattern groups that follow.
        /// </summary>
        private ValueInfo<FiberInfillType> _infillFType = new ValueInfo<FiberInfillType>(Edition.NEAT | Edition.EXT | Edition.OPEN, FiberInfillType.CELLULAR_ISOGRID);
        public ValueInfo<FiberInfillType> InfillFType
        {
            get { return _infillFType; }
            set { _infillFType = value; }
        }

        /// <summary>
        /// Most fiber pattern densities default to 30 within 0 to 100. The tetragrid density is the
        /// exception, with an upper bound of 80.
        /// </summary>
        private ValueInfoLimit<int> _infillFRhombicFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 100);
        public ValueInfoLimit<int> InfillFRhombicFillDensity
        {
            get { return _infillFRhombicFillDensity; }
            set { _infillFRhombicFillDensity = value; }
        }

        /// <summary>
        /// The first and second rib angles default to 0 and 90, which puts them 90 apart. Both sit
        /// in the same 0 to 180 span.
        /// </summary>
        private ValueInfoLimit<int> _infillFRhombicFirstRibAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        public ValueInfoLimit<int> InfillFRhombicFirstRibAngle
        {
            get { return _infillFRhombicFirstRibAngle; }
            set { _infillFRhombicFirstRibAngle = value; }
        }

        private ValueInfoLimit<int> _infillFRhombicSecondRibAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 90, 0, 180);
        public ValueInfoLimit<int> InfillFRhombicSecondRibAngle
        {
            get { return _infillFRhombicSecondRibAngle; }
            set { _infillFRhombicSecondRibAngle = value; }
        }

        private ValueInfoLimit<int> _infillFAnisogridFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 100);
        public ValueInfoLimit<int> InfillFAnisogridFillDensity
        {
            get { return _infillFAnisogridFillDensity; }
            set { _infillFAnisogridFillDensity = value; }
        }

        /// <summary>
        /// Fill angles for the anisogrid, isogrid and tetragrid patterns all default to 0 within 0
        /// to 180.
        /// </summary>
        private ValueInfoLimit<int> _infillFAnisogridFillAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        public ValueInfoLimit<int> InfillFAnisogridFillAngle
        {
            get { return _infillFAnisogridFillAngle; }
            set { _infillFAnisogridFillAngle = value; }
        }

        /// <summary>
        /// The ribs angle has a narrower span, 5 to 170, than the fill angles, so 0 and 180 fall
        /// outside it. The default of 30 fits inside. The tetragrid ribs angle repeats these
        /// numbers.
        /// </summary>
        private ValueInfoLimit<int> _infillFAnisogridRibsAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 5, 170);
        public ValueInfoLimit<int> InfillFAnisogridRibsAngle
        {
            get { return _infillFAnisogridRibsAngle; }
            set { _infillFAnisogridRibsAngle = value; }
        }

        private ValueInfoLimit<int> _infillFIsogridFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 100);
        public ValueInfoLimit<int> InfillFIsogridFillDensity
        {
            get { return _infillFIsogridFillDensity; }
            set { _infillFIsogridFillDensity = value; }
        }

        private ValueInfoLimit<int> _infillFIsogridFillAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        public ValueInfoLimit<int> InfillFIsogridFillAngle
        {
            get { return _infillFIsogridFillAngle; }
            set { _infillFIsogridFillAngle = value; }
        }

        /// <summary>
        /// The upper bound here is 80 rather than the 100 used by the other fiber densities. The
        /// default stays at 30.
        /// </summary>
        private ValueInfoLimit<int> _infillFTetragridFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 80);
        public ValueInfoLimit<int> InfillFTetragridFillDensity
        {
            get { return _infillFTetragridFillDensity; }
            set { _infillFTetragridFillDensity = value; }
        }

        private ValueInfoLimit<int> _infillFTetragridFillAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        public ValueInfoLimit<int> InfillFTetragridFillAngle
        {
            get { return _infillFTetragridFillAngle; }
            set { _infillFTetragridFillAngle = value; }
        }

        private ValueInfoLimit<int> _infillFTetragridRibsAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 5, 170);
        public ValueInfoLimit<int> InfillFTetragridRibsAngle
        {
            get { return _infillFTetragridRibsAngle; }
            set { _infillFTetragridRibsAngle = value; }
        }

        /// <summary>
        /// The span of 10 to 89 keeps this angle strictly below 90. The default is 60.
        /// </summary>
        private ValueInfoLimit<int> _infillFTetragridSideAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 60, 10, 89);
        public ValueInfoLimit<int> InfillFTetragridSideAngle
        {
            get { return _infillFTetragridSideAngle; }
            set { _infillFTetragridSideAngle = value; }
        }

        /// <summary>
        /// This setting is held as one string rather than a numeric list, so no range applies. The
        /// default is eight comma-separated signed whole numbers: the run 90,0,45,-45 given twice.
        /// </summary>
        private ValueInfo<string> _infillFSolidAngleList = new ValueInfo<string>(Edition.NEAT | Edition.EXT | Edition.OPEN, "90,0,45,-45,90,0,45,-45");
        public ValueInfo<string> InfillFSolidAngleList
        {
            get { return _infillFSolidAngleList; }
            set { _infillFSolidAngleList = value; }
        }

        /// <summary>
        /// The cellular density defaults to 50, higher than the fiber densities' 30, within 0 to
        /// 100.
        /// </summary>
        private ValueInfoLimit<int> _infillPCellularFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 50, 0, 100);
        public ValueInfoLimit<int> InfillPCellularFillDensity
        {
            get { return _infillPCellularFillDensity; }
            set { _infillPCellularFillDensity = value; }
        }

        /// <summary>
        /// Like the fill angle and angle step below, this cellular setting is limited to EXT and
        /// OPEN.
        /// </summary>
        private ValueInfo<InfillType> _infillPCellularFillType = new ValueInfo<InfillType>(Edition.EXT | Edition.OPEN, InfillType.GRID);
        public ValueInfo<InfillType> InfillPCellularFillType
        {
            get { return _infillPCellularFillType; }
            set { _infillPCellularFillType = value; }
        }

        /// <summary>
        /// This setting uses double rather than int and spans 0 to 360, twice the 180 of the fiber
        /// angles.
        /// </summary>
        private ValueInfoLimit<double> _infillPCellularFillAngle = new ValueInfoLimit<double>(Edition.EXT | Edition.OPEN, 0, 0, 360);
        public ValueInfoLimit<double> InfillPCellularFillAngle
        {
            get { return _infillPCellularFillAngle; }
            set { _infillPCellularFillAngle = value; }
        }

        /// <summary>
        /// This is the only span here that reaches below zero, running from -360 to 360, so a
        /// negative step is allowed. The default is 0.
        /// </summary>
        private ValueInfoLimit<double> _infillPCellularFillAngleStep = new ValueInfoLimit<double>(Edition.EXT | Edition.OPEN, 0, -360, 360);
        public ValueInfoLimit<double> InfillPCellularFillAngleStep
        {
            get { return _infillPCellularFillAngleStep; }
            set { _infillPCellularFillAngleStep = value; }
        }
    }
}
