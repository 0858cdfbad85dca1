namespace Cyrinia.Aura.Models;

/// <summary>
/// Marks the settings entities (printer, profile, slots, extruders, materials) that are stored and edited as a whole.
/// </summary>
public interface ISetting
{
}
