/*
 * Holds a print job's total time and each extruder's plastic and fiber consumption as objects
 * mapped to JSON keys, and exposes them through the IPrintJobInfo, IExtruderInfo and
 * IMaterialConsumptionInfo interfaces. Extruders are collected by id with AddExtruderInfo and
 * serialized under "extruders".
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Cyrinia.Aura.Engine.PostProcessor
{
    public class PrintJobInfoForLegacy: IPrintJobInfo
    {
        [JsonProperty("time")]
        public int PrintTime { get; set; }

        [JsonProperty("extruders")]
        private Dictionary<int,ExtruderInfoForLegacy> _extruderInfos = new Dictionary<int, ExtruderInfoForLegacy>();

        /// <summary>
        /// Builds a new dictionary on every read, casting each value to the interface, so changes
        /// to the result do not reach the stored map.
        /// </summary>
        IReadOnlyDictionary<int, IExtruderInfo> IPrintJobInfo.ExtruderInfos =>_extruderInfos.ToDictionary(c=>c.Key, c=>(IExtruderInfo)c.Value);

        public PrintJobInfoForLegacy()
        {
            _extruderInfos = new Dictionary<int, ExtruderInfoForLegacy>();
        }

        public void AddExtruderInfo(int extruderId, ExtruderInfoForLegacy extruderInfo)
        {
            // The first info added for an id is kept, and a later call with the same id is ignored
            // rather than replacing it.
            if (!_extruderInfos.ContainsKey(extruderId))
            {
                _extruderInfos[extruderId] = extruderInfo;
            }
        }
    }

    public class ExtruderInfoForLegacy : IExtruderInfo
    {
        [JsonProperty("p")]
        public MaterialConsumptionInfoForLegacy Plastic { get; set; }
        
        [JsonProperty("f")]
        public MaterialConsumptionInfoForLegacy Fiber { get; set; }

        /// <summary>
        /// These explicit members return the same objects as the public properties, typed as the
        /// interface.
        /// </summary>
        IMaterialConsumptionInfo IExtruderInfo.Plastic => Plastic;

        IMaterialConsumptionInfo IExtruderInfo.Fiber => Fiber;
    }

    public class MaterialConsumptionInfoForLegacy : IMaterialConsumptionInfo
    {
        [JsonProperty("name")]
        public string MaterialName { get; set; }

        [JsonProperty("cons")]
        public double Consumption { get; set; }
        
        [JsonProperty("cons-m")]
        public double ConsumptionM { get; set; }
        
        [JsonProperty("cons-g")]
        public double ConsumptionG { get; set; }
    }
}
