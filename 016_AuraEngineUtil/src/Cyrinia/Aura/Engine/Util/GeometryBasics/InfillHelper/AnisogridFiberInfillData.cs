namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

/// <summary>
/// Immutable bundle of lattice settings. A default instance has zero density and angles and a
/// default FiberInfillData.
/// </summary>
public readonly struct AnisogridFiberInfillData
{
    /// <summary>
    /// The infill parameters and geometry of the parts for which the lattice is to be created.
    /// </summary>
    private readonly FiberInfillData fiberInfillData;
    /// <summary>
    /// Level of lattice compared to infill density. If density=100 then lattice be 100% infill density. If density=50 that will mean that the lattice  density will be  50% of infill density.
    /// </summary>
    private readonly int density;
    private readonly int orientationAngle;
    private readonly int angleBetweenMainRibs;
    /// <summary>
    /// Indicating whether a fiber lattice should print anchor backstitch segments near an apex point.
    /// </summary>
    private readonly bool isNearApex;

    public FiberInfillData FiberInfillData => fiberInfillData;

    public int Density => density;

    public int OrientationAngle => orientationAngle;
    public int AngleBetweenMainRibs => angleBetweenMainRibs;
    public bool IsNearApex => isNearApex;

    /// <summary>
    /// Values are stored as given, with no range check. The in parameter avoids a copy at the call,
    /// but the field still keeps its own copy.
    /// </summary>
    public AnisogridFiberInfillData(in FiberInfillData fiberInfillData, int density, int orientationAngle, int angleBetweenMainRibs, bool isNearApex)
    {
        this.fiberInfillData = fiberInfillData;
        this.density             = density;
        this.orientationAngle           = orientationAngle;
        this.angleBetweenMainRibs          = angleBetweenMainRibs;
        this.isNearApex = isNearApex;
    }
}
