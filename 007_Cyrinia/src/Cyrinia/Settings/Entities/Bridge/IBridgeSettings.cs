/*
 * Exposes the Advanced-marked bridge speed and bridge fan percent as settable ints, and moves both
 * in and out of a BridgeSettingsMemento through CreateMemento and LoadMemento.
 */
namespace Cyrinia.Settings.Entities.Bridge;

public interface IBridgeSettings
{
    [Advanced] int Speed { get; set; }
    [Advanced] int BridgeFanSpeedPercent { get; set; }
        
    BridgeSettingsMemento CreateMemento();
    void LoadMemento(BridgeSettingsMemento memento);
}
