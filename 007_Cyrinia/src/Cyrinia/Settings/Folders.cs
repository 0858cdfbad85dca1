using System;

namespace Cyrinia.Settings;

/// <summary>The parts of a settings file's folder (<see cref="SettingsFileSerializer"/>).</summary>
[Flags]
public enum Folders
{
    DEFAULT = 1,
    USER = 2,
    MATERIALS = 4,
    PLASTIC = 8,
    FIBERS = 16,
    PRINTERS = 32,
    PROFILES = 64,
    SESSIONS = 128,
}
