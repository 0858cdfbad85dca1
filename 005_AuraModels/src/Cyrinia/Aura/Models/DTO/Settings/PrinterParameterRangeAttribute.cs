using System;

namespace Cyrinia.Aura.Models.DTO.Settings;

/// <summary>
/// Значение ограничено параметром принтера с именем <see cref="PrinterParameter"/> (например, максимальной температурой печати).
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
public class PrinterParameterRangeAttribute : Attribute
{
    public string PrinterParameter { get; }

    public PrinterParameterRangeAttribute(string printerParameter)
    {
        PrinterParameter = printerParameter;
    }
}
