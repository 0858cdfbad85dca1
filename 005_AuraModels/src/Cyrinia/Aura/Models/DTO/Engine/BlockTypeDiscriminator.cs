namespace Cyrinia.Aura.Models.DTO.Engine;

/// <summary>
/// Тип блока <see cref="PPBlockDTO"/>
/// </summary>
public enum BlockTypeDiscriminator
{
    Acceleration,
    BedHeatupFast,
    BedHeatupSlow,
    ChamberHeatupFast,
    ChamberHeatupSlow,
    ChangeExtruder,
    Comment,
    CurrentEntityType,
    CurrentLayer,
    CurrentMacroLayer,
    CustomText,
    CustomizedCodeBlock,
    Cut,
    Delay,
    EndReinforcedPolygon,
    Extrude,
    ExtruderHeatupFast,
    ExtruderHeatupSlow,
    FanOn,
    Home,
    Jerk,
    LayersCount,
    Move,
    Parking,
    ResetExtrusion,
    Retract,
    SetAbsolutePositioning,
    SetExtruderMode,
    SetUnitsToMM,
    StartReinforcedPolygon,
    SynchronizeMotions,
    Travel,
    Unparking,
    // 012's arc move (arc fitting): no declared member means it
    ArcMove,
}
