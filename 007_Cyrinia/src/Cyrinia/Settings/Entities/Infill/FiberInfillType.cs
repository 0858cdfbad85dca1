using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Entities.Infill;

public enum FiberInfillType
{
    SOLID,
    CELLULAR_RHOMBIC,
    CELLULAR_ISOGRID,
    CELLULAR_ANISOGRID,
}

public enum AnisogridRibPlacement
{
    NEAR_APEX,
    MIDDLE,
}
