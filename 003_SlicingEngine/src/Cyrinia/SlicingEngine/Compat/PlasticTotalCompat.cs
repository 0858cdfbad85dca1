/*
 * Converts a PlasticSettings into a PlasticTotal by copying the Total value of five of its
 * settings onto a new Plastic entity.
 */
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Entities.Total;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SlicingEngine.Compat;

public static class PlasticTotalCompat
{
    public static PlasticTotal Compat(this PlasticSettings plastic)
    {
        var plasticEntity = Plastic.Create();
        plasticEntity.Name = plastic.Name.Total;
        plasticEntity.FilamentDiameter = plastic.FilamentDiameter.Total;
        plasticEntity.Density = plastic.Density.Total;
        plasticEntity.SpoolWeight = plastic.SpoolWeight.Total;
        plasticEntity.CostPerSpool = plastic.CostPerSpool.Total;

        // The entity is populated before it is wrapped, so PlasticTotal receives it with all five
        // copied fields set.
        return new PlasticTotal(plasticEntity);
    }
}
