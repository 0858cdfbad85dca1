/*
 * Turns a list of printable parts into G-code and a generation result that carries per-slot and
 * per-entity material data. GenerateAsync builds triangle models and their mask meshes in parallel
 * and drops models too thin to print. It slices every model on one shared sorted list of Z
 * heights, builds micro layers per model and per mask priority, assigns rotating infill angles,
 * and hands the sliced collection on to print-layer and block generation. The blocks are then
 * framed with a header and a footer and turned into G-code by the postprocessor the session
 * selects, and the G-code's placeholders are filled with material, session and job data. The
 * filtered model list is kept in a field because the job-info bounding box is computed from it
 * after slicing, and any error raised during GenerateAsync is returned in its tuple rather than
 * thrown.
 */
using Cyrinia.Aura.Engine.PostProcessor;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Engine.PostProcessor.PostProcessors;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Models;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.EntityFiller;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.BlockFactory;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.Slicer;
using Cyrinia.SlicingEngine.Compat;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Unity.Interception.Utilities;
using EntityType = Cyrinia.Aura.Models.Enums.EntityType;
using InfillType = Cyrinia.SettingsDB.Enums.InfillType;
using MaskType = Cyrinia.SettingsDB.Enums.MaskType;
using MaterialType = Cyrinia.Aura.Models.Entities.PrintData.MaterialType;

namespace Cyrinia.SlicingEngine
{
    /// <summary>
    /// Слайсинг и формирование принт слоёв по срезам слоёв
    /// </summary>
    public class SlicingEngine : ISlicingEngine, IGenerationResultBuilder
    {
        #region Fields & Services

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Creates the three micro layer kinds (first, macro, regular) in SliceModel and again for
        /// mask sets in SetInfillFromMinZLayers.
        /// </summary>
        private IEntityFillerFactory _entityFillerFactory;

        /// <summary>
        /// Handed to every micro layer the factory creates and to the sliced-model collection.
        /// </summary>
        private ILayerStructFactory _layerStructFactory;

        /// <summary>
        /// Given only to the blocks-collection builder created in GenerateAsync.
        /// </summary>
        private IBlockFactory _blockFactory;

        private PolygonOptimizer _polygonOptimizer;

        private InsetFiberHelper _insetFiberHelper;

        private InsetPlasticHelper _insetPlasticHelper;

        private InfillHelperUtil _infillHelperUtil;

        private InfillHelperPlastic _infillHelperPlastic;

        private InfillHelperFiber _infillHelperFiber;

        private UtilHelpers _utilHelpers;

        /// <summary>
        /// Shared by the sliced-model collection and the entity filler helper wrapper built in the
        /// constructor.
        /// </summary>
        private ISupportHelperWrapper _supportHelperWrapper;

        private IPPBlocksBuilderHelperWrapper _ppBlocksBuilderHelperWrapper;

        /// <summary>
        /// Passed to every micro layer, every SlicedModel and the sliced-model collection.
        /// </summary>
        private IEntityFillerHelperWrapper _entityFillerHelperWrapper;

        /// <summary>
        /// Models kept by the most recent GenerateAsync call after filtering. CalculateBoundaries
        /// reads this field when SK3 job info is built, so the field must already hold the current
        /// models when BuildGenerationResult runs. It is replaced at the start of each call.
        /// </summary>
        private List<ITriangleModel>? _triangleModelList;

        #endregion

        #region Const & Readonly

        /// <summary>
        /// Wires the helper graph once per engine. One PolygonOptimizer instance is shared by the
        /// fiber inset helper and UtilHelpers. One InfillHelperUtil instance is shared by both
        /// infill helpers and UtilHelpers. These helpers therefore work with the same objects for
        /// the engine's whole life.
        /// </summary>
        public SlicingEngine()
        {
            _entityFillerFactory = new EntityFillerFactory();
            _layerStructFactory = new LayerStructFactory();
            _blockFactory = new BlockFactory();

            _polygonOptimizer = new PolygonOptimizer();

            _insetFiberHelper = new InsetFiberHelper(_polygonOptimizer);
            _insetPlasticHelper = new InsetPlasticHelper();
            _infillHelperUtil = new InfillHelperUtil();
            _infillHelperPlastic = new InfillHelperPlastic(_infillHelperUtil);
            _infillHelperFiber = new InfillHelperFiber(_infillHelperUtil);

            _utilHelpers = new Aura.Engine.Util.GeometryBasics.UtilHelpers(_insetPlasticHelper, _infillHelperUtil, _infillHelperPlastic, _insetFiberHelper, _infillHelperFiber, _polygonOptimizer);

            _supportHelperWrapper = new SupportHelperWrapper(_insetPlasticHelper, _infillHelperPlastic);
            _ppBlocksBuilderHelperWrapper = new PPBlocksBuilderHelperWrapper();
            _entityFillerHelperWrapper = new EntityFillerHelperWrapper(_utilHelpers, _supportHelperWrapper, _layerStructFactory);
        }

        #endregion

        #region Slicing

        /// <summary>
        /// Runs the whole pipeline in a fixed order: model preparation, spiral-vase overrides, tick
        /// budget, slicing, print-layer generation, block preparation and generation, then result
        /// building. Each step consumes the output of the step before it. The tick budget must come
        /// after the overrides because it reads GenerateSupport. On success the tuple is (result,
        /// null). On any exception, including cancellation through ct, it is (null, exception).
        /// </summary>
        public async Task<(IGenerationResult?, Exception?)> GenerateAsync(SessionSet sessionSet, List<Part> parts, GenerationService generationData,
            CancellationToken ct, IGenerationResultBuilder resultBuilder = null!)
        {
            try
            {
                // Empties the previous call's list before the field is pointed at the new one.
                _triangleModelList?.Clear();
                _triangleModelList = await PrepareModels(parts, sessionSet, ct);

                // If ClearModels filtered out every part, the call ends here with an error tuple,
                // before the tick budget and before slicing.
                if (!_triangleModelList.TrueAny()) return (null, new Exception("Модели не найдены."));

                #region Model Preparation

                var isSpiral = sessionSet.Profile.IsSpiralVase;
                var generateSupport = sessionSet.Profile.GenerateSupport;
                // Spiral vase mode writes into sessionSet.Profile itself, so after the call the
                // session still has support off, one outer inset and no top solid layers. Every
                // later step, including CalculateMaxTicks, sees these values.
                if (isSpiral)
                {
                    sessionSet.Profile.GenerateSupport = false;
                    sessionSet.Profile.Inset0Count = 1;
                    sessionSet.Profile.InfillSTopLayerCount = 0;
                }

                #endregion

                generationData.MaxTicks = CalculateMaxTicks(sessionSet, _triangleModelList);

                #region Slicing

                // Slicing returns both the sliced models and the per-layer contours; the contours
                // are needed later only by the block builder.
                var (slicedModelsCollection, contours) = await SliceModels(sessionSet, _triangleModelList, generationData, ct);

                #endregion

                #region Processing Layer Data

                var printLayers = await slicedModelsCollection.GeneratePrintLayersAsync(generationData, ct);

                #endregion

                #region Generating Blocks

                // The builder needs the contours from slicing and flags telling whether any print
                // layer has reinforced insets or infills, so it can only be created once the print
                // layers exist.
                IPPBlocksCollectionBuilder ppBlocksCollectionBuilder = new PPBlocksCollectionBuilder(_blockFactory, _ppBlocksBuilderHelperWrapper, sessionSet, contours, printLayers.HasReinforcedInsets(), printLayers.HasReinforcedInfills());
                await printLayers.PrepareAsync(ppBlocksCollectionBuilder, generationData, ct);
                // The builder is passed by ref, so this call may replace the instance; the result
                // is built from whatever the variable holds afterwards.
                printLayers.GenerateBlocksToCollection(ref ppBlocksCollectionBuilder, generationData, ct);

                #endregion

                // resultBuilder defaults to null, so unless the caller supplies a builder, the
                // engine's own virtual BuildGenerationResult fills the result.
                IGenerationResultBuilder builder = resultBuilder ?? this;

                IGenerationResult generationResult = BuildGenerationResult(builder, sessionSet, printLayers.PrintLayersMacros, ppBlocksCollectionBuilder, generationData);
                
                // Progress is pushed to its maximum only on the success path; after a failure it
                // stays wherever it stopped.
                generationData.ToMaxPercentProgress();
                return (generationResult, null);
            }
            catch (Exception x)
            {
                return (null, x);
            }
        }

        /// <summary>
        /// Builds one triangle model per part on the thread pool, waits for all of them, then
        /// filters them through ClearModels. Task.WhenAll returns its results in the order of the
        /// part list, so the surviving models keep their input order.
        /// </summary>
        private async Task<List<ITriangleModel>> PrepareModels(List<Part> partList, SessionSet sessionSet, CancellationToken ct)
        {
            // Task.Run unwraps the async lambda, so each element is a Task<ITriangleModel> and
            // WhenAll yields models rather than nested tasks.
            var partListResult = Task.WhenAll(partList.Select(x => Task.Run(() => CreateTriangleModelFromPart(x, ct))).ToList());
            var parts = (await partListResult).ToList();
            var resultModelList = ClearModels(parts, sessionSet);
            return resultModelList;
        }

        /// <summary>
        /// Builds the part's masks first, and only when the part has mask data enabled, each on its
        /// own thread-pool task. Otherwise Masks stays null despite the null-forgiving operator,
        /// and later code checks EnableMaskData or null before reading it. The mesh triangles and
        /// their bounding box are set on the model last.
        /// </summary>
        private async Task<ITriangleModel> CreateTriangleModelFromPart(Part part, CancellationToken ct)
        {
            List<ITriangleMask>? maskList = null;

            if (part.EnableMaskData)
            {
                ct.ThrowIfCancellationRequested();

                // ThrowIfCancellationRequested in each mask task lets a cancelled token stop a
                // mask before its mesh is set; the await then rethrows the cancellation.
                var maskTask = Task.WhenAll(part.MaskData.Select(x => Task.Run(() => CreateTriangleMaskFromMaskData(x, ct))).ToList());

                var masks = await maskTask;

                maskList = masks.ToList();
            }

            var model = new TriangleModel(part.PartName)
            {
                LayupRules = part.LayupRules,
                EnableMaskData = part.EnableMaskData,
                Masks = maskList!,
                EnableLayupData = part.EnableLayupData
            };
            model.SetTriangles(part.Mesh.Triangles, part.Mesh.BoxMin, part.Mesh.BoxMax);

            return model;
        }

        /// <summary>
        /// Wraps one mask mesh together with its rule and priority. The priority later decides
        /// which masks are grouped into one extra layer set in SetInfillFromMinZLayers.
        /// </summary>
        private ITriangleMask CreateTriangleMaskFromMaskData(MaskPart maskData, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var triangleMask = new TriangleMask(maskData.MaskRule.ModelName)
            {
                MaskRule = maskData.MaskRule,
                Priority = maskData.Priority
            };
            triangleMask.SetTriangles(maskData.Mesh.Triangles, maskData.Mesh.BoxMin, maskData.Mesh.BoxMax);
            return triangleMask;
        }

        /// <summary>
        /// Keeps only the models worth slicing, in their input order. A model resting exactly on Z
        /// 0 is kept at once if it is taller than the first-layer thickness. A model starting below
        /// Z 0 is dropped. Every other model, including a floor model no taller than the first
        /// layer, must be taller than MacroLayerHeightUM / Inset0RatioToMacro. With 600 and 3 that
        /// limit is 200, so a model starting above 0 that is 200 tall is dropped and one 201 tall
        /// is kept.
        /// </summary>
        private List<T0> ClearModels<T0>(List<T0> models, SessionSet sessionSet) where T0 : ITriangleEntity
        {
            var objectsSegments = new List<T0>();
            foreach (var model in models)
            {
                var height = model.BoxMax.Z - model.BoxMin.Z;
                if (model.BoxMin.Z == 0)
                {
                    if (height > sessionSet.Profile.FLThicknessUM)
                    {
                        objectsSegments.Add(model);
                        continue;
                    }
                }
                else if (model.BoxMin.Z <= 0) continue;

                if (height <= sessionSet.Profile.MacroLayerHeightUM / sessionSet.Profile.Inset0RatioToMacro) continue;
                objectsSegments.Add(model);
            }

            return objectsSegments;
        }

        /// <summary>
        /// Slices all models on a common Z grid. Each model's layer data is computed first. The
        /// union of all their Z heights, deduplicated and sorted, then becomes the global layer
        /// list, and a height's position in that list is its global index, shared by every model.
        /// Each model is sliced on its own thread-pool task, and contours for the whole collection
        /// are generated over the global list.
        /// </summary>
        private async Task<(SlicedModelsCollection slicedModelsCollection, List<MicroLayerContours> contours)> SliceModels(SessionSet sessionSet, IReadOnlyCollection<ITriangleModel> triangleModels,
            GenerationService generationData, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();

            var modelLayers = new Dictionary<ITriangleModel, List<LayerData>>();

            foreach (var model in triangleModels)
            {
                // The cast to int drops any fraction of BoxMax.Z. Each model is a dictionary key,
                // so a model listed twice makes Add throw.
                var layersData = SlicerHelper.GetLayerDataForModel(model, sessionSet, (int)model.BoxMax.Z);
                modelLayers.Add(model, layersData);
            }

            var layers = modelLayers.Select(x => x.Value.Select(l => l.AbsoluteZUM).ToList()).ToList();
            // For example, model A with Z 200, 400, 600 and model B with Z 300, 600 give 200, 300,
            // 400, 600, so Z 600 has global index 3 in both models.
            List<int> layersFrom2Arrays = Aura.Engine.Util.GeometryBasics.PolygonHelper.Flatten(layers).Distinct().OrderBy(x => x).ToList();

            var tasks = new List<Task<List<ISlicedModel>>>();
            foreach (var model in triangleModels)
            {
                // Mask layer data is computed on the calling thread before the task starts.
                // Without masks, null is passed, and SliceModel reads it only when EnableMaskData
                // is set.
                var mask = model.EnableMaskData ? CalculateMinZCollection(sessionSet, model.Masks!, (int)model.BoxMax.Z, ct) : null!;
                var task =
                    Task.Run(() => SliceModel(sessionSet, model, mask, layersFrom2Arrays, modelLayers[model], generationData), ct);
                tasks.Add(task);
            }

            // Every model must finish slicing before the collection is built. A failing task makes
            // this await throw, and GenerateAsync returns that exception as its error.
            var result = await Task.WhenAll(tasks);

            // One model can yield several sliced models (its own set plus one per mask priority),
            // so the per-task lists are flattened into one list.
            var resultList = result.SelectMany(x => x).ToList();
            var modelsCollection = new SlicedModelsCollection(sessionSet, _layerStructFactory, _ppBlocksBuilderHelperWrapper, _entityFillerHelperWrapper, _supportHelperWrapper)
            {
                Models = resultList
            };

            // Contours are generated once for the whole collection over the global Z list, after
            // every model's layers exist.
            var contours = await modelsCollection.GenerateLayerContoursAsync(layersFrom2Arrays);
            return (modelsCollection, contours);
        }

        /// <summary>
        /// Builds the micro layers for one model. Its own layer data is sorted by Z and sliced at
        /// every non-zero height. The kind of each micro layer depends on its global index and its
        /// Support flag. With masks enabled, an extra layer set is made per mask priority. Infill
        /// angles are then assigned per session, and each non-empty set becomes a SlicedModel.
        /// </summary>
        private async Task<List<ISlicedModel>> SliceModel(SessionSet sessionSet, ITriangleModel model,
            Dictionary<ITriangleMask, (List<LayerData>, SessionSet)> minZCollection,
            IList<int> layerData, List<LayerData> layersDataZ, GenerationService generationData, CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();

            var layerIndex = 0;

            var layersData = layersDataZ.OrderBy(x => x.AbsoluteZUM).ToList();
            LayerData? firstLayer;

            if (layersData.Any(x => x.LayerEntity.HasFlag(LayerEntity.Support)))
            {
                firstLayer = layersData.FirstOrDefault(x => !x.LayerEntity.HasFlag(LayerEntity.Support));
            }
            else
            {
                firstLayer = layersData.First();
            }

            // Height 0 is left out of the list handed to the slicer.
            var orderedLayerData = layersData.Select(x => x.AbsoluteZUM)
                .Where(x => x != 0).OrderBy(x => x)
                .ToList();

            var sliceData = SlicerHelper.SliceModel(model, orderedLayerData, generationData);

            // Profile expansions are multiplied by 1000 and truncated to int, so 0.05 becomes 50
            // and 0.0004 becomes 0.
            var outerContourExpansion = (int)(sessionSet.Profile.OuterContourExpansion * 1000);
            var holesExpansion = (int)(sessionSet.Profile.HolesExpansion * 1000);

            var microLayers = new List<MicroLayerBase>();
            foreach (var mLayer in sliceData)
            {
                MicroLayerBase microLayer;
                // Slices are matched to their LayerData by exact Z, so every sliced height needs
                // exactly one entry in this model's data, or Single throws.
                var layer = layersData.Single(x => x.AbsoluteZUM == mLayer.Z);
                var layerEntity = layer.LayerEntity;
                // A slice takes the first-layer branch only if it lies at the lowest height in the
                // global list. A model whose lowest slice is higher than another model's lowest
                // slice therefore starts with a regular or macro layer.
                var mLayerIndex = layerData.IndexOf(mLayer.Z);

                // Branch order matters. A Support-flagged layer becomes a macro layer unless it
                // sits at global index 0, where the first-layer branch wins. Both of these
                // branches raise layerIndex and regular layers do not. So a first layer is created
                // with layerIndex 0, a following support layer with 1, and a regular layer after
                // that with 2.
                if (((int)layerEntity & (int)LayerEntity.Support) != 0 && mLayerIndex != 0)
                {
                    microLayer = _entityFillerFactory.CreateMicroLayerMacro(mLayer.Z, mLayerIndex, layerIndex, layerEntity,
                        _layerStructFactory, layer.SessionSet, _utilHelpers, _entityFillerHelperWrapper, _entityFillerFactory);

                    layerIndex++;
                }
                else if (mLayerIndex == 0)
                {
                    microLayer = _entityFillerFactory.CreateMicroLayerFirst(mLayer.Z, mLayerIndex, layerIndex, layerEntity,
                        _layerStructFactory, layer.SessionSet, _utilHelpers, _entityFillerHelperWrapper, _entityFillerFactory);
                    layerIndex++;
                }
                else
                {
                    microLayer = _entityFillerFactory.CreateMicroLayerRegular(mLayer.Z, mLayerIndex, layerIndex, layerEntity,
                        _layerStructFactory, layer.SessionSet, _utilHelpers, _entityFillerHelperWrapper, _entityFillerFactory);
                }

                // The slice polygons are split into separate islands, then outer contours and
                // holes are expanded by the converted amounts before the areas are built.
                var innerResList = SlicerHelper.ProcessIslandExpansion(Aura.Engine.Util.GeometryBasics.PolygonHelper.ProcessIntoSeparateIsland(mLayer.PolygonList), outerContourExpansion, holesExpansion);

                microLayer.SubLayerIndex = layer.SliceIndex;
                microLayer.CreateAllAreas(innerResList, mLayerIndex, layerIndex, mLayer.Z);
                microLayers.Add(microLayer);
            }

            // This sort matters for SetInfillAngles below: GroupBy keeps the source order, so the
            // angles rotate in layer order.
            microLayers = microLayers.OrderBy(x => x.LayerIndex).ToList();

            // The first set is always the model's own layers with the session passed in. Mask sets
            // follow in the order their priorities first appear.
            var micro = new List<(List<MicroLayerBase> MicroLayers, SessionSet sessionSet)>();
            micro.Add((microLayers, sessionSet));
            // SetInfillFromMinZLayers builds one extra layer set per mask priority from the full
            // masks found on these layers, and clears those masks when it is done. It runs after
            // SetMaskLayers has processed the same layers.
            if (model.EnableMaskData)
            {
                Extensions.SetMaskLayers(microLayers, minZCollection, generationData);
                
                micro.AddRange(SetInfillFromMinZLayers(minZCollection, microLayers, generationData));
            }

            //микрослои для каждой установленной сессии
            foreach (var (microlayer, session) in micro)
            {
                // Each set is regrouped by the SessionSet stored on its layers and on their
                // internal masks. Layers or masks carrying a mask's session therefore rotate their
                // angles separately from those on the base session.
                var allMasksInMicroLayers = microlayer.SelectMany(x => x.InternalMasks);

                var sessionMasks = allMasksInMicroLayers.GroupBy(x => x.SessionSet);

                var allMicroLayers = microlayer.GroupBy(x => x.SessionSet);

                SetInfillAngles(allMicroLayers);
                SetInfillAngles(sessionMasks);
            }

            var result = new List<ISlicedModel>();

            foreach (var (layers, layersSessionSet) in micro)
            {
                // Sets without layers are skipped, so no empty SlicedModel is produced.
                if (!layers.Any()) continue;
                result.Add(new SlicedModel(layers, layersSessionSet, _entityFillerHelperWrapper));
            }

            return result;
        }

        /// <summary>
        /// Computes, for each mask, its layer data and the session it is sliced with, passing the
        /// model's top Z. Each mask object is a dictionary key, so the same mask listed twice makes
        /// Add throw.
        /// </summary>
        private Dictionary<ITriangleMask, (List<LayerData>, SessionSet)> CalculateMinZCollection(SessionSet sessionSet, IReadOnlyCollection<ITriangleMask> triangleMasks, int maxZ,
            CancellationToken ct = default)
        {
            ct.ThrowIfCancellationRequested();

            var resultMasks = new Dictionary<ITriangleMask, (List<LayerData>, SessionSet)>();

            foreach (var mask in triangleMasks)
            {
                var layer = SlicerHelper.GetLayerDataForMask(mask, sessionSet, maxZ);
                resultMasks.Add(mask, layer);
            }

            return resultMasks;
        }

        /// <summary>
        /// Assigns infill angles layer by layer within each session group. Each layer first
        /// receives the current solid, sparse and cellular angles, and only then are the angles
        /// advanced, so a layer's flags affect the layers after it. Sparse advances after Ground
        /// layers, while solid and cellular advance after Outer layers. Layers with neither flag
        /// leave all three angles unchanged. Every item must also implement ILayerEntity, or the
        /// cast throws.
        /// </summary>
        private void SetInfillAngles<T0>(IEnumerable<IGrouping<SessionSet, T0>> groupsBySession) where T0 : class, IInfillAngles
        {
            foreach (var allMicroLayersBySession in groupsBySession)
            {
                var solidAngle = allMicroLayersBySession.Key.Profile.InfillPSolidFillAngle;

                // Sparse starts at the solid angle when the profile has top or bottom solid
                // layers, and at the cellular angle otherwise. For non-negative counts, the
                // bitwise OR is positive exactly when either count is.
                var sparseAngle = (allMicroLayersBySession.Key.Profile.InfillSTopLayerCount |
                                   allMicroLayersBySession.Key.Profile.InfillSBottomLayerCount) > 0
                    ? allMicroLayersBySession.Key.Profile.InfillPSolidFillAngle
                    : allMicroLayersBySession.Key.Profile.InfillPCellularFillAngle;

                var cellularAngle = allMicroLayersBySession.Key.Profile.InfillPCellularFillAngle;

                foreach (var microLayer in allMicroLayersBySession)
                {
                    microLayer.SetInfillAngles(solidAngle, sparseAngle, cellularAngle);
                    if (((ILayerEntity)microLayer).LayerEntity.HasFlag(LayerEntity.Ground))
                    {
                        // The step follows the same rule as the starting angle. With solid layers
                        // present, a start of 45 and a solid step of 90 give RecalculateAngle(135)
                        // for the next layer.
                        sparseAngle = (allMicroLayersBySession.Key.Profile.InfillSTopLayerCount |
                                       allMicroLayersBySession.Key.Profile.InfillSBottomLayerCount) > 0
                            ? InfillHelperUtil.RecalculateAngle(sparseAngle + allMicroLayersBySession.Key.Profile
                                .InfillPSolidFillAngleStep)
                            : InfillHelperUtil.RecalculateAngle(sparseAngle + allMicroLayersBySession.Key.Profile
                                .InfillPCellularFillAngleStep);
                    }

                    if (((ILayerEntity)microLayer).LayerEntity.HasFlag(LayerEntity.Outer))
                    {
                        // Solid rotates by its own step after each Outer layer, whatever the
                        // infill types are.
                        solidAngle = InfillHelperUtil.RecalculateAngle(solidAngle + allMicroLayersBySession.Key.Profile
                            .InfillPSolidFillAngleStep);

                        // The listed cellular patterns keep their angle (adding 0, still passed
                        // through RecalculateAngle). RotateCubic turns 90 after each Outer layer,
                        // and every other type uses the profile's cellular step.
                        switch (allMicroLayersBySession.Key.Profile.InfillPCellularFillType)
                        {
                            case InfillType.LightGyroid:
                            case InfillType.ReinforcedGyroid:
                            case InfillType.MicroDiamond:
                            case InfillType.Cubic:
                            case InfillType.StarCell:
                            case InfillType.SineCell:
                            case InfillType.Cross:
                            case InfillType.SplitXSection:
                            case InfillType.Diamond:
                                cellularAngle = InfillHelperUtil.RecalculateAngle(cellularAngle + 0);
                                break;

                            case InfillType.RotateCubic:
                                cellularAngle = InfillHelperUtil.RecalculateAngle(cellularAngle + 90);
                                break;

                            default:
                                cellularAngle = InfillHelperUtil.RecalculateAngle(cellularAngle +
                                                                                  allMicroLayersBySession.Key.Profile
                                                                                      .InfillPCellularFillAngleStep);

                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one extra layer set per distinct mask priority found on the micro layers. For
        /// each priority, every source layer is rebuilt as the same concrete type with the same Z
        /// and indices. If the layer has a full mask of that priority, the new layer takes that
        /// mask's entity flags, session and area. Otherwise it keeps the source layer's flags and
        /// session with an empty area. Each set thus holds one layer per source layer, in the same
        /// order.
        /// </summary>
        private List<(List<MicroLayerBase> MicroLayers, SessionSet sessionSet)> SetInfillFromMinZLayers(Dictionary<ITriangleMask, (List<LayerData>, SessionSet)> minZCollection, IReadOnlyCollection<MicroLayerBase> microLayers, GenerationService generationData)
        {
            var result = new List<(List<MicroLayerBase> MicroLayers, SessionSet sessionSet)>();

            // Priorities are processed in the order they first appear on the layers.
            var priorities = microLayers.SelectMany(x => x.GetFullMasks()).Select(x => x.Priority).Distinct().ToList();

            foreach (var priority in priorities)
            {
                List<MicroLayerBase> absoluteMicroLayers = new();

                // The set's session comes from the first mask in minZCollection with this
                // priority. First throws if no mask there has it, so every priority found on the
                // layers must belong to a mask in the collection.
                var first = minZCollection.First(x => x.Key.Priority == priority);
                var sessionSet = first.Value.Item2;

                foreach (var mLayer in microLayers)
                {
                    // The type is matched exactly, so an instance of a subclass of the three known
                    // layer types reaches the throw below.
                    var type = mLayer.GetType();
                    var mask = mLayer.GetFullMaskByPriority(priority);

                    MicroLayerBase microLayer;

                    if (type == typeof(MicroLayerFirst))
                    {
                        // Z, layer index and macro layer index are taken from the source layer, so
                        // each mask set lines up with the model's own layers.
                        microLayer = _entityFillerFactory.CreateMicroLayerFirst(mLayer.AbsoluteZUM, mLayer.LayerIndex, mLayer.MacroLayerIndex, mask is not null ? mask.LayerEntity : mLayer.LayerEntity,
                            _layerStructFactory, mask?.SessionSet ?? mLayer.SessionSet, _utilHelpers, _entityFillerHelperWrapper, _entityFillerFactory);
                    }
                    else if (type == typeof(MicroLayerMacro))
                    {
                        microLayer = _entityFillerFactory.CreateMicroLayerMacro(mLayer.AbsoluteZUM, mLayer.LayerIndex, mLayer.MacroLayerIndex, mask is not null ? mask.LayerEntity : mLayer.LayerEntity,
                            _layerStructFactory, mask?.SessionSet ?? mLayer.SessionSet, _utilHelpers, _entityFillerHelperWrapper, _entityFillerFactory);
                    }
                    else if (type == typeof(MicroLayerRegular))
                    {
                        microLayer = _entityFillerFactory.CreateMicroLayerRegular(mLayer.AbsoluteZUM, mLayer.LayerIndex, mLayer.MacroLayerIndex, mask is not null ? mask.LayerEntity : mLayer.LayerEntity,
                            _layerStructFactory, mask?.SessionSet ?? mLayer.SessionSet, _utilHelpers, _entityFillerHelperWrapper, _entityFillerFactory);
                    }
                    else throw new Exception($"Не найден тип слоя {type.Name}");

                    // A layer without a mask of this priority gets an empty polygon list, so it
                    // still exists in the set but has no area.
                    var polygons = mask is not null ? Aura.Engine.Util.GeometryBasics.PolygonHelper.Clone(mask.AllArea) : null;

                    polygons ??= new();

                    microLayer.CreateAllAreas(polygons, mLayer.LayerIndex, mLayer.MacroLayerIndex, mLayer.AbsoluteZUM);

                    absoluteMicroLayers.Add(microLayer);
                }

                result.Add((absoluteMicroLayers, sessionSet));
            }

            // ClearFullMasks runs on the source layers only once, after every priority has been
            // read from them.
            microLayers.ForEach(x => x.ClearFullMasks());

            return result;
        }

        /// <summary>
        /// Estimates the progress tick count before slicing. Entities are all models plus the masks
        /// whose type is Infill. The total is 1 if support is on, plus one per mask, plus one per
        /// model, plus 4, 3 (fiber allowed), 1 (overhang insets) and 3 for each entity, plus a
        /// final 3. Example: two models, one with three masks of which one is Infill, with support
        /// and fiber on and overhang off, give 1 + 3 + 2 = 6, then three entities × 10 = 30, plus
        /// 3, for 39.
        /// </summary>
        private int CalculateMaxTicks(SessionSet sessionSet, List<ITriangleModel> triangleModels)
        {
            int maxTicks = 0;
            var entities = new List<(bool, ITriangleEntity)>();

            triangleModels.ForEach(x => entities.Add((false, x)));

            // Only Infill masks become entities, but every mask, of any type, still adds one tick
            // below.
            if (triangleModels.Any(x => x.Masks != null && x.Masks.Count > 0))
            {
                triangleModels.Where(x => x.Masks != null).SelectMany(x => x.Masks)
                    .Where(x => x.MaskRule.MaskType.Total == MaskType.Infill)
                    .ForEach(x => entities.Add((true, x)));
            }

            if (sessionSet.Profile.GenerateSupport)
            {
                maxTicks++;
            }

            maxTicks += triangleModels.Where(x => x.Masks != null).SelectMany(x => x.Masks).Count();

            triangleModels.ForEach(x => maxTicks++);

            foreach (var entity in entities)
            {
                maxTicks += 4;

                if (sessionSet.Profile.AllowGenerateFiber)
                {
                    maxTicks += 3;
                }

                if (sessionSet.Profile.GenerateOverhangInsets)
                {
                    maxTicks++;
                }

                maxTicks += 3;
            }

            maxTicks += 3;

            return maxTicks;
        }

        #endregion

        #region PPBlocksBuilder
        /// <summary>
        /// Turns the collected blocks into the final result. Time and consumption are planned from
        /// the blocks before the header and footer are added, which lets the header state the total
        /// time. The header goes first and the footer last. The postprocessor chosen by PPType then
        /// produces the G-code, the generated blocks and the per-slot data. An unknown PPType
        /// throws, and GenerateAsync returns that exception as its error.
        /// </summary>
        private IGenerationResult BuildGenerationResult(IGenerationResultBuilder resultBuilder, SessionSet sessionSet, List<PrintLayerMacro> printLayers, IPPBlocksCollectionBuilder ppBlocksCollectionBuilder, GenerationService generationData)
        {
            List<PPBlock> blocks = ppBlocksCollectionBuilder.GetBlocks();

            var timePlanner = PPBlocksBuilderHelper
                .CompatCreateTimePlanner(sessionSet.Printer);

            var consumptionInfo = timePlanner.Calculate(blocks);
            // Counts the print layers inside every macro layer; macros with 3 and 4 print layers
            // give 7.
            var totalLayers = printLayers.Sum(x => x.PrintLayers.Count);

            PostProcessor postProcessor;
            switch (sessionSet.PPType)
            {
                case PostprocessorType.Marlin:
                    postProcessor = new PostProcessorMarlin();
                    break;

                case PostprocessorType.Prom:
                    postProcessor = new PostProcessorProm();
                    break;

                case PostprocessorType.Nova:
                    postProcessor = new PostProcessorNova();
                    break;

                case PostprocessorType.SK3:
                    postProcessor = new PostProcessorSk3();
                    break;

                default:
                    throw new Exception("Неизвестный тип постпроцессора");
            }

            var state = PPBlocksBuilderHelper.CompatCreatePrinterState(sessionSet);

            // Only SK3 gets the three-line footer note.
            var isXyze = sessionSet.PPType == PostprocessorType.SK3;

            InsertHeaders(ref blocks, sessionSet, state.Slots, totalLayers, consumptionInfo.TotalAmountTime);

            InsertFooters(ref blocks, isXyze);

            (var gCode, var generatedBlocks, var slotsData) = postProcessor.GetCode(blocks, state, consumptionInfo.TotalAmountTime);

            // Advances progress by one tick once the G-code exists.
            generationData.IncrementTick();

            var generationResult = BuildGenerationResult(sessionSet, gCode, printLayers, generatedBlocks, slotsData, consumptionInfo, totalLayers);
            // another builder (Compat's ResultBuilder) takes the G-code as the engine's own builder filled it (session, job info)
            if (resultBuilder != this)
                generationResult = resultBuilder.BuildGenerationResult(sessionSet, generationResult.GCode, printLayers, generatedBlocks, slotsData, consumptionInfo, totalLayers);

            // Mass, time and timestamp are set after any builder has run, so they override
            // whatever the builder put there. The time is the planner's total. The timestamp is
            // UTC, while the header uses local time.
            generationResult.PartMass = CalculateTotalPartMass(slotsData, sessionSet.CurrentSessionPSEMs, sessionSet.CurrentSessionCSEMs);
            generationResult.Time = consumptionInfo.TotalAmountTime;
            generationResult.DateTime = DateTime.UtcNow;
            return generationResult;
        }

        private void InsertHeaders(ref List<PPBlock> blocks, SessionSet sessionSet, List<SlotData> slotData, int totalLayers, double printTime)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"@GenDateTime: {DateTime.Now.ToShortDateString()} {DateTime.Now.ToShortTimeString()}");
            sb.AppendLine($"@Postprocessor: {sessionSet.Printer.PostprocessorType.Total}");
            sb.AppendLine($"@Layers: {totalLayers}");
            sb.AppendLine($"@PrintTime: {(int)printTime}");
            sb.AppendLine($"@GenEngine: SlicingEngine");

            var block = new CustomText(sb.ToString());
            blocks.Insert(0, block);
        }

        /// <summary>
        /// Appends one text block of parenthesised notes, three lines for SK3 and two for other
        /// types, followed by the session and job-info placeholder lines.
        /// </summary>
        private void InsertFooters(ref List<PPBlock> blocks, bool isXyze)
        {
            var sb = new StringBuilder();
            if (isXyze)
            {
                sb.AppendLine("(* To print tile, measure the vertical dimension from bottom of PRINT AREA to bottom *)");
                sb.AppendLine("(* of tile, then enter this value under Internal Operation, section AUTO OFFSETS, as the *)");
                sb.AppendLine("(* PRINT TILE OFFSET - the real load will be the button point of the tile. *)");
            }
            else
            {
                sb.AppendLine("(* To print tile, measure the vertical dimension from bottom of PRINT AREA to bottom *)");
                sb.AppendLine("(* of tile, then enter this value under  Material Block, section Printer Offsets, as the *)");
            }

            // the session and the job info (print time, materials) that BuildGenerationResult fills in, last as the G-code viewer reads them
            sb.AppendLine("; SESSION: {SessionSet}");
            // Neither placeholder string is interpolated, so the braces reach the postprocessor as
            // literal text. The public BuildGenerationResult replaces them later.
            sb.AppendLine("; PRINTINFO: {JobInfo}");

            var block = new CustomText(sb.ToString());

            blocks.Add(block);
        }
        #endregion

        #region IGenerationResultBuilder
        /// <summary>
        /// Создает результат генерации
        /// </summary>
        public virtual IGenerationResult BuildGenerationResult(SessionSet sessionSet, string gCode, List<PrintLayerMacro> printLayers, List<PPBlock> blocks, List<SlotData> slotsData, TimeConsumption timeConsumption, int totalLayers)
        {
            // Fills the placeholders in the G-code. {PartMass} becomes the material summary.
            // {SessionSet} and {JobInfo} become JSON, except for Prom and Nova, where both become
            // empty strings. Replace acts on every occurrence. Because the method is virtual, a
            // derived builder can change this step; the engine always calls it on itself, and
            // again on another builder when one is given.
            var code = new StringBuilder();

            code.Append(gCode);

            var slotList = GetAllSlots(slotsData, sessionSet.CurrentSessionPSEMs, sessionSet.CurrentSessionCSEMs);
            var material = GetAllMaterial(slotsData);
            code.Replace("{PartMass}", material);

            // Serialization errors are marked handled, so a member that fails to serialize is
            // skipped instead of aborting the G-code. The session uses CustomContractResolver,
            // while the job info is serialized with default settings.
            var settings = new JsonSerializerSettings()
            {
                ContractResolver = new CustomContractResolver(),
                Error = (sender, args) =>
                {
                    args.ErrorContext.Handled = true;
                }
            };

            // Prom and Nova output keeps the SESSION and PRINTINFO lines, with nothing after the
            // colon.
            if (sessionSet.PPType == PostprocessorType.Prom || sessionSet.PPType == PostprocessorType.Nova)
            {
                code.Replace("{SessionSet}", "");
                code.Replace("{JobInfo}", "");
            }
            else
            {
                var jobInfo = CreateJobInfo(slotList, timeConsumption.TotalAmountTime, sessionSet, totalLayers);
                code.Replace("{SessionSet}", JsonConvert.SerializeObject(sessionSet, settings));
                code.Replace("{JobInfo}", JsonConvert.SerializeObject(jobInfo));
            }

            var generationResult = new GenerationResult()
            {
                SessionSet = sessionSet,
                GCode = code.ToString(),
                PrintLayers = printLayers,
                EntityPrintDatas = GetEntityPrintDatas(sessionSet, slotsData, timeConsumption),
                SlotPrintDatas = slotList,
                GeneratedBlocks = blocks
            };

            return generationResult;
        }

        /// <summary>
        /// Summarises which material kinds were used. A plastic slot counts only when its plastic
        /// consumption is positive, and a composite slot when its plastic or fiber consumption is.
        /// Both kinds give a two-line bulleted string. No consumption gives an empty string, so the
        /// {PartMass} placeholder simply disappears.
        /// </summary>
        private string GetAllMaterial(List<SlotData> slotsData)
        {
            var isPlastic = false;
            var isComposite = false;

            foreach (var slot in slotsData)
            {
                if (slot.SlicingType == SlotSlicingType.Plastic)
                {
                    if (slot.Consumption.TotalAmountPlastic <= 0) continue;

                    isPlastic = true;
                }

                if (slot.SlicingType == SlotSlicingType.Composite)
                {
                    if (slot.Consumption.TotalAmountPlastic > 0) isComposite = true;
                    if (slot.Consumption.TotalAmountFiber > 0) isComposite = true;
                }
            }

            if (isPlastic && !isComposite)
            {
                return "• Пластик";
            }

            if (!isPlastic && isComposite)
            {
                return "• Композит";
            }

            if (isPlastic && isComposite)
            {
                return "• Пластик\n • Композит";
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the job info serialized into the footer. SK3 gets a detailed form with model
        /// heights, bounding box and per-extruder plastic and fiber data. Every other type gets the
        /// legacy form with print time and per-material consumption only. In both forms, a slot
        /// listing two materials of the same type keeps the last one.
        /// </summary>
        private IPrintJobInfo CreateJobInfo(List<SlotPrintData> list, double printTime, SessionSet sessionSet, int totalLayers)
        {
            if (sessionSet.PPType == PostprocessorType.SK3)
            {
                PrintJobInfo printJobInfo = new();

                ModelInfo modelInfo = new();
                modelInfo.MacroLayerHeight = sessionSet.Profile.MacroLayerHeight;
                // Each height is the macro height divided by its ratio, rounded to two decimals:
                // 0.6 with ratio 3 gives 0.2, and with ratio 7 it gives 0.0857, stored as 0.09.
                modelInfo.PlasticPerimeterHeight = Math.Round(modelInfo.MacroLayerHeight / sessionSet.Profile.InsetXPRatioToMacro, 2);
                modelInfo.ShellHeight = Math.Round(modelInfo.MacroLayerHeight / sessionSet.Profile.Inset0RatioToMacro, 2);
                modelInfo.InfillHeight = Math.Round(modelInfo.MacroLayerHeight / sessionSet.Profile.InfillRatioToMacro, 2);
                modelInfo.ThickSupportLayerHeight = Math.Round(modelInfo.MacroLayerHeight / sessionSet.Profile.SupportThickRatioToMacro, 2);
                modelInfo.TotalLayers = totalLayers;

                // The bounding box comes from the models kept by the last GenerateAsync call, not
                // from the print layers.
                var modelBorder = CalculateBoundaries();

                modelInfo.BoundingboxMin = modelBorder.First;
                modelInfo.BoundingboxMax = modelBorder.Second;
                modelInfo.TotalHeight = modelBorder.Second.Z;

                printJobInfo.ModelInfo = modelInfo;

                printJobInfo.PrintTime = (int)printTime;

                foreach (var item in list)
                {
                    ExtruderInfo extruderInfo = new();

                    // Settings are looked up by slot index in both lists. A plastic material takes
                    // its nozzle from the plastic extruder when there is one, otherwise from the
                    // composite extruder. Every slot with a plastic material must therefore appear
                    // in one of the two lists.
                    var plasticInfo = sessionSet.CurrentSessionPSEMs.FirstOrDefault(x => x.SlotIndex == item.Extruder.Index);
                    var compositeInfo = sessionSet.CurrentSessionCSEMs.FirstOrDefault(x => x.SlotIndex == item.Extruder.Index);

                    foreach (var material in item.Materials)
                    {
                        if (material.MaterialType == MaterialType.Plastic)
                        {
                            PlasticConsumptionInfo consumption = new();
                            consumption.MaterialName = material.Name;
                            // Length and volume round to three decimals, weight to one and cost to
                            // two; fiber below has no volume.
                            consumption.Length = Math.Round(material.Length, 3);
                            consumption.Weight = Math.Round(material.Mass, 1);
                            consumption.Volume = Math.Round(material.Volume, 3);
                            consumption.Cost = Math.Round(material.Cost, 2);

                            extruderInfo.Plastic = consumption;
                            extruderInfo.NozzleDiameter = plasticInfo?.ExtruderP.NozzleDiameter.Total ?? compositeInfo.ExtruderC.NozzleCDiameter.Total;
                        }

                        if (material.MaterialType == MaterialType.Fiber)
                        {
                            FiberConsumptionInfo consumption = new();
                            consumption.MaterialName = material.Name;
                            consumption.Length = Math.Round(material.Length, 3);
                            consumption.Weight = Math.Round(material.Mass, 1);
                            consumption.Cost = Math.Round(material.Cost, 2);

                            extruderInfo.Fiber = consumption;
                            extruderInfo.NozzleDiameter = compositeInfo.ExtruderC.NozzleCDiameter.Total;
                        }
                    }

                    printJobInfo.AddExtruderInfo(item.Extruder.Index, extruderInfo);
                }

                return printJobInfo;
            }
            else
            {
                PrintJobInfoForLegacy printJobInfo = new();

                printJobInfo.PrintTime = (int)printTime;

                foreach (var item in list)
                {
                    ExtruderInfoForLegacy extruderInfo = new();

                    foreach (var material in item.Materials)
                    {
                        MaterialConsumptionInfoForLegacy consumption = new();
                        consumption.MaterialName = material.Name;
                        consumption.ConsumptionM = Math.Round(material.Length, 3);
                        consumption.ConsumptionG = Math.Round(material.Mass, 1);

                        // Consumption copies ConsumptionG for plastic and ConsumptionM for fiber,
                        // so its unit depends on the material type.
                        if (material.MaterialType == MaterialType.Plastic)
                        {
                            consumption.Consumption = consumption.ConsumptionG;
                            extruderInfo.Plastic = consumption;
                        }

                        if (material.MaterialType == MaterialType.Fiber)
                        {
                            consumption.Consumption = consumption.ConsumptionM;
                            extruderInfo.Fiber = consumption;
                        }
                    }

                    printJobInfo.AddExtruderInfo(item.Extruder.Index, extruderInfo);
                }

                return printJobInfo;
            }
        }

        /// <summary>
        /// Bounding box over all kept models, in their mm coordinates. Both corners start at the
        /// origin. A minimum still exactly at (0,0,0) counts as unset, so the next model's BoxMin
        /// replaces it whole, and the maximum only grows from 0. For example, models with minimum
        /// (10,10,0) and then (5,20,0) make the minimum (10,10,0) and then (5,10,0).
        /// </summary>
        private Pair<Point3D, Point3D> CalculateBoundaries()
        {
            Point3D min = new(0, 0, 0);
            Point3D max = new(0, 0, 0);

            foreach (var model in _triangleModelList!)
            {
                var minModel = model.BoxMin;
                var maxModel = model.BoxMax;

                if (min.X == 0 && min.Y == 0 && min.Z == 0)
                {
                    min.X = minModel.xMM;
                    min.Y = minModel.yMM;
                    min.Z = minModel.zMM;
                }
                else
                {
                    if (minModel.xMM < min.X) min.X = minModel.xMM;
                    if (minModel.yMM < min.Y) min.Y = minModel.yMM;
                    if (minModel.zMM < min.Z) min.Z = minModel.zMM;
                }

                if (maxModel.xMM > max.X) max.X = maxModel.xMM;
                if (maxModel.yMM > max.Y) max.Y = maxModel.yMM;
                if (maxModel.zMM > max.Z) max.Z = maxModel.zMM;
            }

            return new Pair<Point3D, Point3D>(min, max);
        }

        /// <summary>
        /// Builds one EntityPrintData per entity kind, keyed by type. Each slot is tested against
        /// every role in the session. A slot holding several roles produces entries for each, with
        /// the slot's whole consumption, that role's material and the time for that entity. Roles
        /// without a slot are skipped. Every added type needs an entry in EntitySizes, and a type
        /// added twice, as two slots with the same index would cause, makes Add throw.
        /// </summary>
        private Dictionary<EntityType, EntityPrintData> GetEntityPrintDatas(SessionSet sessionSet, List<SlotData> slotsData, TimeConsumption timeConsumption)
        {
            Dictionary<EntityType, EntityPrintData> entityPrintDatas = new();

            // EntitySizes keys are cast to EntityType, so they must share numeric values with that
            // enum.
            var entitySizes = sessionSet.EntitySizes.ToDictionary(x => (EntityType)x.Key, x => x.Value);

            foreach (var item in slotsData)
            {
                // Besides the outer inset, the outer-inset slot also carries micro infill, the
                // wipe tower and overhang micro infill.
                if (sessionSet.Inset0Slot?.SlotIndex == item.Index)
                {
                    entityPrintDatas.Add(EntityType.PlasticExtInset, new(EntityType.PlasticExtInset, sessionSet.Inset0Slot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.Inset0Slot.Extruder.Name.Total, entitySizes[EntityType.PlasticExtInset], timeConsumption.Inset0Consumption));

                    entityPrintDatas.Add(EntityType.MicroInfill, new(EntityType.MicroInfill, sessionSet.Inset0Slot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.Inset0Slot.Extruder.Name.Total, entitySizes[EntityType.MicroInfill], timeConsumption.MicroInfillConsumption));

                    entityPrintDatas.Add(EntityType.WipeTower, new(EntityType.WipeTower, sessionSet.Inset0Slot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.Inset0Slot.Extruder.Name.Total, entitySizes[EntityType.WipeTower], timeConsumption.WipeTowerConsumption));

                    entityPrintDatas.Add(EntityType.OverhangMicroInfill, new(EntityType.OverhangMicroInfill, sessionSet.Inset0Slot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.Inset0Slot.Extruder.Name.Total, entitySizes[EntityType.OverhangMicroInfill], timeConsumption.OverhangMicroInfillConsumption));
                }

                if (sessionSet.InsetPlasticSlot?.SlotIndex == item.Index)
                {
                    entityPrintDatas.Add(EntityType.PlasticXPInset, new(EntityType.PlasticXPInset, sessionSet.InsetPlasticSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.InsetPlasticSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticXPInset], timeConsumption.InsetXPConsumption));
                }

                if (sessionSet.InfillSolidSlot?.SlotIndex == item.Index)
                {
                    // The solid-infill slot also accounts for overhang solid infill.
                    entityPrintDatas.Add(EntityType.PlasticSolidInfill, new(EntityType.PlasticSolidInfill, sessionSet.InfillSolidSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.InfillSolidSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticSolidInfill], timeConsumption.InfillSolidPlasticConsumption));

                    entityPrintDatas.Add(EntityType.OverhangSolidInfill, new(EntityType.OverhangSolidInfill, sessionSet.InfillSolidSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.InfillSolidSlot.Extruder.Name.Total, entitySizes[EntityType.OverhangSolidInfill], timeConsumption.OverhangSolidInfillConsumption));
                }

                if (sessionSet.InfillPlasticCellularSlot?.SlotIndex == item.Index)
                {
                    entityPrintDatas.Add(EntityType.PlasticCellularInfill, new(EntityType.PlasticCellularInfill, sessionSet.InfillPlasticCellularSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.InfillPlasticCellularSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticCellularInfill], timeConsumption.InfillCellularPlasticConsumption));
                }

                if (sessionSet.SupportSlot?.SlotIndex == item.Index)
                {
                    // The support slot gets separate entries for thick and thin support layers;
                    // interface layers come from their own slot below.
                    entityPrintDatas.Add(EntityType.PlasticlSupportThickLayers, new(EntityType.PlasticlSupportThickLayers, sessionSet.SupportSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.SupportSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticlSupportThickLayers], timeConsumption.SupportThickConsumption));

                    entityPrintDatas.Add(EntityType.PlasticlSupportThinLayers, new(EntityType.PlasticlSupportThinLayers, sessionSet.SupportSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.SupportSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticlSupportThinLayers], timeConsumption.SupportThinConsumption));
                }

                if (sessionSet.InterfaceSupportSlot?.SlotIndex == item.Index)
                {
                    entityPrintDatas.Add(EntityType.PlasticlSupportInterfaceLayers, new(EntityType.PlasticlSupportInterfaceLayers, sessionSet.InterfaceSupportSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.InterfaceSupportSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticlSupportInterfaceLayers], timeConsumption.SupportInterfaceConsumption));
                }

                if (sessionSet.BrimSlot?.SlotIndex == item.Index)
                {
                    entityPrintDatas.Add(EntityType.PlasticBrim, new(EntityType.PlasticBrim, sessionSet.BrimSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.BrimSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticBrim], timeConsumption.BrimConsumption));
                }

                if (sessionSet.SkirtSlot?.SlotIndex == item.Index)
                {
                    entityPrintDatas.Add(EntityType.PlasticSkirt, new(EntityType.PlasticSkirt, sessionSet.SkirtSlot.Plastic.Compat(), item.Consumption,
                        item.Index, sessionSet.SkirtSlot.Extruder.Name.Total, entitySizes[EntityType.PlasticSkirt], timeConsumption.SkirtConsumption));
                }

                if (sessionSet.InsetFiberSlot?.SlotIndex == item.Index)
                {
                    // The fiber-inset slot also accounts for the bypass-nozzle entity, timed with
                    // the fiber preparation consumption.
                    entityPrintDatas.Add(EntityType.FiberCompositeExtInset, new(EntityType.FiberCompositeExtInset, sessionSet.InsetFiberSlot.Composite.Compat(), item.Consumption,
                        item.Index, sessionSet.InsetFiberSlot.Extruder.Name.Total, entitySizes[EntityType.FiberCompositeExtInset], timeConsumption.InsetXFConsumption));

                    entityPrintDatas.Add(EntityType.FiberByPassNozzle, new(EntityType.FiberByPassNozzle, sessionSet.InsetFiberSlot.Composite.Compat(), item.Consumption,
                        item.Index, sessionSet.InsetFiberSlot.Extruder.Name.Total, entitySizes[EntityType.FiberByPassNozzle], timeConsumption.FiberPreparationConsumption));
                }

                if (sessionSet.InfillFiberSlot?.SlotIndex == item.Index)
                {
                    entityPrintDatas.Add(EntityType.CompositeInfill, new(EntityType.CompositeInfill, sessionSet.InfillFiberSlot.Composite.Compat(), item.Consumption,
                        item.Index, sessionSet.InfillFiberSlot.Extruder.Name.Total, entitySizes[EntityType.CompositeInfill], timeConsumption.InfillCompositeConsumption));
                }
            }
            return entityPrintDatas;
        }

        /// <summary>
        /// Produces one SlotPrintData per plastic or composite slot, with settings found by slot
        /// index. Slots of any other slicing type are left out, and a slot with no matching
        /// settings entry makes First throw. Plastic slots list one plastic material. Composite
        /// slots list the composite's plastic and then its fiber, the fiber using linear density
        /// and spool length in place of filament density and spool weight.
        /// </summary>
        private List<SlotPrintData> GetAllSlots(List<SlotData> slotsData, List<ISEMPPPlastic> psems, List<ISEMPPComposite> csems)
        {
            List<SlotPrintData> slotsPrintData = new();
            foreach (var slotData in slotsData)
            {
                var materials = new List<MaterialPrintData>();

                if (slotData.SlicingType == SlotSlicingType.Plastic)
                {
                    var sem = psems.First(x => x.SlotIndex == slotData.Index);

                    ExtruderPrintData extruderPrintData = new(sem.SlotIndex, sem.ExtruderP.Name.Total);

                    var materialPlastic = new MaterialPrintData(sem.Plastic.Name.Total, MaterialType.Plastic,
                        slotData.Consumption.TotalAmountPlastic, sem.Plastic.FilamentDiameter.Total, sem.Plastic.Density.Total,
                        sem.Plastic.SpoolWeight.Total, sem.Plastic.CostPerSpool.Total);

                    materials.Add(materialPlastic);

                    slotsPrintData.Add(new(slotData.SlicingType, extruderPrintData, materials));
                }
                else if (slotData.SlicingType == SlotSlicingType.Composite)
                {
                    var sem = csems.First(x => x.SlotIndex == slotData.Index);

                    ExtruderPrintData extruderPrintData = new(sem.SlotIndex, sem.ExtruderC.Name.Total);

                    var materialPlastic = new MaterialPrintData(sem.Composite.PlasticName.Total, MaterialType.Plastic,
                        slotData.Consumption.TotalAmountPlastic, sem.Composite.PlasticDiameter.Total, sem.Composite.PlasticDensity.Total,
                        sem.Composite.PlasticSpoolWeight.Total, sem.Composite.PlasticCostPerSpool.Total);

                    var materialFiber = new MaterialPrintData(sem.Composite.FiberName.Total, MaterialType.Fiber,
                        slotData.Consumption.TotalAmountFiber, sem.Composite.FiberDiameter.Total, sem.Composite.LinearDensity.Total,
                        sem.Composite.FiberSpoolLength.Total, sem.Composite.CostPerSpool.Total);

                    slotsPrintData.Add(new(slotData.SlicingType, extruderPrintData, new() { materialPlastic, materialFiber }));
                }
            }

            return slotsPrintData;
        }

        /// <summary>
        /// Sums the part mass over plastic and composite slots. Plastic adds density × filament
        /// cross-section × plastic consumption / 1000. A composite slot also adds fiber consumption
        /// / 1,000,000 × linear density. It uses the consumption figures without helpers, unlike
        /// the totals used in GetAllSlots.
        /// </summary>
        private double CalculateTotalPartMass(List<SlotData> slotsData, List<ISEMPPPlastic> psems, List<ISEMPPComposite> csems)
        {
            var resultMass = 0d;
            foreach (var slotData in slotsData)
            {
                if (slotData.SlicingType == SlotSlicingType.Plastic)
                {
                    var sem = psems.First(x => x.SlotIndex == slotData.Index);

                    // The cross-section is π(d/2)². A diameter of 1.75 gives about 2.405, so with
                    // density 1.24 and a consumption of 1000 the slot adds about 2.98.
                    var section = Math.Pow(sem.Plastic.FilamentDiameter.Total / 2, 2) * Math.PI;
                    resultMass += sem.Plastic.Density.Total * section * slotData.Consumption.GetComsumptionPlasticWithoutHelpers() / 1000;
                }
                else if (slotData.SlicingType == SlotSlicingType.Composite)
                {
                    var sem = csems.First(x => x.SlotIndex == slotData.Index);

                    var section = Math.Pow(sem.Composite.PlasticDiameter.Total / 2, 2) * Math.PI;
                    resultMass += sem.Composite.PlasticDensity.Total * section * slotData.Consumption.GetComsumptionPlasticWithoutHelpers() / 1000 +
                        slotData.Consumption.GetComsumptionFiberWithoutHelpers() / 1000 / 1000 * sem.Composite.LinearDensity.Total;
                }
            }

            return resultMass;
        }

        #endregion
    }
}
