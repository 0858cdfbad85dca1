/*
 * Three interface infill patterns, each reachable under three names that share one value.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum InterfaceSupportInfillType
{
    ZIGZAG,
    GRID,
    LINE,
    zigZag = ZIGZAG,
    grid = GRID,
    line = LINE,
    // names the GUI (010) uses
    ZigZag = ZIGZAG,
    Grid = GRID,
    Line = LINE
}
