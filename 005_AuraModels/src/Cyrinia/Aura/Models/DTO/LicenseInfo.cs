/*
 * Carries read-only license details, all fixed at construction.
 */
namespace Cyrinia.Aura.Models.DTO;

using System;
using Enums;

public class LicenseInfo {
    public Edition Edition { get; }
    public bool HasPremium { get; }
    public string Version { get; }
    
    /// <summary>
    /// Getter-only properties are settable only here, so every instance is identical.
    /// </summary>
    public LicenseInfo() {
        Edition = Edition.OPEN;
        HasPremium = true;
        Version = "ConvexCrossetOptimizer";
    }
}
