namespace Cyrinia.SettingsDB.Enums;

public enum InfillType
{
    LINE = 0,
    GRID = 1,    
    TRIANGLES = 2,
    ZIGZAG = 3,
    CONCENTRIC = 4,
    HONEYCOMB = 5,
    TRIHEXAGON = 6,
    GYROID = 7,    
    THREEDHONEYCOMB = 8,
    CUBIC = 9,
    CROSSHATCH = 10,
    HILBERTCURVE = 11,
    ARCHIMEDEANCHORDS = 12,
    OCTAGRAMSPIRAL = 13,
    CROSSZIGZAG = 14
}
