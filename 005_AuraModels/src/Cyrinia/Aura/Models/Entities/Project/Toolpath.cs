using Newtonsoft.Json;

namespace Cyrinia.Aura.Models.Entities.Project;

/// <summary>
/// Represents a toolpath step.
/// </summary>
public class ToolpathStep
{
    /// <summary>
    /// Setters are public, so steps inside a Toolpath's list can be changed in place; record
    /// equality compares the list reference, not the steps.
    /// </summary>
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public int LayerIndex { get; set; }
    public int LineIndex { get; set; }
    public int LineType { get; set; }

    /// <summary>
    /// Main constructor.
    /// </summary>
    public ToolpathStep(double x, double y, double z, int layerIndex, int lineIndex, int lineType)
    {
        X = x;
        Y = y;
        Z = z;
        LayerIndex = layerIndex;
        LineIndex = lineIndex;
        LineType = lineType;
    }
}

/// <summary>
/// Represents a toolpath.
/// </summary>
public record Toolpath(Guid Id, List<ToolpathStep> Steps, double MaxLineShift);
