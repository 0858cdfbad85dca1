/*
 * Pairs an extruder, a material and a slot index with a temperature that can be set.
 */
namespace Cyrinia.SettingsDB.Settings.PrintSettings;

public interface ISEMPP
{
    IExtruder Extruder { get; }

    IMaterial Material { get; }

    int SlotIndex { get; }

    int Temperature { get; set; }
}
