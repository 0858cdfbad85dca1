using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    /// <summary>
    /// Switch the printing head to another slot (extruder) and feeder type
    /// </summary>
    public class ChangeExtruder : PPBlock
    {
        private readonly int _newSlotIndex;
        private readonly FeederType _currentFeederType;
        private readonly int _oldSlotIndex;
        private readonly bool _forceSwitch;

        /// <summary>Slot to switch to</summary>
        public int NewSlotIndex => _newSlotIndex;
        /// <summary>Feeder of the new slot that prints next</summary>
        public FeederType CurrentFeederType => _currentFeederType;
        /// <summary>Slot printed before the switch, -1 when none</summary>
        public int OldSlotIndex => _oldSlotIndex;
        /// <summary>Switch even when the firmware would keep the current extruder</summary>
        public bool ForceSwitch => _forceSwitch;

        public ChangeExtruder(int newSlotIndex, FeederType currentFeederType, int oldSlotIndex, bool forceSwitch)
        {
            _newSlotIndex = newSlotIndex;
            _currentFeederType = currentFeederType;
            _oldSlotIndex = oldSlotIndex;
            _forceSwitch = forceSwitch;
        }
    }
}
