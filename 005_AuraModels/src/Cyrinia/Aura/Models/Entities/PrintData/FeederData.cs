/*
 * Identifies one feeder by index and type (plastic or fiber); both are fixed after construction.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.PrintData;

public class FeederData
{
    public FeederType Type { get; }
    public int Index { get; }

    /// <summary>
    /// Leaves Index at zero and Type at its enum default.
    /// </summary>
    protected FeederData()
    {

    }

    public FeederData(int index, FeederType feederType)
    {
        Index = index;
        Type = feederType;
    }
}
