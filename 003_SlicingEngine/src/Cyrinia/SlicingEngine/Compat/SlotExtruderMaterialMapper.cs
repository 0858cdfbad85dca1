/*
 * Copies the ids of a slot-extruder-material DTO into the setting base class, so the session
 * mapper can use the result as a SlotExtruderMaterialSetting.
 */
using System;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SlicingEngine.Compat;

/// <summary>
/// Maps a SlotExtruderMaterialDTO to a SlotExtruderMaterialSetting
/// </summary>
public class SlotExtruderMaterialMapper : SlotExtruderMaterialSetting
{
    /// <summary>
    /// The base constructor receives Guid.Empty, and GUID is then overwritten with dto.Id.
    /// </summary>
    public SlotExtruderMaterialMapper(SlotExtruderMaterialDTO dto) : base(Guid.Empty, true)
    {
        GUID = dto.Id;
        PrinterSlotGuid = dto.SlotId;
        ExtruderCGuid = dto.ExtruderCId;
        ExtruderPGuid = dto.ExtruderPId;
        PlasticGuid = dto.PlasticId;
        CompositeGuid = dto.CompositeId;
    }
}
