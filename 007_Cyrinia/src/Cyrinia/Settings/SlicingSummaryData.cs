/*
 * Holds the progress and material-consumption results of a generation run. Callers set MaxTicks
 * and then call IncrementTick once per unit of work. Each call recomputes an integer percentage
 * and raises PercentProgressChanged only when that percentage changes. The two consumption lists
 * are plain settable lists of the record structs below.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Settings;

[ExcludeFromCodeCoverage]
public class GenerationData
{
    private int percentProgress;

    public int PercentProgress
    {
        get => percentProgress;
        private set
        {
            // Equal values return early, so listeners get one event per distinct percentage, and
            // the event is raised with null arguments.
            if (percentProgress == value)
                return;

            percentProgress = value;
            PercentProgressChanged?.Invoke(this, null);
        }
    }

    public event EventHandler PercentProgressChanged;

    private int tick;
    public int Tick { get => tick; private set => tick = value; }

    public void IncrementTick()
    {
        // Interlocked keeps concurrent increments on the shared field from losing counts.
        Interlocked.Increment(ref tick);
        // This is integer division, so with MaxTicks 8 the third tick gives 300 / 8 = 37, and a
        // MaxTicks of zero throws DivideByZeroException.
        var newProgress = Tick * 100 / MaxTicks;
        if (newProgress <= 100)
        {
            if (newProgress != PercentProgress)
            {
                PercentProgress = newProgress;
            }
        }
        else
        {
            // Ticks past MaxTicks hold the percentage at 100.
            PercentProgress = 100;
        }
    }

    /// <summary>
    /// Only the counter is reset, and PercentProgress keeps its old value until the next
    /// IncrementTick.
    /// </summary>
    public void ResetTick()
    {
        Tick = 0;
    }

    private int maxTicks;
    public int MaxTicks { get => maxTicks; set => maxTicks = value; }
    private List<MaterialData> plasticConsumption;
    public List<MaterialData> PlasticConsumption { get => plasticConsumption; set => plasticConsumption = value; }
    private List<MaterialPFData> compositeConsumption;
    public List<MaterialPFData> CompositeConsumption { get => compositeConsumption; set => compositeConsumption = value; }

    public GenerationData()
    {
        this.Tick = 0;
        // MaxTicks starts at 1, so IncrementTick cannot divide by zero before a caller sets it.
        this.MaxTicks = 1;
    }
}

/// <summary>
/// A consumption record for one extruder's material, holding length, mass and cost as doubles.
/// </summary>
[ExcludeFromCodeCoverage]
public struct MaterialData
{
    private string name;
    public string Name { readonly get => name; set => name = value; }
    private string plasticType;
    public string PlasticType { readonly get => plasticType; set => plasticType = value; }
    private int extruderIndex;
    public int ExtruderIndex { readonly get => extruderIndex; set => extruderIndex = value; }
    private double length;
    public double Length { readonly get => length; set => length = value; }
    private double mass;
    public double Mass { readonly get => mass; set => mass = value; }
    private double cost;
    public double Cost { readonly get => cost; set => cost = value; }
}

/// <summary>
/// A per-extruder record with two parallel groups, the P-suffixed fields and the F-suffixed fields
/// together with FiberType.
/// </summary>
[ExcludeFromCodeCoverage]
public struct MaterialPFData
{
    private int extruderIndex;
    public int ExtruderIndex { readonly get => extruderIndex; set => extruderIndex = value; }

    private string nameP;
    public string NameP { readonly get => nameP; set => nameP = value; }
    private string plasticType;
    public string PlasticType { readonly get => plasticType; set => plasticType = value; }
    private double lengthP;
    public double LengthP { readonly get => lengthP; set => lengthP = value; }
    private double massP;
    public double MassP { readonly get => massP; set => massP = value; }
    private double costP;
    public double CostP { readonly get => costP; set => costP = value; }

    private string nameF;
    public string NameF { readonly get => nameF; set => nameF = value; }
    private string fiberType;
    public string FiberType { readonly get => fiberType; set => fiberType = value; }
    private double lengthF;
    public double LengthF { readonly get => lengthF; set => lengthF = value; }
    private double massF;
    public double MassF { readonly get => massF; set => massF = value; }
    private double costF;
    public double CostF { readonly get => costF; set => costF = value; }
}
