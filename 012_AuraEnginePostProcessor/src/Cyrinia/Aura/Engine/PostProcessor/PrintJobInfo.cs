/*
 * Gathers a print job's time, model data and per-extruder usage for JSON, keyed by extruder id.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Cyrinia.Aura.Engine.PostProcessor;

public class PrintJobInfo : IPrintJobInfo
{
    [JsonProperty("time")]
    public int PrintTime { get; set; } //seconds
    [JsonProperty("model_info")]
    public ModelInfo ModelInfo { get; set; }

    /// <summary>
    /// The field is private, but the attribute still has it serialized.
    /// </summary>
    [JsonProperty("extruders")]
    private Dictionary<int, ExtruderInfo> _extruderInfos = new();

    /// <summary>
    /// Each read builds a new, interface-typed copy of the dictionary.
    /// </summary>
    IReadOnlyDictionary<int, IExtruderInfo> IPrintJobInfo.ExtruderInfos =>
        _extruderInfos.ToDictionary(kv => kv.Key, kv => (IExtruderInfo)kv.Value);

    public PrintJobInfo()
    {
        _extruderInfos = new Dictionary<int, ExtruderInfo>();
    }

    public void AddExtruderInfo(int extruderId, ExtruderInfo extruderInfo)
    {
        // The first entry for an id wins; later calls with the same id are ignored.
        if (!_extruderInfos.ContainsKey(extruderId))
            _extruderInfos[extruderId] = extruderInfo;
    }
}
