/*
 * Immutable settings for an isogrid infill: the shared FiberInfillData, a density and an
 * orientation angle, all set once by the constructor and exposed through getters only.
 */
namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public readonly struct IsogridFiberInfillData
{
    private readonly FiberInfillData fiberInfillData;
    private readonly int density;
    private readonly int orientationAngle;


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


    /// <summary>
    /// The in parameter passes the FiberInfillData by read-only reference, and the assignment
    /// stores a copy of it in the field.
    /// </summary>
    public IsogridFiberInfillData(in FiberInfillData fiberInfillData, int density, int orientationAngle)
    {
        this.fiberInfillData = fiberInfillData;
        this.density = density;
        this.orientationAngle = orientationAngle;
    }
}
