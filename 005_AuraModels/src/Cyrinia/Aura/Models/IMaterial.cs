namespace Cyrinia.Aura.Models;

/// <summary>
/// Marks the material entities (plastic, composite and their totals).
/// </summary>
public interface IMaterial
{
}
