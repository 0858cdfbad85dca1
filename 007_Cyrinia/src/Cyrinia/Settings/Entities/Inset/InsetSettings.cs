/*
 * Holds one settable flag, ExpandThinWalls, with no constructor logic or derived values.
 */
using System.Diagnostics.CodeAnalysis;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Settings.Memento;
using Cyrinia.Settings.Printer;

namespace Cyrinia.Settings.Entities.Inset;

[ExcludeFromCodeCoverage]
public class InsetSettings : IInsetSettings
{
    public bool ExpandThinWalls { get; set; }
}
