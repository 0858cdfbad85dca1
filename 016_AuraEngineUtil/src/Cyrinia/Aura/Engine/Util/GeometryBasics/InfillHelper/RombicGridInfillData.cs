/*
 * Immutable settings for a rombic grid infill: FiberInfillData, a density and two rib angles, set
 * once through the constructor. No range check or unit conversion happens here; callers get the
 * values exactly as passed in.
 */
namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public readonly struct RombicGridInfillData
{
    private readonly FiberInfillData fiberInfillData;
    private readonly int density;
    private readonly int firstRibAngle;
    private readonly int secondRibAngle;


    public readonly FiberInfillData FiberInfillData
    {
        get
        {
            return fiberInfillData;
        }
    }

    public readonly int Density
    {
        get
        {
            return density;
        }
    }

    public readonly int FirstRibAngle
    {
        get
        {
            return firstRibAngle;
        }
    }

    public readonly int SecondRibAngle
    {
        get
        {
            return secondRibAngle;
        }
    }


    /// <summary>
    /// The two angles are stored separately and are not compared, so equal values are accepted.
    /// </summary>
    public RombicGridInfillData(in FiberInfillData fiberInfillData, int density, int firstRibAngle, int secondRibAngle)
    {
        this.fiberInfillData = fiberInfillData;
        this.density = density;
        this.firstRibAngle = firstRibAngle;
        this.secondRibAngle = secondRibAngle;
    }
}
