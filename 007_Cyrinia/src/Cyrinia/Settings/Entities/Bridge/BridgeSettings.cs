/*
 * Holds a bridge speed and a fan speed percentage, with defaults and a snapshot/restore pair.
 * CreateMemento copies both values into a struct, and LoadMemento writes them back through the
 * setters. The setters store values as given, with no range check.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Settings.Entities.Bridge
{
    [ExcludeFromCodeCoverage]
    public class BridgeSettings : IBridgeSettings
    {
        private int _speed;
        private int _bridgeFanSpeedPercent;
        public int Speed
        {
            get => _speed;
            set
            {
                _speed = value;
            }
        }
        public int BridgeFanSpeedPercent
        {
            get => _bridgeFanSpeedPercent;
            set
            {
                _bridgeFanSpeedPercent = value;
            }
        }

        [ExcludeFromCodeCoverage]
        public void SetDefault()
        {
            // The defaults are a speed of 20 and a fan at 100 percent.
            Speed = 20;
            BridgeFanSpeedPercent = 100;
        }

        public BridgeSettingsMemento CreateMemento()
        {
            // Because the memento is a struct, the returned snapshot is a separate copy, so later
            // changes to these settings leave it unchanged.
            var bridgeSettingsMemento = new BridgeSettingsMemento();
            bridgeSettingsMemento.Speed = Speed;
            bridgeSettingsMemento.BridgeFanSpeedPercent = BridgeFanSpeedPercent;
            return bridgeSettingsMemento;
        }

        public void LoadMemento(BridgeSettingsMemento memento)
        {
            // A struct parameter cannot be null, so restoring needs no null check.
            Speed = memento.Speed;
            BridgeFanSpeedPercent = memento.BridgeFanSpeedPercent;
        }

    }
}
