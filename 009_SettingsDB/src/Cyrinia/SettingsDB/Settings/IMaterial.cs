/*
 * A material's print settings: the name, the preheat, wait, first-layer and print temperatures,
 * the bed and chamber temperatures, cooling, travel retraction and extra length on tool change.
 * Through IBelmetoApproved it also carries an approval flag.
 */
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Settings;

public interface IMaterial : IBaseSettings, IBelmetoApproved
{
    ValueSimple<string> Name { get; }

    ValueMaxMin<double> ExtraLengthPOnToolChange { get; }
    
    ValueSimple<bool> EnablePrintCooling { get; }
    
    ValueMaxMin<double> RetractionLengthOnTravel { get; }

    ValueSimple<bool> EnablePreheat { get; }

    ValueMaxMin<int> TemperaturePreheat { get; }

    ValueMaxMin<int> TemperatureWait { get; }


    ValueMaxMin<int> BedTemperatureOnFLs { get; }
    
    ValueMaxMin<int> BedTemperature { get; }
    
    ValueMaxMin<int> ChamberTemperature { get; }

    /// <summary>
    /// A plain int rather than a value wrapper, unlike the other members here.
    /// </summary>
    int FirstLayersHeightUM { get; }
    
    ValueMaxMin<int> TemperatureOnFLs { get; }
    
    ValueMaxMin<int> TemperaturePrint { get; }
}
