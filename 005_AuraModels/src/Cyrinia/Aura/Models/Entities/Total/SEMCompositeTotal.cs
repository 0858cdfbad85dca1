/*
 * Pairs one slot with composite extruder settings and composite material settings, and answers
 * each print value by forwarding the read: heat-up speed and fan data come from the extruder,
 * while layer height, temperatures, preheat, retraction, cooling and chamber values come from the
 * material. Nothing is cached, so each property shows the referenced objects as they are when
 * read. SettingsSetTotal compares the Slot of these objects to merge roles that print from the
 * same slot.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.Total
{
    public class SEMCompositeTotal : ISEMTotal
    {
        private readonly Slot _slot;
        private readonly ExtruderCTotal _extruder;
        private readonly CompositeTotal _material;

        public virtual Slot Slot { get => _slot; }
        public virtual ExtruderCTotal Extruder { get => _extruder; }
        public virtual CompositeTotal Material { get => _material; }
        public virtual double HeatupSpeed => Extruder.HeatupSpeed;
        public bool HasFan => Extruder.HasFan;
        public virtual int FanIndex => Extruder.FanIndex;
        public double FirstLayersHeight => Material.FirstLayersHeight;
        public int TemperatureOnFLs => Material.TemperatureOnFLs;
        public int TemperaturePrint => Material.TemperaturePrint;
        public bool EnablePreheat => Material.EnablePreheat;
        public int TemperaturePreheat => Material.TemperaturePreheat;
        public int TemperatureWait => Material.TemperatureWait;
        public double ExtraLengthPOnToolChange => Material.ExtraLengthPOnToolChange;
        public double RetractionLengthOnTravel => Material.RetractionLengthOnTravel;
        public bool EnablePrintCooling => Material.EnablePrintCooling;
        public virtual int ChamberTemperature => Material.ChamberTemperature;

        /// <summary>
        /// Leaves all three references null; any property other than Slot, Extruder and Material
        /// then throws NullReferenceException when read.
        /// </summary>
        public SEMCompositeTotal() { }

        public SEMCompositeTotal(Slot slot, ExtruderCTotal extruder, CompositeTotal material)
        {
            this._slot = slot;
            this._extruder = extruder;
            this._material = material;
        }
    }
}
