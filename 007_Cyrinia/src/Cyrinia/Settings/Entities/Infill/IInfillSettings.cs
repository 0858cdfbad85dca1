/*
 * Holds a settable infill generate switch, the micro layer height as an int UM value, and the
 * InfillType enum used for cellular patterns.
 */
using Cyrinia.Settings.Memento;

namespace Cyrinia.Settings.Entities.Infill;

public interface IInfillSettings
{
    bool Generate { get; set; }
    int MicroLayerHeightUM { get; }
}

/// <summary>
/// Values are 0 to 3 in declaration order, so inserting or reordering members changes the numbers
/// of the existing ones.
/// </summary>
public enum InfillType { LINE, GRID, TRIANGLES, ZIGZAG }
