using System.Collections.Generic;
using Cyrinia.Aura.Models.Entities.Project;
namespace Aura.Monolith.Domain.Entities;

/// <summary>
/// Szablon projektu.
/// </summary>
/// <param name="SlotExtruderMaterials">Materiał w slocie.</param>
/// <param name="SettingsSet">Ustawienia procesu.</param>
public record ProjectTemplate(
    IEnumerable<SlotExtruderMaterial> SlotExtruderMaterials,
    SettingsSet SettingsSet
);
