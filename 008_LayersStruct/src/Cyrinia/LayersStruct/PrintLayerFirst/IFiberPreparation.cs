/*
 * Adds two single Segment values, Segment and Tail, to IGenerateBlocks.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.LayersStruct.PrintLayerFirst;
public interface IFiberPreparation : IGenerateBlocks
{
    Segment Segment { get; }
    Segment Tail { get; }
}
