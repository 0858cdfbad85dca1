/*
 * Summarises one material's usage as length, volume, mass and cost. The JSON constructor restores
 * stored figures as they are. The other constructor derives them from a raw consumption figure,
 * the filament diameter, density and spool data.
 */
using Cyrinia.Aura.Models.Entities.Project;
using Cyrinia.Aura.Models.Enums;
using Newtonsoft.Json;

namespace Cyrinia.Aura.Models.Entities.PrintData;

public class MaterialPrintData
{
    public MaterialType MaterialType { get; }

    public string Name { get; }

    public double Length { get; }

    public double Volume { get; }

    public double Mass { get; }

    public double Cost { get; }

    /// <summary>
    /// Newtonsoft uses this constructor when deserializing, so stored values are taken unchanged.
    /// </summary>
    [JsonConstructor]
    public MaterialPrintData(MaterialType materialType, string name, double length, double volume, double mass, double cost)
    {
        MaterialType = materialType;

        Name = name;

        Length = length;

        Volume = volume;

        Mass = mass;

        Cost = cost;
    }

    public MaterialPrintData(string name, MaterialType materialType, double consumption, double diameter, double density, double spoolWeightOrLength, double costPerSpool)
    {
        this.Name = name;

        // Dividing consumption by 1000 converts it for Length and is reused in the volume and
        // plastic-mass formulas. For example, 10000 gives 10.
        this.Length = consumption / 1000;

        this.MaterialType = materialType;

        var radius = diameter / 2;

        // Cross-section of round filament. With diameter 1.75 the radius is 0.875 and the area is
        // about 2.405, so a consumption of 10000 gives a Volume of 24.1.
        var area = Math.Pow(radius, 2) * Math.PI;

        this.Volume = Math.Round(area * consumption / 1000, 1);

        // Any material type other than PLASTIC or FIBER leaves Mass and Cost at zero.
        if (this.MaterialType == MaterialType.PLASTIC)
        {
            // Continuing the example, density 1.24 times 24.05 gives a Mass of 29.8.
            this.Mass = Math.Round(density * area * consumption / 1000, 1);
        }
        else if (this.MaterialType == MaterialType.FIBER)
        {
            this.Mass = Math.Round((consumption / 1000000) * density, 1);
        }

        if (this.MaterialType == MaterialType.PLASTIC)
        {
            // Left unrounded. With a spool value of 1000 and 20 per spool, 29.8 / 1000 * 20 gives
            // 0.596. A zero spool value gives Infinity or NaN rather than throwing, because the
            // arithmetic is double.
            this.Cost = (this.Mass / spoolWeightOrLength) * costPerSpool;
        }
        else if (this.MaterialType == MaterialType.FIBER)
        {
            this.Cost = Math.Round((consumption * costPerSpool / spoolWeightOrLength) / 1000000, 3);
        }
    }
}
