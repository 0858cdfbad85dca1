using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.PostProcessor
{
    /// <summary>Print job info written into the G-code header (time, extruders and their materials)</summary>
    public interface IPrintJobInfo
    {
        IReadOnlyDictionary<int, IExtruderInfo> ExtruderInfos { get; }
    }

    /// <summary>Material consumption of one extruder</summary>
    public interface IExtruderInfo
    {
        IMaterialConsumptionInfo Plastic { get; }

        IMaterialConsumptionInfo Fiber { get; }
    }

    /// <summary>Consumption of one material</summary>
    public interface IMaterialConsumptionInfo
    {
    }
}
