/*
 * Builds a SessionModel from a settings set, a printer, a profile and lists of slot, extruder,
 * material and slot-extruder-material DTOs. Each DTO is wrapped in its mapper type. Each
 * slot-extruder-material entry is then joined to its single matching slot, extruder and material
 * to form an SEMModel. The settings set is mapped first because its printer GUID is needed to pick
 * the extruders.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Models.DTO.Project;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;

namespace Cyrinia.SlicingEngine.Compat;

public static class SessionModelMapper
{
    /// <summary>
    /// Maps a collection of DTO models to a SessionModel.
    /// </summary>
    public static SessionModel Map(
        SettingsSetDTO settingsSetDTO, 
        PrinterDTO printerDTO, 
        ProfileDTO profileDTO, 
        IEnumerable<SlotExtruderMaterialDTO> semDTOs,
        IEnumerable<SlotDTO> slotDTOs,
        IEnumerable<PlasticDTO> plasticDTOs,
        IEnumerable<CompositeDTO> compositeDTOs,
        IEnumerable<ExtruderPDTO> extruderPDTOs,
        IEnumerable<ExtruderCDTO> extruderCDTOs)
    {
        var sessionSettings = Map(settingsSetDTO);
        //Extruders at this point require slots, plastics or composites to create Eses
        //and then Sems need slots, extruders and materials too.
        //Translation is done here.
        var printerMapper = new PrinterMapper(printerDTO);
        var profileMapper = new ProfileMapper(profileDTO);
        // This is a deferred query, so each lookup below runs the Select over slotDTOs again.
        var slotMappers = slotDTOs.Select(x => new SlotMapper(x));
        var extruders = new List<IExtruder>();
        // P and C extruders share one list so a single lookup can match either the ExtruderCGuid
        // or the ExtruderPGuid of an entry.
        extruders.AddRange(extruderPDTOs.Select(x => new ExtruderPMapper(x)));
        extruders.AddRange(extruderCDTOs.Select(x => new ExtruderCMapper(x)));
        var materials = new List<IMaterial>();
        materials.AddRange(plasticDTOs.Select(x => new PlasticMapper(x)));
        materials.AddRange(compositeDTOs.Select(x => new CompositeMapper(x)));
        
        var semModels = new List<ISEMModel>();
        // Each Single throws if there is no match or more than one. For example, an extruder is
        // picked only if its ParentGUID equals the settings set's PrinterId and its GUID equals
        // the entry's C or P extruder id.
        semModels.AddRange(semDTOs.Select(
                x => new SlotExtruderMaterialMapper(x) as SlotExtruderMaterialSetting)
            .Select(x => new SEMModel(
                x, 
                slotMappers.Single(b => x.PrinterSlotGuid == b.GUID),
                extruders.Single(b => b.ParentGUID == sessionSettings.PrinterGuid && (b.GUID == x.ExtruderCGuid || b.GUID == x.ExtruderPGuid)),
                materials.Single(b => b.GUID == x.PlasticGuid || b.GUID == x.CompositeGuid))));
        return new SessionModel(
            sessionSettings,
            printerMapper,
            profileMapper,
            semModels);
    }

    /// <summary>
    /// Maps a DTO SettingsSet to SessionSettings
    /// </summary>
    public static SessionSettings Map(SettingsSetDTO settingsSet)
    {
        // Each SEM id from the settings set goes into the matching slot GUID property, so session
        // slots refer to slot-extruder-material entries.
        return new SessionSettings(false)
        {
            PrinterGuid = settingsSet.PrinterId,
            ProfileGuid = settingsSet.ProfileId,
            Inset0SlotGuid = settingsSet.Inset0SemId,
            InsetPlasticSlotGuid = settingsSet.InsetXPSemId,
            InfillSolidSlotGuid = settingsSet.InfillPSolidSemId,
            InfillPlasticCellularSlotGuid = settingsSet.InfillPCellularSemId,
            SupportSlotGuid = settingsSet.SupportSemId,
            InterfaceSupportSlotGuid = settingsSet.SupportInterfaceSemId,
            BrimSlotGuid = settingsSet.BrimSemId,
            SkirtSlotGuid = settingsSet.SkirtSemId,
            InsetFiberSlotGuid = settingsSet.InsetXFSemId,
            InfillFiberSlotGuid = settingsSet.InfillFSemId,
        };
    }
}
