/*
 * Describes one extruder for JSON: its nozzle diameter plus its plastic and fiber usage under
 * short keys.
 */
using Newtonsoft.Json;

namespace Cyrinia.Aura.Engine.PostProcessor;

public class ExtruderInfo : IExtruderInfo
{
    [JsonProperty("nozzle_diameter")]
    public double NozzleDiameter { get; set; }//mm
    [JsonProperty("p")]
    public PlasticConsumptionInfo Plastic { get; set; }
    [JsonProperty("f")]
    public FiberConsumptionInfo Fiber { get; set; }

    /// <summary>
    /// Explicit implementations expose the concrete usage types through the interface as the shared
    /// material type.
    /// </summary>
    IMaterialConsumptionInfo IExtruderInfo.Plastic => Plastic;

    IMaterialConsumptionInfo IExtruderInfo.Fiber => Fiber;
}
