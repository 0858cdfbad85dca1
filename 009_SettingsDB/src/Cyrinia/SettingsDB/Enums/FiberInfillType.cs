namespace Cyrinia.SettingsDB.Enums
{
    public enum FiberInfillType
    {
        SOLID,
        CELLULAR_RHOMBIC,
        CELLULAR_ISOGRID,
        CELLULAR_ANISOGRID,
        CELLULAR_TETRAGRID,
        Solid = SOLID,
        CellularRhombic = CELLULAR_RHOMBIC,
        CellularIsogrid = CELLULAR_ISOGRID,
        CellularAnisogrid = CELLULAR_ANISOGRID,
        CellularTetragrid = CELLULAR_TETRAGRID
    }
}
