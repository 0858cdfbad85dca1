/*
 * Holds a set of extruder settings as ValueInfo and ValueInfoLimit objects, each built by a field
 * initializer and tagged with Edition.OPEN. Unlike ExtruderCLimits, every property has a setter
 * and the fields are not readonly. Any caller can therefore replace a whole settings object at any
 * time.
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
    public class ExtruderPLimits
    {
        public ValueInfo<string> Name { get { return this.name; } set { this.name = value; } }
        public ValueInfoLimit<double> OffsetX { get { return this.offsetX; } set { this.offsetX = value; } }
        public ValueInfoLimit<double> OffsetY { get { return this.offsetY; } set { this.offsetY = value; } }
        public ValueInfoLimit<double> OffsetZ { get { return this.offsetZ; } set { this.offsetZ = value; } }
        public ValueInfoLimit<double> NozzleDiameter { get { return this.nozzleDiameter; } set { this.nozzleDiameter = value; } }
        public ValueInfoLimit<double> HeatupSpeed { get { return this.heatupSpeed; } set { this.heatupSpeed = value; } }
        public ValueInfo<bool> HasFan { get { return this.hasFan; } set { this.hasFan = value; } }
        public ValueInfoLimit<int> FanIndex { get { return this.fanIndex; } set { this.fanIndex = value; } }
        /// <summary>
        /// Name starts as "P1".
        /// </summary>
        private ValueInfo<string> name = new ValueInfo<string>(Edition.OPEN, "P1");
        /// <summary>
        /// The offsets start at 0.0 within -1000.0 to 1000.0, a tenth of the span used in
        /// ExtruderCLimits.
        /// </summary>
        private ValueInfoLimit<double> offsetX = new ValueInfoLimit<double>(Edition.OPEN, 0.0, -1000.0, 1000.0);
        private ValueInfoLimit<double> offsetY = new ValueInfoLimit<double>(Edition.OPEN, 0.0, -1000.0, 1000.0);
        private ValueInfoLimit<double> offsetZ = new ValueInfoLimit<double>(Edition.OPEN, 0.0, -1000.0, 1000.0);
        /// <summary>
        /// NozzleDiameter starts at 0.4 with a lower number of 0.1, so a zero diameter falls
        /// outside its range. Its upper number is 4.0.
        /// </summary>
        private ValueInfoLimit<double> nozzleDiameter = new ValueInfoLimit<double>(Edition.OPEN, 0.4, 0.1, 4.0);
        /// <summary>
        /// HeatupSpeed shares the 0.1 to 100.0 range used in ExtruderCLimits, but starts at 0.8
        /// instead of 1.0.
        /// </summary>
        private ValueInfoLimit<double> heatupSpeed = new ValueInfoLimit<double>(Edition.OPEN, 0.8, 0.1, 100.0);
        private ValueInfo<bool> hasFan = new ValueInfo<bool>(Edition.OPEN, true);
        /// <summary>
        /// FanIndex spans 0 to 255, the values of one byte, matching ExtruderCLimits.
        /// </summary>
        private ValueInfoLimit<int> fanIndex = new ValueInfoLimit<int>(Edition.OPEN, 0, 0, 255);
        /// <summary>
        /// Field initializers run before this empty body, so a new instance already holds every
        /// starting value.
        /// </summary>
        public ExtruderPLimits()
        { }
    }
}
