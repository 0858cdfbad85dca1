/*
 * Pairs one slot with plastic extruder settings and plastic material settings, answering heat-up
 * speed and fan queries from the extruder and layer, temperature, preheat, retraction and cooling
 * queries from the material, re-reading them on every access. SettingsSetTotal compares the Slot
 * of these objects to merge plastic roles that share a slot.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.Total
{
    public class SEMPlasticTotal : ISEMTotal
    {
        private readonly Slot _slot;
        private readonly ExtruderPTotal _extruder;
        private readonly PlasticTotal _material;

        public virtual Slot Slot { get => _slot; }
        public virtual ExtruderPTotal Extruder { get => _extruder; }
        public virtual PlasticTotal Material { get => _material; }
        public virtual double HeatupSpeed => Extruder.HeatupSpeed;
        public virtual bool HasFan => Extruder.HasFan;
        public virtual int FanIndex => Extruder.FanIndex;
        public virtual double FirstLayersHeight => Material.FirstLayersHeight;
        public virtual int TemperatureOnFLs => Material.TemperatureOnFLs;
        public virtual int TemperaturePrint => Material.TemperaturePrint;
        public bool EnablePreheat => Material.EnablePreheat;
        public int TemperaturePreheat => Material.TemperaturePreheat;
        public int TemperatureWait => Material.TemperatureWait;
        public double ExtraLengthPOnToolChange => Material.ExtraLengthPOnToolChange;
        public double RetractionLengthOnTravel => Material.RetractionLengthOnTravel;
        public virtual bool EnablePrintCooling => Material.EnablePrintCooling;
        public virtual int ChamberTemperature => Material.ChamberTemperature;

        /// <summary>
        /// Protected, so only subclasses can create an instance with null references; a forwarded
        /// property read on such an instance throws unless an override supplies the value.
        /// </summary>
        protected SEMPlasticTotal() { }
        public SEMPlasticTotal(Slot slot, ExtruderPTotal extruder, PlasticTotal material)
        {
            this._slot = slot;
            this._extruder = extruder;
            this._material = material;
        }
    }
}
