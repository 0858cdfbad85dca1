/*
 * Holds a set of generation outputs as settable properties: post-processor blocks, print layers,
 * print data keyed by entity type, per-slot print data and a session set, exposed through
 * IGenerationResult.
 */
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using EntityType = Cyrinia.Aura.Models.Enums.EntityType;

namespace Cyrinia.SlicingEngine
{
    public class GenerationResult : IGenerationResult
    {
        /// <summary>
        /// Each property starts as null despite its non-nullable type, so callers must assign them
        /// before reading.
        /// </summary>
        public List<PPBlock> GeneratedBlocks { get; set; } = null!;
        public List<PrintLayerMacro> PrintLayers { get; set; } = null!;
        public Dictionary<EntityType, EntityPrintData> EntityPrintDatas { get; set; } = null!;
        public SessionSet SessionSet { get; set; } = null!;
        public List<SlotPrintData> SlotPrintDatas { get; set; } = null!;
    }
}
