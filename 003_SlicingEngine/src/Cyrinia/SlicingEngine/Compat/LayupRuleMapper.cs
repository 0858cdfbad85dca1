/*
 * Turns a project layup rule DTO into a LayupRule for the slicer. The constructor passes the
 * profile settings and part id to the base, copies the layer index and heights directly, and wraps
 * each setting in a ValueMaxMin or ValueSimple holder. PartMapper builds one of these for each
 * layup rule in a part DTO.
 */
using Cyrinia.Aura.Models.DTO.Project;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SlicingEngine.Compat;

public class LayupRuleMapper : LayupRule
{
    public LayupRuleMapper(ProfileSettings profileSettings, LayupRuleDTO dto) : base(profileSettings, dto.PartId, true)
    {
        // The layer index and height range are copied as plain values, without the wrappers used
        // for the settings below.
        LayerIndex = dto.LayerIndex;
        StartHeightMM = dto.StartHeightMM;
        EndHeightMM = dto.EndHeightMM;
        
        // Every perimeter count passes the same 10000 and 0 and differs only in its last argument:
        // Inset0Count and the two XP-with-fiber counts pass 1, the others pass 2.
        Inset0Count = new ValueMaxMin<int>(dto.Inset0Count,null, 10000,0,1);
        InsetFOuterCount = new ValueMaxMin<int>(dto.InsetFOuterCount,null, 10000,0,2);
        InsetFInnerCount = new ValueMaxMin<int>(dto.InsetFInnerCount,null, 10000,0,2);
        GenerateFiberPerimeters = new ValueSimple<bool>(dto.GenerateFiberPerimeters,null);
        
        InsetXPCount = new ValueMaxMin<int>(dto.InsetXPCount,null, 10000,0,2);
        InsetXPOuterWithFiberCount = new ValueMaxMin<int>(dto.InsetXPOuterWithFiberCount,null, 10000,0,1);
        InsetXPInnerWithFiberCount = new ValueMaxMin<int>(dto.InsetXPInnerWithFiberCount,null, 10000,0,1);
        
        GenerateFiberInfill = new ValueSimple<bool>(dto.GenerateFiberInfill,null);
        // The tetragrid and anisogrid ribs angles pass 170 and 5, and the side angle passes 89 and
        // 10, unlike the 180 and 0 passed for fill angles.
        InfillFTetragridRibsAngle =
            new ValueMaxMin<int>(dto.InfillFTetragridRibsAngle,null,170,5,30);
        InfillFTetragridFillDensity =
            new ValueMaxMin<int>(dto.InfillFTetragridFillDensity,null,80,0,30);
        InfillFTetragridFillAngle =
            new ValueMaxMin<int>(dto.InfillFTetragridFillAngle,null,180,0,0);
        InfillFTetragridSideAngle =
            new ValueMaxMin<int>(dto.InfillFTetragridSideAngle,null,89,10,60);
    
        InfillFRhombicFillDensity =
            new ValueMaxMin<int>(dto.InfillFRhombicFillDensity,null,80,0,30);
        InfillFRhombicFirstRibAngle =
            new ValueMaxMin<int>(dto.InfillFRhombicFirstRibAngle,null,180,0,0);
        InfillFRhombicSecondRibAngle =
            new ValueMaxMin<int>(dto.InfillFRhombicSecondRibAngle,null,180,0,90);
        
        InfillFIsogridFillDensity =
            new ValueMaxMin<int>(dto.InfillFIsogridFillDensity,null,80,0,30);
        InfillFIsogridFillAngle =
            new ValueMaxMin<int>(dto.InfillFIsogridFillAngle,null,180,0,0);
        
        InfillFAnisogridFillAngle =
            new ValueMaxMin<int>(dto.InfillFAnisogridFillAngle,null,180,0,0);
        InfillFAnisogridFillDensity =
            new ValueMaxMin<int>(dto.InfillFAnisogridFillDensity,null,80,0,30);
        InfillFAnisogridRibsAngle =
            new ValueMaxMin<int>(dto.InfillFAnisogridRibsAngle,null,170,5,30);
        
        // The explicit enum cast does not check that the DTO value is a defined member, so an
        // unknown number passes through unchanged.
        InfillPCellularFillType = new ValueSimple<InfillType>((InfillType)dto.InfillPCellularFillType,null);
        InfillPCellularFillDensity =
            new ValueMaxMin<int>(dto.InfillPCellularFillDensity,null,100,0,50);
        InfillPCellularFillAngle =
            new ValueMaxMin<double>(dto.InfillPCellularFillAngle,null,360,0, 0);
        // The angle step is the only setting here that passes a negative argument, -360, and like
        // the fill angle it is a double.
        InfillPCellularFillAngleStep =
            new ValueMaxMin<double>(dto.InfillPCellularFillAngleStep,null,360,-360,0);
        
        InfillFType = new ValueSimple<FiberInfillType>((FiberInfillType)dto.InfillFType,null);
        InfillFSolidAngleList = new ValueSimple<string>(dto.InfillFSolidAngleList,null);
        
        // Priority is assigned directly at the end, whereas MaskRuleMapper hands its priority to
        // the base constructor.
        Priority = dto.Priority;
    }
}
