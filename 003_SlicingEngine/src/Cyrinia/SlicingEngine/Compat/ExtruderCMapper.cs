/*
 * Builds an ExtruderCSettings object from an ExtruderCDTO by pairing each setting value with its
 * matching Over field and wrapping the pair. Numeric settings go into ValueMaxMin with three
 * constants fixed in this mapper, while Name, CutCode and HasFan go into ValueSimple. The DTO's
 * PrinterId is used twice: as the first base constructor argument and as ParentGUID.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SlicingEngine.Compat;

public class ExtruderCMapper : ExtruderCSettings
{
    /// <summary>
    /// The base constructor runs before this body, so the assignments below replace any values it
    /// gives these properties.
    /// </summary>
    public ExtruderCMapper(ExtruderCDTO dto) : base(dto.PrinterId, true)
    {
        GUID = dto.Id;
        FanIndex = new ValueMaxMin<int>(dto.FanIndex, dto.FanIndexOver, 255, 0, 0);
        // The trailing constants come from code, not the DTO, so changing them here affects every
        // C-extruder mapped this way.
        HeatupSpeed = new ValueMaxMin<double>(dto.HeatupSpeed, dto.HeatupSpeedOver, 100, 0.1, 1);
        CutDistance = new ValueMaxMin<double>(dto.CutDistance, dto.CutDistanceOver, 1000, 1, 40);
        FiberRestartLength =
            new ValueMaxMin<double>(dto.FiberRestartLength, dto.FiberRestartLengthOver, 1000, 0, 42);
        NozzleContactRadius =
            new ValueMaxMin<double>(dto.NozzleContactRadius, dto.NozzleContactRadiusOver, 10, 0, 1.2);
        NozzleContactRadiusExtended = new ValueMaxMin<double>(dto.NozzleContactRadiusExtended,
            dto.NozzleContactRadiusExtendedOver, 10, 0, 1.2);
        OffsetX = new ValueMaxMin<double>(dto.OffsetX, dto.OffsetXOver, 10000, -10000, 0);
        OffsetY = new ValueMaxMin<double>(dto.OffsetY, dto.OffsetYOver, 10000, -10000, 0);
        OffsetZ = new ValueMaxMin<double>(dto.OffsetZ, dto.OffsetZOver, 10000, -10000, 0);
        Name = new ValueSimple<string>(dto.Name, dto.NameOver);
        CutCode = new ValueSimple<string>(dto.CutCode, dto.CutCodeOver);
        HasFan = new ValueSimple<bool>(dto.HasFan, dto.HasFanOver);
        ParentGUID = dto.PrinterId;
    }
}
