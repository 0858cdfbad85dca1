using System.Collections.Generic;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SettingsDB.Models
{
    /// <summary>
    /// Plastic slot of a session as the post processor sees it: the slot's extruder and plastic
    /// with the extruder index the G-code uses (numbered one after another over the session's slots)
    /// </summary>
    public class SEMPPPlastic : ISEMPPPlastic
    {
        public static IEqualityComparer<ISEMPPPlastic> ExtruderComparer { get; } = new ExtruderEqualityComparer();

        public SEMPPPlastic(ISEMModel sem, int slotIndex)
        {
            ExtruderP = (ExtruderPSettings)sem.Extruder;
            Plastic = (PlasticSettings)sem.Material;
            SlotIndex = slotIndex;
            SlotNumber = sem.Slot.SlotIndex.Total;
            Temperature = Plastic.TemperaturePrint.Total;
        }

        public IExtruder Extruder => ExtruderP;

        public IMaterial Material => Plastic;

        public ExtruderPSettings ExtruderP { get; }

        public PlasticSettings Plastic { get; }

        /// <summary>Extruder index in the G-code</summary>
        public int SlotIndex { get; }

        public int ExtruderIndex => SlotIndex;

        /// <summary>Index of the printer's slot (SlotSettings.SlotIndex) the session put here</summary>
        public int SlotNumber { get; }

        /// <summary>Current temperature of the extruder while the G-code is built</summary>
        public int Temperature { get; set; }

        protected class ExtruderEqualityComparer : IEqualityComparer<ISEMPPPlastic>
        {
            public bool Equals(ISEMPPPlastic x, ISEMPPPlastic y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                return x.ExtruderIndex == y.ExtruderIndex;
            }

            public int GetHashCode(ISEMPPPlastic obj) => obj == null ? 0 : obj.ExtruderIndex.GetHashCode();
        }
    }
}
