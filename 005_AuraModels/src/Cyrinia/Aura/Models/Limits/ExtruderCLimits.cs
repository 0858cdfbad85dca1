/*
 * Holds a fixed set of extruder settings as ValueInfo and ValueInfoLimit objects, each created by
 * a field initializer and tagged with Edition.OPEN, so a new instance carries its starting values
 * without any constructor work. The properties have getters only and the fields are readonly, so
 * no caller can swap a field for another object after construction. Whether the objects themselves
 * can be changed depends on ValueInfo and ValueInfoLimit.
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
    public class ExtruderCLimits
    {
        public ValueInfo<string> Name { get { return this.name; } }
        public ValueInfoLimit<double> OffsetX { get { return this.offsetX; } }
        public ValueInfoLimit<double> OffsetY { get { return this.offsetY; } }
        public ValueInfoLimit<double> OffsetZ { get { return this.offsetZ; } }
        public ValueInfoLimit<double> CutDistance { get { return this.cutDistance; } }
        public ValueInfoLimit<double> FiberRestartLength { get { return this.fiberRestartLength; } }
        public ValueInfoLimit<double> HeatupSpeed { get { return this.heatupSpeed; } }
        public ValueInfoLimit<int> FanIndex { get { return this.fanIndex; } }
        public ValueInfo<bool> HasFan { get { return this.hasFan; } }
        public ValueInfo<string> CutCode { get { return this.cutCode; } }
        public ValueInfoLimit<double> NozzleContactRadius { get { return this.nozzleContactRadius; } }
        public ValueInfoLimit<double> NozzleContactRadiusExtended { get { return this.nozzleContactRadiusExtended; } }
        /// <summary>
        /// Name starts as "C1" and, like the other ValueInfo fields, carries no numeric bounds,
        /// unlike the ValueInfoLimit fields.
        /// </summary>
        private readonly ValueInfo<string> name = new ValueInfo<string>(Edition.OPEN, "C1");
        /// <summary>
        /// Each ValueInfoLimit gets Edition.OPEN and three numbers, and in every field the first
        /// number lies between the other two. The three offsets start at 0.0 within -10000.0 to
        /// 10000.0, ten times the span used in ExtruderPLimits.
        /// </summary>
        private readonly ValueInfoLimit<double> offsetX = new ValueInfoLimit<double>(Edition.OPEN, 0.0, -10000.0, 10000.0);
        private readonly ValueInfoLimit<double> offsetY = new ValueInfoLimit<double>(Edition.OPEN, 0.0, -10000.0, 10000.0);
        private readonly ValueInfoLimit<double> offsetZ = new ValueInfoLimit<double>(Edition.OPEN, 0.0, -10000.0, 10000.0);
        /// <summary>
        /// CutDistance starts at 40.0 and has 1.0 as its lower number, so zero lies outside its
        /// range. FiberRestartLength starts at 42.0 and does allow 0.0.
        /// </summary>
        private readonly ValueInfoLimit<double> cutDistance = new ValueInfoLimit<double>(Edition.OPEN, 40.0, 1.0, 1000.0);
        private readonly ValueInfoLimit<double> fiberRestartLength = new ValueInfoLimit<double>(Edition.OPEN, 42.0, 0.0, 1000.0);
        private readonly ValueInfoLimit<double> heatupSpeed = new ValueInfoLimit<double>(Edition.OPEN, 1.0, 0.1, 100.0);
        /// <summary>
        /// FanIndex runs from 0 to 255, the values of one byte. HasFan is a separate flag, and
        /// nothing here links it to this index.
        /// </summary>
        private readonly ValueInfoLimit<int> fanIndex = new ValueInfoLimit<int>(Edition.OPEN, 0, 0, 255);
        private readonly ValueInfo<bool> hasFan = new ValueInfo<bool>(Edition.OPEN, true);
        /// <summary>
        /// CutCode holds four lines joined by CRLF, so splitting it on "\n" alone leaves a trailing
        /// "\r" on the first three lines.
        /// </summary>
        private readonly ValueInfo<string> cutCode = new ValueInfo<string>(Edition.OPEN, "T1-I\r\nT1-F\r\nT1-O\r\nT1-C");
        /// <summary>
        /// Both nozzle contact radii start at 1.2 within 0.0 to 10.0, and nothing here keeps the
        /// extended radius at or above the plain one.
        /// </summary>
        private readonly ValueInfoLimit<double> nozzleContactRadius = new ValueInfoLimit<double>(Edition.OPEN, 1.2, 0.0, 10.0);
        private readonly ValueInfoLimit<double> nozzleContactRadiusExtended = new ValueInfoLimit<double>(Edition.OPEN, 1.2, 0.0, 10.0);
        /// <summary>
        /// Field initializers run before this empty body, so a new instance already holds every
        /// starting value.
        /// </summary>
        public ExtruderCLimits()
        { }
    }
}
