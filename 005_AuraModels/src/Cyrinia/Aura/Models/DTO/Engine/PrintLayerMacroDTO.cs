using Cyrinia.Aura.Models.DTO.Engine.PrintLayer;
using System;
using System.Collections.Generic;

namespace Cyrinia.Aura.Models.DTO.Engine;

/// <summary>
/// Набор печатных слоёв (всех типов) printLayers, представляющий высоту ModelLayer
/// </summary>
public class PrintLayerMacroDTO
{
    /// <summary>
    /// Индекс слоя
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Высота, на которой находятся принты
    /// </summary>
    public double Height { get; }

    /// <summary>
    /// Набор printLayers, представляющий высоту Height
    /// </summary>
    public IEnumerable<PrintLayerDTO> PrintLayers { get; }

    /// <summary>
    /// Index, Height and the heights of the layers are not checked against each other. The layer
    /// order is whatever the caller supplied.
    /// </summary>
    public PrintLayerMacroDTO(int index, double height, IEnumerable<PrintLayerDTO> printLayers)
    {
        Index = index;
        Height = height;
        PrintLayers = printLayers;
    }
}
