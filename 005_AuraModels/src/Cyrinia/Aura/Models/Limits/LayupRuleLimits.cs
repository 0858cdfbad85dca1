/*
 * Holds layup settings for insets and infill as ValueInfo and ValueInfoLimit objects, each set up
 * by a field initializer and each exposed through a property whose setter replaces the whole
 * object. Every field except inset0Count is tagged with Edition.NEAT, Edition.EXT and Edition.OPEN
 * combined by bitwise OR; inset0Count carries Edition.OPEN alone. The InfillF group keeps separate
 * density and angle fields for the rhombic, anisogrid, isogrid and tetragrid patterns, plus a
 * solid angle list. The InfillP group has its own density, type and angle pair. No field refers to
 * another, so choosing InfillFType or toggling a Generate flag changes no other value here.
 */
using Cyrinia.Aura.Models.Enums;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Cyrinia.Aura.Models.Limits
{
    public class LayupRuleLimits
    {
        public ValueInfoLimit<int> Inset0Count { get { return this.inset0Count; } set { this.inset0Count = value; } }
        public ValueInfoLimit<int> InsetXPCount { get { return this.insetXPCount; } set { this.insetXPCount = value; } }
        public ValueInfo<bool> GenerateFiberPerimeters { get { return this.generateFiberPerimeters; } set { this.generateFiberPerimeters = value; } }
        public ValueInfoLimit<int> InsetFOuterCount { get { return this.insetFOuterCount; } set { this.insetFOuterCount = value; } }
        public ValueInfoLimit<int> InsetFInnerCount { get { return this.insetFInnerCount; } set { this.insetFInnerCount = value; } }
        public ValueInfoLimit<int> InsetXPOuterWithFiberCount { get { return this.insetXPOuterWithFiberCount; } set { this.insetXPOuterWithFiberCount = value; } }
        public ValueInfoLimit<int> InsetXPInnerWithFiberCount { get { return this.insetXPInnerWithFiberCount; } set { this.insetXPInnerWithFiberCount = value; } }
        public ValueInfo<bool> GenerateFiberInfill { get { return this.generateFiberInfill; } set { this.generateFiberInfill = value; } }
        public ValueInfo<FiberInfillType> InfillFType { get { return this.infillFType; } set { this.infillFType = value; } }
        public ValueInfoLimit<int> InfillFRhombicFillDensity { get { return this.infillFRhombicFillDensity; } set { this.infillFRhombicFillDensity = value; } }
        public ValueInfoLimit<int> InfillFRhombicFirstRibAngle { get { return this.infillFRhombicFirstRibAngle; } set { this.infillFRhombicFirstRibAngle = value; } }
        public ValueInfoLimit<int> InfillFRhombicSecondRibAngle { get { return this.infillFRhombicSecondRibAngle; } set { this.infillFRhombicSecondRibAngle = value; } }
        public ValueInfoLimit<int> InfillFAnisogridFillDensity { get { return this.infillFAnisogridFillDensity; } set { this.infillFAnisogridFillDensity = value; } }
        public ValueInfoLimit<int> InfillFAnisogridFillAngle { get { return this.infillFAnisogridFillAngle; } set { this.infillFAnisogridFillAngle = value; } }
        public ValueInfoLimit<int> InfillFAnisogridRibsAngle { get { return this.infillFAnisogridRibsAngle; } set { this.infillFAnisogridRibsAngle = value; } }
        public ValueInfoLimit<int> InfillFIsogridFillDensity { get { return this.infillFIsogridFillDensity; } set { this.infillFIsogridFillDensity = value; } }
        public ValueInfoLimit<int> InfillFIsogridFillAngle { get { return this.infillFIsogridFillAngle; } set { this.infillFIsogridFillAngle = value; } }
        public ValueInfoLimit<int> InfillFTetragridFillDensity { get { return this.infillFTetragridFillDensity; } set { this.infillFTetragridFillDensity = value; } }
        public ValueInfoLimit<int> InfillFTetragridFillAngle { get { return this.infillFTetragridFillAngle; } set { this.infillFTetragridFillAngle = value; } }
        public ValueInfoLimit<int> InfillFTetragridRibsAngle { get { return this.infillFTetragridRibsAngle; } set { this.infillFTetragridRibsAngle = value; } }
        public ValueInfoLimit<int> InfillFTetragridSideAngle { get { return this.infillFTetragridSideAngle; } set { this.infillFTetragridSideAngle = value; } }
        public ValueInfo<string> InfillFSolidAngleList { get { return this.infillFSolidAngleList; } set { this.infillFSolidAngleList = value; } }
        public ValueInfoLimit<int> InfillPCellularFillDensity { get { return this.infillPCellularFillDensity; } set { this.infillPCellularFillDensity = value; } }
        public ValueInfo<InfillType> InfillPCellularFillType { get { return this.infillPCellularFillType; } set { this.infillPCellularFillType = value; } }
        public ValueInfoLimit<double> InfillPCellularFillAngle { get { return this.infillPCellularFillAngle; } set { this.infillPCellularFillAngle = value; } }
        public ValueInfoLimit<double> InfillPCellularFillAngleStep { get { return this.infillPCellularFillAngleStep; } set { this.infillPCellularFillAngleStep = value; } }
        /// <summary>
        /// All inset counts run from 0 to 10000, so 0 lies inside the range. Inset0Count starts at
        /// 2.
        /// </summary>
        private ValueInfoLimit<int> inset0Count = new ValueInfoLimit<int>(Edition.OPEN, 2, 0, 10000);
        /// <summary>
        /// InsetXPCount starts at 1, as do both WithFiber variants below, while the fiber outer and
        /// inner counts start at 2. Nothing in this class chooses between the plain count and the
        /// WithFiber counts.
        /// </summary>
        private ValueInfoLimit<int> insetXPCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 1, 0, 10000);
        /// <summary>
        /// GenerateFiberPerimeters and GenerateFiberInfill both start false. The fiber count, type
        /// and angle fields keep their values whichever way these flags are set.
        /// </summary>
        private ValueInfo<bool> generateFiberPerimeters = new ValueInfo<bool>(Edition.NEAT | Edition.EXT | Edition.OPEN, false);
        private ValueInfoLimit<int> insetFOuterCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 2, 0, 10000);
        private ValueInfoLimit<int> insetFInnerCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 2, 0, 10000);
        private ValueInfoLimit<int> insetXPOuterWithFiberCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 1, 0, 10000);
        private ValueInfoLimit<int> insetXPInnerWithFiberCount = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 1, 0, 10000);
        private ValueInfo<bool> generateFiberInfill = new ValueInfo<bool>(Edition.NEAT | Edition.EXT | Edition.OPEN, false);
        /// <summary>
        /// InfillFType starts as FiberInfillType.CELLULAR_ISOGRID. The per-pattern fields that
        /// follow all exist at once, whichever type is chosen.
        /// </summary>
        private ValueInfo<FiberInfillType> infillFType = new ValueInfo<FiberInfillType>(Edition.NEAT | Edition.EXT | Edition.OPEN, FiberInfillType.CELLULAR_ISOGRID);
        /// <summary>
        /// Every fiber fill density starts at 30 within 0 to 80. That top is lower than the 100
        /// allowed for InfillPCellularFillDensity.
        /// </summary>
        private ValueInfoLimit<int> infillFRhombicFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 80);
        /// <summary>
        /// The rhombic rib angles start at 0 and 90, each within 0 to 180, and nothing here stops
        /// both from holding the same angle.
        /// </summary>
        private ValueInfoLimit<int> infillFRhombicFirstRibAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        private ValueInfoLimit<int> infillFRhombicSecondRibAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 90, 0, 180);
        private ValueInfoLimit<int> infillFAnisogridFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 80);
        private ValueInfoLimit<int> infillFAnisogridFillAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        /// <summary>
        /// The anisogrid and tetragrid rib angles start at 30 within 5 to 170, so neither 0 nor 180
        /// lies in their range. The fill angles, by contrast, reach both ends of 0 to 180.
        /// </summary>
        private ValueInfoLimit<int> infillFAnisogridRibsAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 5, 170);
        private ValueInfoLimit<int> infillFIsogridFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 80);
        private ValueInfoLimit<int> infillFIsogridFillAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        private ValueInfoLimit<int> infillFTetragridFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 0, 80);
        private ValueInfoLimit<int> infillFTetragridFillAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0, 0, 180);
        private ValueInfoLimit<int> infillFTetragridRibsAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 30, 5, 170);
        /// <summary>
        /// The tetragrid side angle starts at 60 within 10 to 89, the only fiber angle whose upper
        /// number stays below 90.
        /// </summary>
        private ValueInfoLimit<int> infillFTetragridSideAngle = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 60, 10, 89);
        /// <summary>
        /// The solid angle list is kept as text in nested-bracket form and is not parsed here. It
        /// holds six pairs made only of 0 and 90, and the sequence of pairs reads the same forwards
        /// and backwards, from [0,90] through [90,90] and back to [0,90].
        /// </summary>
        private ValueInfo<string> infillFSolidAngleList = new ValueInfo<string>(Edition.NEAT | Edition.EXT | Edition.OPEN, "[[0,90],[90,0],[90,90],[90,90],[90,0],[0,90]]");
        /// <summary>
        /// InfillPCellularFillDensity starts at 50 within 0 to 100, and InfillPCellularFillType
        /// starts as InfillType.GRID.
        /// </summary>
        private ValueInfoLimit<int> infillPCellularFillDensity = new ValueInfoLimit<int>(Edition.NEAT | Edition.EXT | Edition.OPEN, 50, 0, 100);
        private ValueInfo<InfillType> infillPCellularFillType = new ValueInfo<InfillType>(Edition.NEAT | Edition.EXT | Edition.OPEN, InfillType.GRID);
        /// <summary>
        /// The cellular fill angle and its step are doubles, unlike the int fiber angles. The angle
        /// starts at 0.0 within 0.0 to 360.0, while the step starts at 0.0 and may go down to
        /// -360.0. For example, a step of -45.0 lies in range, but an angle of -45.0 does not.
        /// </summary>
        private ValueInfoLimit<double> infillPCellularFillAngle = new ValueInfoLimit<double>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0.0, 0.0, 360.0);
        private ValueInfoLimit<double> infillPCellularFillAngleStep = new ValueInfoLimit<double>(Edition.NEAT | Edition.EXT | Edition.OPEN, 0.0, -360.0, 360.0);
        /// <summary>
        /// The empty body leaves every value to the field initializers, which run before it.
        /// </summary>
        public LayupRuleLimits()
        {
        }
    }
}
