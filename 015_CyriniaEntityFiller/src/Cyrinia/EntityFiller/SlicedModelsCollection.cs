/*
 * Builds a print-layer collection from the sliced models and computes per-microlayer island
 * contours with expanded and shrunk copies. GeneratePrintLayersAsync creates one print layer per
 * unique Z. It merges every model's inset-0 contours by layer index, has each model produce its
 * own layers against the merged set, and attaches them to print layers by absolute Z. When the
 * profile enables support, macro groups of SupportLayerData are filled with islands by
 * GenerateSupportAsync and GenerateSupportIslands, then copied onto matching print layers. Brim
 * and skirt go on the first layer, trailing empty layers are trimmed, and the rest are grouped
 * into macros.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.Slicer;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;
using NLog;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;

namespace Cyrinia.EntityFiller
{
    public partial class SlicedModelsCollection
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Supplies the profile whose flags and sizes decide every branch below; the helpers are
        /// injected so the geometry work lives outside this class.
        /// </summary>
        private readonly SessionSet _sessionSet;
        private readonly ILayerStructFactory _layerStructFactory;
        private readonly IEntityFillerHelperWrapper _entityFillerHelper;
        private readonly IPPBlocksBuilderHelperWrapper _blocksBuilderHelper;
        private readonly ISupportHelperWrapper _supportHelper;

        /// <summary>
        /// Shared state read by every generation method; the Models setter replaces the whole list.
        /// </summary>
        private List<ISlicedModel> _slicedModels;

        [ExcludeFromCodeCoverage]
        public List<ISlicedModel> Models
        {
            get => _slicedModels;
            set => _slicedModels = value;
        }

        [ExcludeFromCodeCoverage]
        public SlicedModelsCollection(SessionSet sessionSet, ILayerStructFactory layerStructFactory,
            IPPBlocksBuilderHelperWrapper blocksBuilderHelper, IEntityFillerHelperWrapper entityFillerHelper,
            ISupportHelperWrapper supportHelper)
        {
            _sessionSet = sessionSet;
            _layerStructFactory = layerStructFactory;
            _entityFillerHelper = entityFillerHelper;
            _blocksBuilderHelper = blocksBuilderHelper;

            _supportHelper = supportHelper;

            // Starts empty, so GeneratePrintLayersAsync returns null until models are assigned.
            Models = new List<ISlicedModel>();
        }

        /// <summary>
        /// Метод для рассчета составляющих Layer из ModelLayer
        /// </summary>
        /// <param name="generationData"></param>
        /// <param name="token"></param>
        /// <returns>PPLayersCollection</returns>
        [ExcludeFromCodeCoverage]
        public async Task<PrintLayersCollection> GeneratePrintLayersAsync(GenerationService generationData, CancellationToken token = default)
        {
            // With no models, no layers are built and the method returns null rather than an empty
            // collection.
            if (Models.TrueAny())
            {
                // One wipe tower instance is handed to every print layer, or null for all of them
                // when the profile disables it.
                var wipeTower =
                    _sessionSet.Profile.GenerateWipeTower ? _layerStructFactory.CreateWipeTower(_sessionSet) : null;
                // Keys are absolute Z values; each value pairs Item1 with LayerEntity flags, and
                // indices follow enumeration order (keys 200, 400, 600 give indices 0, 1, 2).
                var layerZUms = _entityFillerHelper.GetUniqueZUms(Models);
                var printLayers = new List<IPrintLayer>();
                var index = 0;
                foreach (var pair in layerZUms)
                {
                    // A print layer is flagged as manual support only when its entity flags
                    // include ManualSupport.
                    printLayers.Add(_layerStructFactory.CreatePrintLayer(pair.Key, index, pair.Value.Item1, pair.Value.Item2.HasFlag(LayerEntity.ManualSupport), _sessionSet,
                        _blocksBuilderHelper, _layerStructFactory, wipeTower));
                    index++;
                }

                // One dictionary per model, in the same order as Models.
                var modelPrintLayers = await GenerateModelsPrintLayersAsync(Models, generationData, token);

                List<SupportLayerData> supportLayers = null;
                if (_sessionSet.Profile.GenerateSupport)
                {
                    // The unique Z keys are passed so the macro groups line up with the print
                    // layers just created.
                    var macroGroups = _entityFillerHelper.GetMacroGroupsForModels(Models, layerZUms.Keys.Select(p => p)?.ToList());
                    await GenerateSupportAsync(macroGroups, generationData, token);
                    // Flattened after GenerateSupportAsync, which stores the islands on these same
                    // SupportLayerData objects.
                    supportLayers = macroGroups.SelectMany(p => p).ToList();
                }

                // ToDictionary throws on a repeated AbsoluteZUM, so this depends on the Z keys
                // above being unique; each model's layers are then added concurrently.
                var layersByZ = printLayers.ToDictionary(p => p.AbsoluteZUM);
                Parallel.ForEach(modelPrintLayers, modelLayers => AddModelPrintLayers(layersByZ, modelLayers));

                if (supportLayers != null)
                {
                    foreach (var supportLayer in supportLayers)
                    {
                        // Single throws unless exactly one print layer matches, so every support
                        // entry must correspond to one existing print layer.
                        var printLayer = printLayers.Single(p => IsSameLayer(p, supportLayer));
                        // Takes the first support entry that matches this print layer, so if
                        // several entries share a layer, the first one's islands are what get
                        // applied.
                        var supportLayerData = supportLayers.First(p => IsSameLayer(printLayer, p));

                        if (supportLayerData.SupportIslandThick.TrueAny())
                            printLayer.SetSupportThick(supportLayerData.SupportIslandThick);

                        if (supportLayerData.SupportIslandThin.TrueAny())
                            printLayer.SetSupportThin(supportLayerData.SupportIslandThin);

                        if (supportLayerData.SupportIslandInterface.TrueAny())
                            printLayer.SetSupportInterfaces(supportLayerData.SupportIslandInterface);
                    }
                }

                // Both contour sets come from the first print layer only, because brim and skirt
                // are printed there.
                var outerOnFL = _entityFillerHelper.GetOuterOnFL(printLayers[0], _sessionSet);
                var fullIslandOnFL = _entityFillerHelper.GetFullIslandOnFL(printLayers[0], _sessionSet);

                if (_sessionSet.Profile.GenerateBrim)
                {
                    // With brim-in-holes the full islands including holes are used, otherwise only
                    // outer contours; nothing is generated when the chosen set is empty.
                    if ((_sessionSet.Profile.GenerateBrimInHoles ? fullIslandOnFL : outerOnFL).TrueAny())
                    {
                        printLayers[0].ModelBrim = _entityFillerHelper.GenerateBrim(_sessionSet, () => CreateModelBrim(),
                            _sessionSet.Profile.GenerateBrimInHoles ? fullIslandOnFL : outerOnFL);
                    }
                }

                if (_sessionSet.Profile.GenerateSkirt)
                {
                    if (outerOnFL.TrueAny())
                    {
                        var skirt = _entityFillerHelper.GenerateSkirt(_sessionSet, () => CreateModelSkirt(), outerOnFL);
                        // Reverses the loop order in place; the null-conditionals leave a missing
                        // skirt or loop list untouched.
                        skirt?.SkirtLoops?.Reverse();
                        printLayers[0].ModelSkirt = skirt;
                    }
                }

                // Must run before macro grouping so that trailing empty layers do not produce
                // empty macros.
                RemovePsuedoPrintLayers(printLayers);
                return new PrintLayersCollection(_sessionSet, CreatePrintLayerMacros(printLayers));
            }

            return null;
        }

        /// <summary>
        /// Метод для иницализации слоев из макро уровней
        /// </summary>
        /// <param name="printLayers"></param>
        /// <returns></returns>
        private List<PrintLayerMacro> CreatePrintLayerMacros(List<IPrintLayer> printLayers)
        {
            // Groups come out in order of first appearance of each MacroLayerIndex.
            var ppLayersIslands = printLayers.GroupBy(p => p.MacroLayerIndex);
            
            var printLayerMacros = new List<PrintLayerMacro>();
            
            foreach (var ppLayersIsland in ppLayersIslands)
            {
                var index = (int)ppLayersIsland.Key; // <- определяет Z(Z_idx + 1)
                // Macro 0 uses the first-layer thickness; every other macro uses the regular macro
                // layer height.
                var height = index == 0 ? _sessionSet.Profile.FLThickness : _sessionSet.Profile.MacroLayerHeight;
                var ppLayers = new List<IPrintLayer>();
                // E.g. FLThickness 300 and MacroLayerHeight 200: index 0 gives 300, index 3 gives
                // 200*3+300 = 900.
                var absoluteZUM = index == 0? _sessionSet.Profile.FLThickness : _sessionSet.Profile.MacroLayerHeight * index + _sessionSet.Profile.FLThickness;
                foreach (var printLayer in ppLayersIsland)
                {
                    ppLayers.Add(printLayer);
                }

                printLayerMacros.Add(
                    _layerStructFactory.CreatePrintLayerMacro(index, height, absoluteZUM, ppLayers));
            }

            return printLayerMacros;
        }

        private void RemovePsuedoPrintLayers(List<IPrintLayer> printLayers)
        {
            // Walks down from the top, removing layers while they are empty and stopping at the
            // first non-empty one; empty layers below it stay, and an all-empty list ends up
            // empty.
            int j = printLayers.Count - 1;

            while (j >= 0)
            {
                if (!printLayers[j].IsEmpty())
                    break;

                printLayers.Remove(printLayers[j]);
                j--;
            }

        }

        /// <summary>
        /// Построение и поиск островов поддержек
        /// </summary>
        /// <param name="supportLayers"></param>
        /// <param name="generationData"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public async Task GenerateSupportAsync(List<List<SupportLayerData>> supportLayers, GenerationService generationData, CancellationToken token = default)
        {
            // With zero or one macro group there is nothing to support, but the progress tick is
            // still counted so both paths advance by one.
            if (supportLayers.Count <= 1)
            {
                generationData.IncrementTick();
                return;
            }

            // Only layers carrying the Model flag feed area generation; all groups are still
            // passed for context.
            var modelLayers = supportLayers
                .SelectMany(p => p)
                .Where(p => p.LayerEntity.HasFlag(LayerEntity.Model))
                .ToList();

            var supportAreas = await _supportHelper.GenerateSupportAreasAsync(modelLayers, supportLayers, _sessionSet, token);
            // The result maps each group to its thick area plus per-layer thin and interface
            // areas, consumed below by TryGetValue.
            var macroSupportAreas = await _supportHelper.ProcessMacrolayersSupportAreasAsync(supportAreas, supportLayers, token);

            var tasks = new List<Task>();
            // Every group except the last is processed on its own task; a group absent from the
            // map, or with both parts empty, gets no islands.
            foreach (var layers in supportLayers.Take(supportLayers.Count - 1))
            {
                tasks.Add(Task.Run(async () =>
                {
                    if (macroSupportAreas.TryGetValue(layers, out var areas)
                        && (areas.Item1.Count > 0 || areas.Item2.Count > 0))
                    {
                        GenerateSupportIslands(layers, areas.Item1, areas.Item2);
                    }
                }, token));
            }

            // Passing the token to Task.Run means a task cancelled before it starts makes WhenAll
            // throw, so the tick below is then skipped.
            await Task.WhenAll(tasks);
            generationData.IncrementTick();
        }

        /// <summary>
        /// поиск островов поддержек
        /// </summary>
        /// <param name="layers"></param>
        /// <param name="thickSupportArea"></param>
        /// <param name="microlayerSupportData"></param>
        /// <returns></returns>
        public void GenerateSupportIslands(
            List<SupportLayerData> layers,
            List<List<List<IntPoint>>> thickSupportArea,
            Dictionary<SupportLayerData, (List<List<List<IntPoint>>> thinArea, List<List<List<IntPoint>>> interfaceArea)> microlayerSupportData
            )
        {
            // Archimedean-chord infill handles the areas differently from the other fill types in
            // the else branch.
            if (_sessionSet.Profile.SupportFillType == SupportInfillType.Archimedean_chords)
            {
                // A group holding only layer 0 is treated as the first layer; its islands are
                // built once, and the method returns.
                if (layers.Count == 1 && layers.First().LayerIndex == 0) //single layer
                {
                    var firstLayer = layers.FirstOrDefault();

                    // For a model layer with an entry, the interface area is merged into the thick
                    // area so the first layer prints it as one region.
                    thickSupportArea = firstLayer.LayerEntity.HasFlag(LayerEntity.Model) && microlayerSupportData.TryGetValue(firstLayer, out var supportData)
                        ? PolygonHelper.UnionPoly(thickSupportArea, supportData.interfaceArea, false)
                        : thickSupportArea;

                    if (_sessionSet.Profile.GenerateBrim)
                    {
                        // E.g. if SupportXYDistance.ToUM() gives 800 and BrimDistanceToPart.ToUM()
                        // gives 100, period = 400 - 100 = 300 and the area grows by 300; zero or
                        // negative skips the offset.
                        var period = (_sessionSet.Profile.SupportXYDistance.ToUM() / 2) -
                                     _sessionSet.Profile.BrimDistanceToPart.ToUM();
                        if (period > 0)
                            thickSupportArea = PolygonHelper.Offset(thickSupportArea, period, 10, false);
                    }

                    // Z and index come from the last layer, which here is the only one.
                    firstLayer.SupportIslandThick = _entityFillerHelper
                        .GetSupportIslands(_sessionSet, thickSupportArea, layers.Last().AbsoluteZUM,
                            layers.Last().LayerIndex, SupportIslandType.FirstLayer);
                    return;
                }

                // In this mode the thin area is stored as the Thick islands and the group's
                // thickSupportArea is not used; null entries and layers without data are skipped.
                foreach (var item in layers)
                {
                    if ((item != null) && microlayerSupportData.TryGetValue(item, out var supportData))
                    {
                        var thinArea = supportData.thinArea;
                        var interfaceArea = supportData.interfaceArea;

                        if (thinArea!=null && thinArea.Count>0)
                            item.SupportIslandThick = _entityFillerHelper.GetSupportIslands(_sessionSet, thinArea, item.AbsoluteZUM, item.LayerIndex, SupportIslandType.Thick);

                        if (interfaceArea!=null && interfaceArea.Count > 0)
                            item.SupportIslandInterface = _entityFillerHelper.GetSupportIslands(_sessionSet, interfaceArea, item.AbsoluteZUM, item.LayerIndex, SupportIslandType.Interface);

                    }
                }
            }
            else
            {
                if (layers.Count == 1 && layers.First().LayerIndex == 0) //single layer
                {
                    var firstLayer = layers.FirstOrDefault();

                    // The indexer requires an entry for a Model-flagged first layer and throws
                    // KeyNotFoundException otherwise, unlike the TryGetValue used in the other
                    // branch.
                    thickSupportArea =
                        firstLayer.LayerEntity.HasFlag(LayerEntity.Model)
                        ? PolygonHelper.UnionPoly(thickSupportArea, microlayerSupportData[firstLayer].Item2, false)
                        : thickSupportArea;

                    if (_sessionSet.Profile.GenerateBrim)
                    {
                        var period = (_sessionSet.Profile.SupportXYDistance.ToUM() / 2) -
                                     _sessionSet.Profile.BrimDistanceToPart.ToUM();
                        if (period > 0)
                            thickSupportArea = PolygonHelper.Offset(thickSupportArea, period, 10, false);
                    }

                    firstLayer.SupportIslandThick = _entityFillerHelper
                        .GetSupportIslands(_sessionSet, thickSupportArea, layers.Last().AbsoluteZUM,
                            layers.Last().LayerIndex, SupportIslandType.FirstLayer);
                    return;
                }

                // The whole thick area of the group is placed once, on its last layer.
                var lastLayer = layers.LastOrDefault();
                if (lastLayer != null)
                    lastLayer.SupportIslandThick = _entityFillerHelper.GetSupportIslands(_sessionSet, thickSupportArea, layers.Last().AbsoluteZUM, layers.Last().LayerIndex, SupportIslandType.Thick);

                foreach (var item in layers)
                {
                    if (item.LayerEntity.HasFlag(LayerEntity.Model) && microlayerSupportData.TryGetValue(item, out var supportData))
                    {
                        var thinArea = supportData.thinArea;
                        var interfaceArea = supportData.interfaceArea;

                        // Removing the thick area keeps thin islands from overlapping the thick
                        // ones on the last layer.
                        thinArea = PolygonHelper.Difference(thinArea, thickSupportArea, 10, false);

                        //CleanSupport - вычищает малые куски тонких островов
                        thinArea = PolygonHelper.CleanPolygons(thinArea, 10);

                        // Thin and interface islands use each layer's own Z and index, unlike the
                        // thick islands, which use the last layer's.
                        item.SupportIslandThin = _entityFillerHelper.GetSupportIslands(_sessionSet,
                            thinArea,
                            item.AbsoluteZUM,
                            item.LayerIndex, SupportIslandType.Thin);

                        item.SupportIslandInterface = _entityFillerHelper.GetSupportIslands(_sessionSet,
                            interfaceArea,
                            item.AbsoluteZUM,
                            item.LayerIndex, SupportIslandType.Interface);
                    }


                    // MainBase layers below the last receive copies of the last layer's thick
                    // islands, each re-stamped with that layer's own Z and index.
                    if (item.LayerEntity.HasFlag(LayerEntity.MainBase) && item != lastLayer)
                    {
                        if (item.SupportIslandThick is null) item.SupportIslandThick = new List<ISupportIsland>();

                        foreach (var it in lastLayer.SupportIslandThick)
                        {
                            item.SupportIslandThick.Add(it.CloneWithAbsoluteZUM(item.AbsoluteZUM, item.LayerIndex));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs in two phases: every model's inset-0 contours are computed concurrently, then each
        /// model builds its layers concurrently against the merged contours of all models.
        /// </summary>
        private async Task<List<Dictionary<int, List<IModelPrintLayer>>>> GenerateModelsPrintLayersAsync(
            List<ISlicedModel> models, GenerationService generationData, CancellationToken token = default)
        {
            var contoursByIndex = new Dictionary<int, List<List<List<IntPoint>>>>();
            var insetTasks = new List<Task<Dictionary<int, List<List<List<IntPoint>>>>>>();
            foreach (var model in models)
            {
                insetTasks.Add(model.GenerateInset0Async(generationData, token));
            }

            var insets = await Task.WhenAll(insetTasks.ToArray());
            // Models that return no contours are left out of the merge.
            foreach (var inset in insets.Where(p => p.TrueAny()).ToList())
            {
                // Merges by layer index and rebuilds the dictionary each pass, e.g. {0:[a],1:[b]}
                // plus {1:[c]} gives {0:[a],1:[b,c]}.
                contoursByIndex = contoursByIndex
                    .Concat(inset)
                    .GroupBy(p => p.Key)
                    .ToDictionary(p => p.Key, p => p.SelectMany(x => x.Value).ToList());
            }

            var modelPrintLayers = await Task.WhenAll(models.Select(model =>
                GenerateModelPrintLayersAsync(model, contoursByIndex, generationData, token)));
            return modelPrintLayers.ToList();
        }

        private async Task<Dictionary<int, List<IModelPrintLayer>>> GenerateModelPrintLayersAsync(ISlicedModel model,
            Dictionary<int, List<List<List<IntPoint>>>> contours, GenerationService generationData,
            CancellationToken token = default)
        {
            var printLayers = await model.GeneratePrintLayersAsync(contours, generationData, token);
            // Returns the model's layers keyed by int, in the form AddModelPrintLayers consumes.
            return _entityFillerHelper.SplitPrintLayersToFirstAndOther(printLayers);
        }

        /// <summary>
        /// Метод для рассчета расширенных KeyContour-ов 
        /// </summary>
        /// <param name="layerZValues"></param>
        /// <returns></returns>
        public async Task<List<MicroLayerContours>> GenerateLayerContoursAsync(List<int> layerZValues)
        {
            // Coefficient times the inset-0 extrusion width, truncated to int, e.g. 1.5 × 400 =
            // 600.
            var avoidCrossingOuterOffset = (int)(_sessionSet.Profile.AvoidCrossingOuterOffsetCoeff * _sessionSet.Profile.Inset0EWUM);
            var avoidCrossingInnerOffset = (int)(_sessionSet.Profile.AvoidCrossingInnerOffsetCoeff * _sessionSet.Profile.Inset0EWUM);
            var tasks = new List<Task<MicroLayerContours>>();

            for (var layerCounter = 0; layerCounter < layerZValues.Count; layerCounter++)
            {
                // Copies the loop counter so each lambda captures its own index; capturing
                // layerCounter itself would let the tasks read a later value.
                var layerIndex = layerCounter;
                tasks.Add(Task.Run(() => GetLayerContours(layerIndex, layerZValues[layerIndex],
                    avoidCrossingOuterOffset, avoidCrossingInnerOffset)));
            }

            // WhenAll keeps task order, so results line up with layerZValues.
            var generateLayerContoursAsync = await Task.WhenAll(tasks);
            return generateLayerContoursAsync.ToList();
        }

        public List<MicroLayerContours> GenerateLayerContours(List<int> layerZValues)
        {
            // E.g. Inset0EWUM 400 and InsetXPEWUM 450 give expandOffset 1000 and shrinkOffset 400
            // + 202 = 602.
            var expandOffset = (int)(2.5 * _sessionSet.Profile.Inset0EWUM);
            var shrinkOffset = _sessionSet.Profile.Inset0EWUM + (int)(_sessionSet.Profile.InsetXPEWUM * 0.45);
            var microLayerContours = new List<MicroLayerContours>();

            for (var layerCounter = 0; layerCounter < layerZValues.Count; layerCounter++)
            {
                // The sequential counterpart; each entry's index is its position in layerZValues.
                microLayerContours.Add(GetLayerControursTasks(layerCounter, layerZValues[layerCounter]));
            }

            return microLayerContours;

            // Метод для рассчета расширенных KeyContour-ов 
            MicroLayerContours GetLayerControursTasks(int layerIndex, int layerZ)
            {
                var microLayerContour = new MicroLayerContours
                {
                    Index = layerIndex,
                    Islands = new List<List<List<IntPoint>>>(),
                    IslandsExpanded = new List<List<List<IntPoint>>>(),
                    IslandsShrinked = new List<List<List<IntPoint>>>(),
                    AbsoluteZUM = layerZ
                };

                foreach (var model in Models)
                {
                    // SingleOrDefault throws if a model has two microlayers for the index; a model
                    // with none contributes nothing.
                    var microLayer = model.MicroLayers.SingleOrDefault(p => IsMicroLayerOfIndex(p, layerIndex));
                    if (microLayer != null && microLayer.AllArea.TrueAny())
                    {
                        microLayerContour.Islands.AddRange(microLayer.AllArea);
                        foreach (var contour in microLayer.AllArea)
                        {

                            // Each contour is offset on its own and then split into separate
                            // islands, so an expansion is not merged with neighbouring contours
                            // here.
                            var expandedContour = PolygonHelper.ProcessIntoSeparateIsland(
                                PolygonHelper.Offset(contour, expandOffset, 10, false)
                            );
                            if (expandedContour.Any())
                                microLayerContour.IslandsExpanded.AddRange(expandedContour);

                            // The negative offset shrinks the contour; thin contours can vanish
                            // entirely, which the Any check below skips.
                            var shrinkedContour = PolygonHelper.ProcessIntoSeparateIsland(
                                PolygonHelper.Offset(contour, -shrinkOffset, 10, false)
                            );

                            if (shrinkedContour.Any())
                                microLayerContour.IslandsShrinked.AddRange(shrinkedContour);
                        }
                    }
                }

                return microLayerContour;
            }
        }
    }
}
