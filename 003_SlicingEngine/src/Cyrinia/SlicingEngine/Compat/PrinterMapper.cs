using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;
using KinematicsType = Cyrinia.SettingsDB.Enums.KinematicsType;

namespace Cyrinia.SlicingEngine.Compat;

public class PrinterMapper : PrinterSettings
{
    public PrinterMapper(PrinterDTO dto) : base(true)
    {
        GUID = dto.Id;
        Name = new ValueSimple<string>(dto.Name, dto.NameOver);
        TravelSpeedXY = new ValueMaxMin<int>(dto.TravelSpeedXY, dto.TravelSpeedXYOver, 1000, 1, 100);
        TravelSpeedZ = new ValueMaxMin<int>(dto.TravelSpeedZ, dto.TravelSpeedZOver, 1000, 1, 20);
        AreaSizeX = new ValueMaxMin<double>(dto.AreaSizeX, dto.AreaSizeXOver, 1000000, 10, 200);
        AreaSizeY = new ValueMaxMin<double>(dto.AreaSizeY, dto.AreaSizeYOver, 1000000, 10, 200);
        AreaSizeZ = new ValueMaxMin<double>(dto.AreaSizeZ, dto.AreaSizeZOver, 1000000, 10, 200);
        HomeXPosition = new ValueMaxMin<double>(dto.HomeXPosition, dto.HomeXPositionOver, 1000000, -1000, 0);
        HomeYPosition = new ValueMaxMin<double>(dto.HomeYPosition, dto.HomeYPositionOver, 1000000, -1000, 0);
        HomeZPosition = new ValueMaxMin<double>(dto.HomeZPosition, dto.HomeZPositionOver, 1000000, -1000, 0);
        HasHeatedChamber = new ValueSimple<bool>(dto.HasHeatedChamber, dto.HasHeatedChamberOver);
        HeatedChamberIndex = new ValueMaxMin<int>(dto.HeatedChamberIndex, dto.HeatedChamberIndexOver, 999, 0, 0);
        ChamberHeatupSpeed = new ValueMaxMin<double>(dto.ChamberHeatupSpeed, dto.ChamberHeatupSpeedOver, 100, 0.1, 1.0);
        HasHeatedTable = new ValueSimple<bool>(dto.HasHeatedTable, dto.HasHeatedTableOver);
        TableHeatupSpeed = new ValueMaxMin<double>(dto.TableHeatupSpeed, dto.TableHeatupSpeedOver, 100, 0.1, 0.68);
        AdditionalRetract = new ValueMaxMin<double>(dto.AdditionalRetract, dto.AdditionalRetractOver, 1000, 0, 0.0);
        DoUnretractBeforeToolChange = new ValueSimple<bool>(dto.DoUnretractBeforeToolChange, dto.DoUnretractBeforeToolChangeOver);
        ZLiftOnToolchange = new ValueMaxMin<double>(dto.ZLiftOnToolChange, dto.ZLiftOnToolChangeOver, 1000, 0, 10.0);
        UseAccelerations = new ValueSimple<bool>(dto.UseAccelerations, dto.UseAccelerationsOver);
        Inset0Acceleration = new ValueMaxMin<int>(dto.Inset0Acceleration, dto.Inset0AccelerationOver, 10000, 50, 5000);
        RegularAcceleration = new ValueMaxMin<int>(dto.RegularAcceleration, dto.RegularAccelerationOver, 100000, 50, 3000);
        UseJerks = new ValueSimple<bool>(dto.UseJerks, dto.UseJerksOver);
        Inset0Jerk = new ValueMaxMin<int>(dto.Inset0Jerk, dto.Inset0JerkOver, 100, 1, 5);
        RegularJerk = new ValueMaxMin<int>(dto.RegularJerk, dto.RegularJerkOver, 100, 1, 20);
        KinematicsType = new ValueSimple<KinematicsType>((KinematicsType)dto.KinematicsType, (KinematicsType?)dto.KinematicsTypeOver);
        BlocksBufferSize = new ValueMaxMin<int>(dto.BlocksBufferSize, dto.BlocksBufferSizeOver, 50000, 1, 16);
        DefaultAccelerationRetract = new ValueMaxMin<double>(dto.DefaultAccelerationRetract, dto.DefaultAccelerationRetractOver, 500000, 1, 10000);
        DefaultAccelerationX = new ValueMaxMin<double>(dto.DefaultAccelerationX, dto.DefaultAccelerationXOver, 500000, 1, 1000);
        DefaultAccelerationY = new ValueMaxMin<double>(dto.DefaultAccelerationY, dto.DefaultAccelerationYOver, 500000, 1, 1000);
        DefaultAccelerationZ = new ValueMaxMin<double>(dto.DefaultAccelerationZ, dto.DefaultAccelerationZOver, 500000, 1, 45);
        DefaultAccelerationE = new ValueMaxMin<double>(dto.DefaultAccelerationE, dto.DefaultAccelerationEOver, 500000, 1, 800);
        DefaultJerkX = new ValueMaxMin<double>(dto.DefaultJerkX, dto.DefaultJerkXOver, 5000, 0.01, 10.0);
        DefaultJerkY = new ValueMaxMin<double>(dto.DefaultJerkY, dto.DefaultJerkYOver, 5000, 0.01, 10.0);
        DefaultJerkZ = new ValueMaxMin<double>(dto.DefaultJerkZ, dto.DefaultJerkZOver, 5000, 0.01, 0.4);
        DefaultJerkE = new ValueMaxMin<double>(dto.DefaultJerkE, dto.DefaultJerkEOver, 5000, 1, 5);
        PostprocessorType = new ValueSimple<PostprocessorType>(dto.PostprocessorType, dto.PostprocessorTypeOver);
        UseRelativeExtrusionDistances = new ValueSimple<bool>(dto.UseRelativeExtrusionDistances, dto.UseRelativeExtrusionDistancesOver);
        StartGCode = new ValueSimple<string>(dto.StartGCode, dto.StartGCodeOver);
        EndGCode = new ValueSimple<string>(dto.EndGCode, dto.EndGCodeOver);
        Description = new ValueSimple<string>(dto.Description, dto.DescriptionOver);
        IsBelmetoApproved = new ValueSimple<bool>(dto.IsBelmetoApproved, null);
        Version = new ValueMaxMin<int>(dto.Version, null, 214748364, 0, 1);
        EditionPackage = (Cyrinia.LM.Enums.EditionPackage)dto.Edition;
    }
}
