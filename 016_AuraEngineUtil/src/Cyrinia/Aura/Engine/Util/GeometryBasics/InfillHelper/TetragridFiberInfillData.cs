/*
 * Immutable settings for a tetragrid infill: FiberInfillData, a density, an orientation angle, the
 * angle between the main ribs and a side angle. The constructor fills in every field and the
 * properties only read them back, with no validation or derived values.
 */
namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public readonly struct TetragridFiberInfillData
{
    private readonly FiberInfillData fiberInfillData;
    private readonly int density;
    private readonly int orientationAngle;
    private readonly int angleBetweenMainRibs;
    private readonly int sideAngle;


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

    public readonly int OrientationAngle
    {
        get
        {
            return orientationAngle;
        }
    }

    public readonly int AngleBetweenMainRibs
    {
        get
        {
            return angleBetweenMainRibs;
        }
    }

    public readonly int SideAngle
    {
        get
        {
            return sideAngle;
        }
    }


    /// <summary>
    /// The parameters are stored in declaration order, so callers must pass the orientation,
    /// main-rib and side angles in that sequence, since all three are int and the compiler cannot
    /// catch a swap.
    /// </summary>
    public TetragridFiberInfillData(in FiberInfillData fiberInfillData, int density, int orientationAngle, int angleBetweenMainRibs, int sideAngle)
    {
        this.fiberInfillData = fiberInfillData;
        this.density = density;
        this.orientationAngle = orientationAngle;
        this.angleBetweenMainRibs = angleBetweenMainRibs;
        this.sideAngle = sideAngle;
    }
}
