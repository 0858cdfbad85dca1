/*
 * Builds an ExtruderPSettings object from an ExtruderPDTO, wrapping each setting value with its
 * matching Over field. Numeric settings get constant arguments fixed in this mapper, while Name
 * and HasFan use ValueSimple. PrinterId goes both to the base constructor and to ParentGUID.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SlicingEngine.Compat;

public class ExtruderPMapper : ExtruderPSettings
{
    public ExtruderPMapper(ExtruderPDTO dto) : base(dto.PrinterId, true)
    {
        GUID = dto.Id;
        // The last constant here is 0.8, where the C-extruder mapper passes 1 for HeatupSpeed.
        HeatupSpeed = new ValueMaxMin<double>(dto.HeatupSpeed, dto.HeatupSpeedOver, 100, 0.1, 0.8);
        NozzleDiameter = new ValueMaxMin<double>(dto.NozzleDiameter, dto.NozzleDiameterOver, 4, 0.1, 0.4);
        OffsetX = new ValueMaxMin<double>(dto.OffsetX, dto.OffsetXOver, 10000, -10000, 0);
        OffsetY = new ValueMaxMin<double>(dto.OffsetY, dto.OffsetYOver, 10000, -10000, 0);
        OffsetZ = new ValueMaxMin<double>(dto.OffsetZ, dto.OffsetZOver, 10000, -10000, 0);
        Name = new ValueSimple<string>(dto.Name, dto.NameOver);
        FanIndex = new ValueMaxMin<int>(dto.FanIndex, dto.FanIndexOver, 255, 0, 0);
        HasFan = new ValueSimple<bool>(dto.HasFan, dto.HasFanOver);
        ParentGUID = dto.PrinterId;
    }
}
