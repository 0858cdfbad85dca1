/*
 * Settings for a solid fiber infill: FiberInfillData plus a list of angles.
 */
using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;

public struct SolidFiberInfillData
{
    private readonly FiberInfillData fiberInfillData;
    /// <summary>
    /// The constructor stores the caller's list reference, so every copy of this struct and the
    /// caller share one list, and changes to its contents show through Angles.
    /// </summary>
    private readonly List<int> angles;

    public readonly FiberInfillData FiberInfillData
    {
        get
        {
            return fiberInfillData;
        }
    }

    public readonly List<int> Angles
    {
        get
        {
            return angles;
        }
    }

    public SolidFiberInfillData(in FiberInfillData fiberInfillData, List<int> angles)
    {
        this.fiberInfillData = fiberInfillData;
        this.angles = angles;
    }
}
