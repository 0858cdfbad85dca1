/*
 * Read-only contract for one slot's print settings: the slot, heat-up speed, fan choice and index,
 * first-layer and print temperatures, preheat and wait temperatures, extra length on tool change,
 * travel retraction, cooling and chamber temperature. It declares only getters, so each
 * implementer decides where the values come from.
 */
namespace Cyrinia.Aura.Models.Entities.Total
{
    public interface ISEMTotal
    {
        Slot Slot { get; }
        double HeatupSpeed { get; }

        // fan
        bool HasFan { get; }
        int FanIndex { get; }

        // temperature
        double FirstLayersHeight { get; }
        int TemperatureOnFLs { get; }
        int TemperaturePrint { get; }
        bool EnablePreheat { get; }
        int TemperaturePreheat { get; }
        int TemperatureWait { get; }

        // toolchange
        double ExtraLengthPOnToolChange { get; }

        // travel moves
        double RetractionLengthOnTravel { get; }

        // post cooling
        bool EnablePrintCooling { get; }
        int ChamberTemperature { get; }
    }
}
