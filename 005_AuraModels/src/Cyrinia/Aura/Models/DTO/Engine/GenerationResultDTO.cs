using Cyrinia.Aura.Models.DTO.Engine.PrintLayer;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using System.Collections.Generic;
using System;

namespace Cyrinia.Aura.Models.DTO.Engine;

/// <summary>
/// Контейнер для результата генерации, содержит только сериализуемые данные
/// </summary>
public partial class GenerationResultDTO : IGenerationResult
{
    /// <summary>
    /// Блоки, оформленные под требования протокола побайтовой передачи
    /// </summary>
    public IEnumerable<PPBlockDTO> GeneratedBlocks { get => _generatedBlocks; }
    private readonly IEnumerable<PPBlockDTO> _generatedBlocks;

    /// <summary>
    /// Макрослои печати, сгруппированные по высоте, с набором PrintLayer для каждого типа сущности
    /// </summary>
    public IEnumerable<PrintLayerMacroDTO> PrintLayers { get => _printLayers; }
    private readonly IEnumerable<PrintLayerMacroDTO> _printLayers;

    /// <summary>
    /// Общие расходы градиентные для каждого из типов сущности, которые дало PrintIsland в генерации
    /// </summary>
    /// <remarks>
    /// PartMass это все пластики вместе взятые, остальные половины - только темплейты
    /// </remarks>
    public Dictionary<EntityType, EntityPrintData> EntityPrintDatas { get => _entityPrintDatas; }
    private readonly Dictionary<EntityType, EntityPrintData> _entityPrintDatas;

    /// <summary>
    /// Границы слотов печати с их индексами. Заготовка может содержать несколько таких слотов
    /// </summary>
    public List<SlotPrintData> SlotPrintDatas { get => _slotPrintDatas; }
    /// <summary>
    /// Readonly only fixes the reference. The list itself stays mutable through SlotPrintDatas.
    /// </summary>
    private readonly List<SlotPrintData> _slotPrintDatas;

    /// <summary>
    /// Leaves every backing field null, so a result built through this constructor returns null
    /// from all four collection properties.
    /// </summary>
    protected GenerationResultDTO()
    {

    }

    /// <summary>
    /// Nothing is checked for null and the collections are stored by reference, not copied. Later
    /// changes the caller makes to the list or dictionary show through the properties.
    /// </summary>
    public GenerationResultDTO(
        DateTime dateTime,
        string gCode,
        IEnumerable<PPBlockDTO> generatedBlocks,
        IEnumerable<PrintLayerMacroDTO> printLayers,
        Dictionary<EntityType, EntityPrintData> entityPrintDatas,
        List<SlotPrintData> slotPrintDatas,
        double partMass,
        double time)
    {
        DateTime = dateTime;
        GCode = gCode;
        // If this sequence is lazy, it is re-evaluated every time GeneratedBlocks is enumerated.
        _generatedBlocks = generatedBlocks;
        _printLayers = printLayers;
        _entityPrintDatas = entityPrintDatas;
        _slotPrintDatas = slotPrintDatas;
        PartMass = partMass;
        Time = time;
    }
}
