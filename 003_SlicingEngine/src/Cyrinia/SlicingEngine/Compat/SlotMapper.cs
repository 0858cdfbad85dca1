using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SlicingEngine.Compat;

public class SlotMapper : SlotSettings
{
    public SlotMapper(SlotDTO dto) : base(dto.PrinterId, true)
    {
        GUID = dto.Id;
        SlotIndex = new ValueMaxMin<int>(dto.Index, dto.IndexOver, 256, 0, 0);
        SlotType = new ValueSimple<SlotType>((SlotType)dto.Type, (SlotType?)dto.TypeOver);
    }
}
