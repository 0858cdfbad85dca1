/*
 * Turns a CompositeSettings object into a CompositeTotal by assigning the Total value of ten of
 * its settings to a new Composite entity and wrapping that entity.
 */
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SlicingEngine.Compat;

public static class CompositeTotalCompat
{
    /// <summary>
    /// Extension method, called as composite.Compat(); a null composite throws when its first
    /// setting is read.
    /// </summary>
    public static Aura.Models.Entities.Total.CompositeTotal Compat(this CompositeSettings composite)
    {
        var entity = Aura.Models.Entities.Composite.Create();
        entity.PlasticName = composite.PlasticName.Total;
        entity.PlasticDiameter = composite.PlasticDiameter.Total;
        entity.PlasticDensity = composite.PlasticDensity.Total;
        entity.PlasticSpoolWeight = composite.PlasticSpoolWeight.Total;
        entity.PlasticCostPerSpool = composite.PlasticCostPerSpool.Total;
        entity.FiberName = composite.FiberName.Total;
        entity.FiberDiameter = composite.FiberDiameter.Total;
        entity.LinearDensity = composite.LinearDensity.Total;
        entity.FiberSpoolLength = composite.FiberSpoolLength.Total;
        entity.CostPerSpool = composite.CostPerSpool.Total;
        
        // Entity fields not assigned above keep whatever Create gave them.
        return new Aura.Models.Entities.Total.CompositeTotal(entity);
    }
}
