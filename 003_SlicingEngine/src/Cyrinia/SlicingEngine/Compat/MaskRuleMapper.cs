/*
 * Turns a mask part DTO into a MaskRule. The priority, layer index, profile settings and part id
 * go to the base constructor. The name, mask type and each perimeter and infill setting are then
 * wrapped one by one in ValueSimple or ValueMaxMin holders. PartMapper.Map creates one of these
 * for each mask part, so every mask part gets its own rule object.
 */
using Cyrinia.Aura.Models.DTO.Project;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SlicingEngine.Compat;

public class MaskRuleMapper : MaskRule
{
    public MaskRuleMapper(ProfileSettings profileSettings, MaskPartDTO dto) : base(dto.Priority,dto.LayerIndex,profileSettings, dto.PartId, true)
    {
        // Priority and LayerIndex are not assigned here, because the base constructor already
        // receives them.
        ModelName = dto.Name;
        MaskType = new ValueSimple<MaskType>((MaskType)dto.MaskType,null);
        
        Inset0Count = new ValueMaxMin<int>(dto.Inset0Count,null, 10000,0,1);
        // The bottom and top solid layer counts are both read from the one combined DTO field, so
        // they always start equal: a DTO value of 4 gives 4 to both.
        InfillSBottomLayerCount = new ValueMaxMin<int>(dto.InfillPSolidBottomTopLayerCount,null, 10000,0,3);
        InfillSTopLayerCount = new ValueMaxMin<int>(dto.InfillPSolidBottomTopLayerCount,null, 10000,0,3);
        
        // The perimeter counts use the same arguments as in LayupRuleMapper, including the shared
        // 10000 and 0.
        InsetXPCount = new ValueMaxMin<int>(dto.InsetXPCount,null, 10000,0,2);
        InsetFOuterCount = new ValueMaxMin<int>(dto.InsetFOuterCount,null, 10000,0,2);
        InsetFInnerCount = new ValueMaxMin<int>(dto.InsetFInnerCount,null, 10000,0,2);
        
        
        InsetXPOuterWithFiberCount = new ValueMaxMin<int>(dto.InsetXPOuterWithFiberCount,null, 10000,0,1);
        InsetXPInnerWithFiberCount = new ValueMaxMin<int>(dto.InsetXPInnerWithFiberCount,null, 10000,0,1);
        
        GenerateFiberPerimeters = new ValueSimple<bool>(dto.GenerateFiberPerimeters,null);
        GenerateFiberInfill = new ValueSimple<bool>(dto.GenerateFiberInfill,null);
        
        InfillFTetragridRibsAngle =
            new ValueMaxMin<int>(dto.InfillFTetragridRibsAngle,null,170,5,30);
        InfillFTetragridFillDensity =
            new ValueMaxMin<int>(dto.InfillFTetragridFillDensity,null,80,0,30);
        InfillFTetragridFillAngle =
            new ValueMaxMin<int>(dto.InfillFTetragridFillAngle,null,180,0,0);
        InfillFTetragridSideAngle =
            new ValueMaxMin<int>(dto.InfillFTetragridSideAngle,null,89,10,60);
    
        // The rhombic, isogrid and anisogrid densities pass 100 here, where LayupRuleMapper passes
        // 80. The tetragrid density passes 80 in both.
        InfillFRhombicFillDensity =
            new ValueMaxMin<int>(dto.InfillFRhombicFillDensity,null,100,0,30);
        InfillFRhombicFirstRibAngle =
            new ValueMaxMin<int>(dto.InfillFRhombicFirstRibAngle,null,180,0,0);
        InfillFRhombicSecondRibAngle =
            new ValueMaxMin<int>(dto.InfillFRhombicSecondRibAngle,null,180,0,90);
        
        // The enum cast does not validate the DTO number, so a value that names no member is kept
        // as it is.
        InfillPCellularFillType = new ValueSimple<InfillType>((InfillType)dto.InfillPCellularFillType,null);
        InfillPCellularFillDensity =
            new ValueMaxMin<int>(dto.InfillPCellularFillDensity,null,100,0,50);
        InfillPCellularFillAngle =
            new ValueMaxMin<double>(dto.InfillPCellularFillAngle,null,360,0, 0);
        // The angle step alone passes -360. It and the fill angle are doubles, while the other
        // numeric settings are ints.
        InfillPCellularFillAngleStep =
            new ValueMaxMin<double>(dto.InfillPCellularFillAngleStep,null,360,-360,0);
        
        InfillFIsogridFillDensity =
            new ValueMaxMin<int>(dto.InfillFIsogridFillDensity,null,100,0,30);
        InfillFIsogridFillAngle =
            new ValueMaxMin<int>(dto.InfillFIsogridFillAngle,null,180,0,0);
        
        InfillFAnisogridFillAngle =
            new ValueMaxMin<int>(dto.InfillFAnisogridFillAngle,null,180,0,0);
        InfillFAnisogridFillDensity =
            new ValueMaxMin<int>(dto.InfillFAnisogridFillDensity,null,100,0,30);
        InfillFAnisogridRibsAngle =
            new ValueMaxMin<int>(dto.InfillFAnisogridRibsAngle,null,170,5,30);
        
        // The solid angle list is kept as the raw DTO string and is not parsed here.
        InfillFType = new ValueSimple<FiberInfillType>((FiberInfillType)dto.InfillFType,null);
        InfillFSolidAngleList = new ValueSimple<string>(dto.InfillFSolidAngleList,null);
    }
} 
