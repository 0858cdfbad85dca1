/*
 * Holds one macro layer's index, the code line where it starts, and its micro layers, which
 * callers fill through MicroLayers because only the reference is fixed.
 */
using System.Collections.Generic;

namespace Aura.GuiModels.CodeViewer;

public class MacroLayerVisualData
{
    private readonly List<MicroLayerVisualData> _microLayers;
    public int MacroLayerIndex { get; set; }

    public int CodeStartLine { get; }
    

    public List<MicroLayerVisualData> MicroLayers => _microLayers;
    public MacroLayerVisualData(int macroLayerIndex, int codeLineNumber = 0)
    {
        _microLayers = new List<MicroLayerVisualData>();
        MacroLayerIndex = macroLayerIndex;
        CodeStartLine = codeLineNumber;
    }
}
