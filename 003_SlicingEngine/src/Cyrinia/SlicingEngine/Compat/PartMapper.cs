/*
 * Converts a project part DTO into a slicer Part. The STL model string becomes the mesh, each
 * layup rule DTO becomes a LayupRuleMapper, and each mask part goes through Map with the same
 * profile settings.
 */
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models.DTO.Project;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;

namespace Cyrinia.SlicingEngine.Compat;

public class PartMapper : Part
{
    public PartMapper(ProfileSettings profileSettings,PartDTO dto)
    {
        // Only the first mesh returned by the conversion is used.
        Mesh = PartHelper.CreateMesh(MeshService.ConvertStringToMesh(dto.Model,ModelType.STL)[0]);
        // The second Select casts to the base type so that ToList yields a list of LayupRule; the
        // DTO order is kept.
        LayupRules = dto.LayupRules.Select(x=>new LayupRuleMapper(profileSettings,x)).Select(x=>(LayupRule)x).ToList();
        EnableLayupData = dto.IsLayupsEnabled;
        MaskData = dto.MaskParts.Select(x=>Map(profileSettings,x)).ToList();
        EnableMaskData = dto.IsMasksEnabled;
    }

    public static MaskPart Map(ProfileSettings profileSettings,MaskPartDTO dto)
    {
        return new MaskPart
        {
            Mesh = PartHelper.CreateMesh(MeshService.ConvertStringToMesh(dto.Model,ModelType.STL)[0]),
            Priority = dto.Priority,
            MaskRule = new MaskRuleMapper(profileSettings,dto)
        };
    }
}
