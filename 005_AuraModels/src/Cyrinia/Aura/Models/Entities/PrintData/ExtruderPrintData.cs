/*
 * Pairs an extruder index with its name, both fixed at construction.
 */
namespace Cyrinia.Aura.Models.Entities.PrintData;

public class ExtruderPrintData
{
    public int Index { get; }
    public string Name { get; }

    public ExtruderPrintData(int index, string name)
    {
        Index = index;
        Name = name;
    }
}
