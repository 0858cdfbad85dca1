/*
 * A value-type snapshot of the two bridge settings. Each assignment copies it, so a saved snapshot
 * stays independent of the live settings.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.Settings.Entities.Bridge
{
    [ExcludeFromCodeCoverage]
    public struct BridgeSettingsMemento
    {
        private int _speed;

        private int _bridgeFanSpeedPercent;

        public int Speed
        {
            readonly get { return _speed; }
            set { _speed = value; }
        }

        public int BridgeFanSpeedPercent
        {
            readonly get { return _bridgeFanSpeedPercent; }
            set { _bridgeFanSpeedPercent = value; }
        }
    }
}
