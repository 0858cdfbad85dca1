/*
 * Carries only the printer id that a new extruder is created for.
 */
using System;

namespace Cyrinia.Aura.Models.Entities;

public record ExtruderPCreateData(Guid PrinterId)
{
}
