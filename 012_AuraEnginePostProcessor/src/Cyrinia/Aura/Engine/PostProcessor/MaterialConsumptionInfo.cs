/*
 * Models material usage for JSON as a base with name, weight and cost, extended by plastic and
 * fiber types that add length, with plastic also adding volume.
 */
using Newtonsoft.Json;

namespace Cyrinia.Aura.Engine.PostProcessor;

public class MaterialConsumptionInfo : IMaterialConsumptionInfo
{
    [JsonProperty("name")]
    public string MaterialName { get; set; }
    [JsonProperty("weight")]
    public double Weight { get; set; } //gr
    [JsonProperty("cost")]
    public double Cost { get; set; }
}

public class PlasticConsumptionInfo : MaterialConsumptionInfo
{
    [JsonProperty("length")]
    public double Length { get; set; } // mm
    [JsonProperty("volume")]
    public double Volume { get; set; } // mm^3
}

public class FiberConsumptionInfo : MaterialConsumptionInfo
{
    /// <summary>
    /// Fiber records a length but no volume, unlike plastic.
    /// </summary>
    [JsonProperty("length")]
    public double Length { get; set; } // mm
}
