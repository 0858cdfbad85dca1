using System;
using System.Collections.Generic;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SettingsDB.Models
{
    /// <summary>
    /// Composite slot of a session as the post processor sees it: the fibre extruder and composite
    /// with its two G-code extruder indices, one for the plastic and one for the fibre feed
    /// </summary>
    public class SEMPPComposite : ISEMPPComposite
    {
        public static IEqualityComparer<ISEMPPComposite> SlotPFComparer { get; } = new SlotPFEqualityComparer();

        public SEMPPComposite(ISEMModel sem, int plasticExtruderIndex, int fiberExtruderIndex)
        {
            ExtruderC = (ExtruderCSettings)sem.Extruder;
            Composite = (CompositeSettings)sem.Material;
            PlasticExtruderIndex = plasticExtruderIndex;
            FiberExtruderIndex = fiberExtruderIndex;
            SlotNumbers = new List<int> { sem.Slot.SlotIndex.Total };
            Temperature = Composite.TemperaturePrint.Total;
        }

        public IExtruder Extruder => ExtruderC;

        public IMaterial Material => Composite;

        public ExtruderCSettings ExtruderC { get; }

        public CompositeSettings Composite { get; }

        /// <summary>Extruder index in the G-code: the plastic one of the pair</summary>
        public int SlotIndex => PlasticExtruderIndex;

        public int PlasticExtruderIndex { get; }

        public int FiberExtruderIndex { get; }

        /// <summary>Indexes of the printer's slots (SlotSettings.SlotIndex) the session put here</summary>
        public List<int> SlotNumbers { get; }

        /// <summary>Current temperature of the extruder while the G-code is built</summary>
        public int Temperature { get; set; }

        protected class SlotPFEqualityComparer : IEqualityComparer<ISEMPPComposite>
        {
            public bool Equals(ISEMPPComposite x, ISEMPPComposite y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                return x.PlasticExtruderIndex == y.PlasticExtruderIndex && x.FiberExtruderIndex == y.FiberExtruderIndex;
            }

            public int GetHashCode(ISEMPPComposite obj) =>
                obj == null ? 0 : HashCode.Combine(obj.PlasticExtruderIndex, obj.FiberExtruderIndex);
        }
    }
}
