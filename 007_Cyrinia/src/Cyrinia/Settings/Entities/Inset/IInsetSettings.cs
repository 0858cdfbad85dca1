/*
 * Holds one settable switch, ExpandThinWalls, which carries the Advanced attribute.
 */
namespace Cyrinia.Settings.Entities.Inset;

public interface IInsetSettings
{
    [Advanced] bool ExpandThinWalls { get; set; }
}
