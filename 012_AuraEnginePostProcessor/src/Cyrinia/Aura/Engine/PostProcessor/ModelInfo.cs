/*
 * Holds summary figures for a layered model, namely layer count, total height, bounding-box
 * corners and several per-feature layer heights, which Newtonsoft.Json maps to snake_case keys.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;
using Cyrinia.Aura.Models.Entities;

namespace Cyrinia.Aura.Engine.PostProcessor
{
    public class ModelInfo
    {
        /// <summary>
        /// No defaults are set, so keys missing from the JSON leave these numbers at zero.
        /// </summary>
        [JsonProperty("total_layers")] public int TotalLayers { get; set; }

        [JsonProperty("total_height")] public double TotalHeight { get; set; }

        /// <summary>
        /// The two corners are set independently, and no rule here ties them to each other or to
        /// TotalHeight.
        /// </summary>
        [JsonProperty("boundingbox_min")] public Point3D BoundingboxMin { get; set; }

        [JsonProperty("boundingbox_max")] public Point3D BoundingboxMax { get; set; }

        [JsonProperty("macro_layer_height")] public double MacroLayerHeight { get; set; }

        [JsonProperty("shell_height")] public double ShellHeight { get; set; }

        [JsonProperty("plastic_perimeter_height")] public double PlasticPerimeterHeight { get; set; }

        [JsonProperty("infill_height")] public double InfillHeight { get; set; }

        [JsonProperty("thick_support_layer_height")] public double ThickSupportLayerHeight { get; set; }
    }
}
