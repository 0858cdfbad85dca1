/*
 * Support infill patterns numbered 0 to 5; line, Archimedean_chords and gcode have no aliases.
 */
namespace Cyrinia.SettingsDB.Enums;

public enum SupportInfillType
{
    GRID,
    ZIGZAG,
    TREE,
    Tree = TREE,
    grid = GRID,
    zigZag = ZIGZAG,
    line = 3,
    Archimedean_chords = 4,
    gcode = 5,
    // names the GUI (010) uses
    Grid = GRID,
    ZigZag = ZIGZAG
}
