using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.SlicingEngine
{
    public interface IGenerationResultBuilder
    {
        IGenerationResult BuildGenerationResult(SessionSet sessionSet, string gCode, List<PrintLayerMacro> printLayers, List<PPBlock> blocks, List<SlotData> slotsData, TimeConsumption timeConsumption, int totalLayers);
    }
}
