/*
 * Computes per-layer support geometry for a stack of sliced layers using PolygonHelper operations
 * on Clipper IntPoint polygons. Each layer's outline is first offset into a self-supported zone
 * and an XY-distance zone. A chain of passes over one list of (layer, SupportMicroLayerAreas)
 * pairs then fills in accumulated part areas, cavities between neighbouring entries, top and
 * bottom contact areas, whole support areas and trimmed support areas. The passes share data only
 * through fields of those area objects, so each pass must run after the ones whose fields it
 * reads: above-part areas before cavities, cavities before top contact, top contact before bottom
 * contact, and whole support before trimming. Layer groups are used separately, to compute a
 * per-layer mask through InnerCalculateMaskAreaAsync and to unite contact areas across each group.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// The source area for every outline-based step below is the layer's Outline, not one of
        /// its inset borders.
        /// </summary>
        static readonly Func<SupportLayerData, List<List<IntPoint>>> LayerAreaSelector = x => x.Outline;

        static ConcurrentDictionary<CollisionCacheKey, List<List<List<IntPoint>>>> CollisionCache =
            new ConcurrentDictionary<CollisionCacheKey, List<List<List<IntPoint>>>>();

        private static List<List<MinimumSpanningTree>> SpanningTreeCache = new List<List<MinimumSpanningTree>>();

        private static long CallCounter;
        private static readonly object CacheLock = new object();

        private static ConcurrentDictionary<int, List<List<List<IntPoint>>>> ContourCacheByIndex =
            new ConcurrentDictionary<int, List<List<List<IntPoint>>>>();

        /// <summary>
        /// Each of these properties is resolved through DelegateCache only the first time its Value
        /// is read, and the resolved result is reused afterwards.
        /// </summary>
        private static readonly Lazy<System.Reflection.PropertyInfo> AbsoluteZProperty =
            new Lazy<System.Reflection.PropertyInfo>(
                DelegateCache.Instance.ResolveAbsoluteZProperty);

        private static readonly Lazy<System.Reflection.PropertyInfo> LayerHeightProperty =
            new Lazy<System.Reflection.PropertyInfo>(
                DelegateCache.Instance.ResolveLayerHeightProperty);

        private static readonly Lazy<System.Reflection.PropertyInfo> FallbackHeightProperty =
            new Lazy<System.Reflection.PropertyInfo>(DelegateCache.Instance.ResolveFallbackHeightProperty);

        private static readonly Lazy<System.Reflection.PropertyInfo> PrintZProperty =
            new Lazy<System.Reflection.PropertyInfo>(DelegateCache.Instance.ResolvePrintZProperty);

        private const double Tolerance = 0.001;
        private const double DefaultSupportHeight = 600d;
        private const double DefaultSupportSpacing = 20d;

        /// <summary>
        /// Расчёт маски поддержек
        /// </summary>
        public static async Task<Dictionary<SupportLayerData, (List<List<List<IntPoint>>> SelfSupportedArea,
            List<List<List<IntPoint>>> XyDistanceArea)>?> GenerateSupportAreaAsync(List<SupportLayerData> layers,
            List<List<SupportLayerData>> layerGroups,
            SessionSet sessionSet, CancellationToken token)
        {
            // These values are fixed, not read from the profile like the two distances below, and
            // are passed unchanged to InnerCalculateMaskAreaAsync for every group.
            var mstMaxEdgeDistance = 600;
            var operationOffset = 20;
            var offsetCornersType = OffsetCornersType.Square;
            // The distance is converted by ToUM and then truncated by the int cast, so fractions
            // are dropped; for example, 350.9 becomes 350.
            var xyDistance = (int)(sessionSet.Profile.SupportXYDistance.ToUM());
            var selfSupportDistance = (int)(sessionSet.Profile.SelfSupportDistanceUM);

            var fullCalc = new Dictionary<SupportLayerData, (List<List<List<IntPoint>>> SelfSupportedArea,
                List<List<List<IntPoint>>> XyDistanceArea)>();

            foreach (var group in layerGroups) // для разной плотности поддержки
            {
                token.ThrowIfCancellationRequested();
                // Density is read from the profile, not from the group, so it is the same for
                // every group. A SupportFillDensity below 1 gives less than 0.01, every group is
                // skipped, and an empty dictionary is returned. For example, 0.5 gives 0.005.
                var supportDensity =
                    0.01 * sessionSet.Profile.SupportFillDensity;
                if (supportDensity < .01)
                {
                    continue;
                }

                token.ThrowIfCancellationRequested();

                // groups of layers with same MST tree
                Dictionary<int, List<List<List<IntPoint>>>> selfSupportedArea;
                Dictionary<int, List<List<List<IntPoint>>>> xyDistanceArea;
                (selfSupportedArea, xyDistanceArea) = await InnerCalculateMaskAreaAsync(group,
                    selfSupportDistance,
                    xyDistance,
                    mstMaxEdgeDistance,
                    operationOffset,
                    offsetCornersType,
                    1,
                    token);
                foreach (var layer in group)
                {
                    var selfSupportedAreaFiltered = new List<List<List<IntPoint>>>();
                    if (selfSupportedArea.TryGetValue(layer.LayerIndex, out var selfSupportAreaR))
                    {
                        selfSupportedAreaFiltered = selfSupportAreaR;
                    }

                    var xyDistanceAreaFiltered = new List<List<List<IntPoint>>>();

                    if (xyDistanceArea.TryGetValue(layer.LayerIndex, out var xyDistanceAreaFilteredR))
                    {
                        xyDistanceAreaFiltered = xyDistanceAreaFilteredR;
                    }

                    // The layer's BorderInset0 is cut out of both areas, so neither mask reaches
                    // into that inset of the part.
                    xyDistanceAreaFiltered =
                        PolygonHelper.Difference(xyDistanceAreaFiltered, layer.BorderInset0, 0, false);
                    selfSupportedAreaFiltered =
                        PolygonHelper.Difference(selfSupportedAreaFiltered, layer.BorderInset0, 0, false);

                    // Dictionary.Add throws ArgumentException if the same layer object appears in
                    // more than one group, so groups must not share layers.
                    fullCalc.Add(layer,
                        (selfSupportedAreaFiltered, xyDistanceAreaFiltered)
                    );
                }

                token.ThrowIfCancellationRequested();
            }

            token.ThrowIfCancellationRequested();
            return fullCalc;
        }


        /// <summary>
        /// Метод расчёта областей сдвига слоёв и их самоподдерживающихся участков.
        /// </summary>
        /// <param name="layers">Листинг слоёв детали.</param>
        /// <param name="sessionSet">Параметры сессии.</param>
        /// <param name="token">Токен отмены.</param>
        /// <returns>Запись, соотносящая слои и их области: самоподдерживающиеся участки
        /// и участки с учётом зазоров отталкивания.</returns>
        [ExcludeFromCodeCoverage]
        public static async Task<List<(SupportLayerData Layer, SupportMicroLayerAreas Areas)>>
            GenerateLayerOffsetsForSupportsAsync(List<SupportLayerData> layers, SessionSet sessionSet,
                CancellationToken token)
        {
            // Both distances are truncated to int once and then used as offsets for every layer.
            var selfSuppDistance = (int)(sessionSet.Profile.SelfSupportDistanceUM);
            var xyDistance = (int)(sessionSet.Profile.SupportXYDistance.ToUM());

            int parallelism = Environment.ProcessorCount;
            // One task is queued per layer, but the semaphore limits how many offset calculations
            // run at once to the processor count.
            var arrayLock = new SemaphoreSlim(parallelism);
            var tasks = new List<Task<(SupportLayerData Layer, SupportMicroLayerAreas Areas)>>();

            foreach (var l in layers)
            {
                // Passing the token to Task.Run cancels tasks that have not started yet. Tasks
                // that have started check the token once, after entering the semaphore.
                tasks.Add(Task.Run(async () =>
                {
                    await arrayLock.WaitAsync();
                    try
                    {
                        token.ThrowIfCancellationRequested();
                        var layersOffset = GenerateLayerOffsetsForSupports(l, selfSuppDistance, xyDistance);
                        return layersOffset;
                    }
                    finally
                    {
                        // Release is in finally, so a task that is cancelled or fails still frees
                        // its slot.
                        arrayLock.Release();
                    }
                }, token));
            }

            await Task.WhenAll(tasks);
            // WhenAll has already thrown if any task failed, so Result does not block here.
            // Results are read in task creation order, so the returned list follows the order of
            // layers.
            return tasks.Select(x => x.Result).ToList();
        }

        public static (SupportLayerData Layer, SupportMicroLayerAreas Areas) GenerateLayerOffsetsForSupports(
            SupportLayerData layer, int selfSupportDistance, int xyDistance)
        {
            // Both zones offset the same outline, one by each distance. With 200 and 350, the two
            // boundaries end up 150 apart.
            var lay = LayerAreaSelector(layer);

            var selfSupported = PolygonHelper.OffsetSquare(lay, selfSupportDistance, 10, false);
            var xyDistanceArea = PolygonHelper.OffsetSquare(lay, xyDistance, 10, false);

            // Only these two fields are set here. The later passes fill the remaining fields of
            // this same object.
            var areas = new SupportMicroLayerAreas()
            {
                SelfSupportedArea = selfSupported, XyDistanceArea = xyDistanceArea
            };
            return (layer, areas);
        }

        /// <summary>
        /// Метод заполнения участков, поддержанных вышележащим слоем.
        /// Заполняются поля структур данных.
        /// </summary>
        /// <param name="microlayersData">Коллекция данных, состоящих из микрослоёв и данных о поддерживаемых областях.</param>
        public static void FillAbovePartArea(List<(SupportLayerData Layer, SupportMicroLayerAreas Areas
            )> microlayersData)
        {
            for (var index = 0; index < microlayersData.Count; index++)
            {
                // Entry k ends up holding the union of the outlines of entries 0 through k, so
                // each step depends on the previous one and the loop must stay sequential. For
                // example, outlines A, B and C give A, A∪B and A∪B∪C. The first entry unions null
                // with its own outline.
                var neighbourLayerAbove = index == 0 ? null : microlayersData[index - 1].Areas.AbovePartArea;

                microlayersData[index].Areas.AbovePartArea =
                    PolygonHelper.UnionPoly(neighbourLayerAbove, LayerAreaSelector(microlayersData[index].Layer),
                        true);
            }
        }



        /// <summary>
        /// Метод расчета массива, описывающего верхние контактные области.
        /// </summary>
        /// <param name="microlayersData">Микрослои с расчитанными областями (самоподдерживаемые и зазоры).</param>
        /// <param name="sessionSet">Сессия печати.</param>
        /// <param name="token">Токен отмены.</param>
        [ExcludeFromCodeCoverage]
        public static async Task FillTopContactAreaAsync(
            List<(SupportLayerData Layer, SupportMicroLayerAreas Areas)> microlayersData, SessionSet sessionSet,
            CancellationToken token)
        {
            int parallelism = Environment.ProcessorCount;
            // The bodies below lock on this object, so they execute one at a time whatever the
            // semaphore's count is.
            var arrayLock = new SemaphoreSlim(parallelism - 1);

            // Cavities are computed sequentially for every entry before any contact area is built.
            // FindStackCavities writes into the previous entry, and the parallel step reads that
            // entry's OffsetedByBottomSideCavities.
            foreach (var (i, tuple) in microlayersData.Select((x, i) => (Index: i, data: x)))
            {
                FindStackCavities(token, i, microlayersData);
            }

            await Task.WhenAll(microlayersData.Select((_, index) => Task.Run(() =>
            {
                lock (arrayLock)
                {
                    List<List<List<IntPoint>>>? aboveLayerArea = null;

                    // An entry whose LayerIndex is 0 borrows nothing, so its contact area is just
                    // its own XyDistanceArea.
                    if (microlayersData[index].Layer.LayerIndex != 0)
                    {
                        // To find the contact area we need the neighbour areas from the layer below
                        aboveLayerArea = microlayersData[index - 1].Areas.OffsetedByBottomSideCavities;
                    }

                    var currentOffsetMicrolayerArea = microlayersData[index].Areas.XyDistanceArea;
                    // The contact area is the previous entry's XY-distance area with its cavities
                    // removed, united with this entry's XY-distance area.
                    var contactArea = PolygonHelper.UnionPoly(aboveLayerArea,
                        currentOffsetMicrolayerArea, true);
                    microlayersData[index].Areas.MicrolayerTopContactArea = contactArea;
                }
            }, token)));
        }

        /// <summary>
        /// Метод расчёта контактной области микрослоя.
        /// </summary>
        /// <param name="index">Индекс текущего слоя.</param>
        /// <param name="currentExtendedMicrolayerContour">Расширенный контур текущего микрослоя.</param>
        /// <param name="neighbourMicrolayerContour">Контур соседнего микрослоя.</param>
        /// <param name="excludeArea">Исключаемая область.</param>
        /// <param name="forceArea">Область, вычитаемая из текущего контура.</param>
        /// <param name="supportJoinDistance">Смещение для объединения областей.</param>
        /// <param name="supportExtendDistance">Дополнительное расширение области.</param>
        /// <param name="intersectWithMask">Пересекать ли результат с маской.</param>
        /// <param name="maskArea">Маска.</param>
        /// <returns>Индекс слоя и контактная область.</returns>
        public static (int Index, List<List<List<IntPoint>>> ContactArea) GenerateContactArea(int index,
            List<List<IntPoint>> currentExtendedMicrolayerContour,
            List<List<IntPoint>> neighbourMicrolayerContour,
            List<List<List<IntPoint>>> excludeArea,
            List<List<List<IntPoint>>> forceArea,
            int supportJoinDistance,
            int supportExtendDistance,
            bool intersectWithMask = false,
            List<List<List<IntPoint>>>? maskArea = null)
        {
            // forceArea is removed from the current contour first. The grouped result of
            // Difference is flattened with SelectMany back into a single list of polygons, so it
            // can be subtracted as one contour.
            var currentContour = currentExtendedMicrolayerContour;
            if (forceArea.TrueAny())
            {
                currentContour = PolygonHelper.Difference(currentContour, forceArea, 10, true)
                    .SelectMany(polygon => polygon)
                    .ToList();
            }

            // The raw contact area is whatever part of the neighbour contour lies outside the
            // current contour. For example, a neighbour covering x 0–100 against a current contour
            // covering 0–60 leaves 60–100.
            var contactArea = PolygonHelper.Difference(neighbourMicrolayerContour, currentContour, 0, true, true);
            if (excludeArea.TrueAny())
            {
                // excludeArea is subtracted only when it has content, and before any offset, so
                // the later growth can spread back over excluded ground.
                contactArea = PolygonHelper.Difference(contactArea, excludeArea, 0, false, true);
            }

            // The join offset is applied before masking. With a positive distance, pieces closer
            // together than twice that distance merge, and the merged shape is then clipped by the
            // mask.
            contactArea = PolygonHelper.OffsetSquare(contactArea, supportJoinDistance, 10, false);
            if (intersectWithMask)
            {
                // The mask is applied only when intersectWithMask is set; otherwise maskArea is
                // ignored.
                contactArea = PolygonHelper.Intersect(contactArea, maskArea);
            }

            if (supportExtendDistance > 0)
            {
                // The extension runs after masking, so with supportExtendDistance 30 the result
                // can reach up to 30 beyond the mask edge. Zero or negative values skip this step.
                contactArea = PolygonHelper.OffsetSquare(contactArea, supportExtendDistance, 10, false);
            }

            // index is passed through unchanged, so callers that collect results from parallel
            // runs can put each area back on its layer.
            return (index, contactArea);
        }

        /// <summary>
        /// Метод поиска областей межстроечных пустот.
        /// Это области, размером как минимум с сопло, которые могут заклиниваться в зазоре между
        /// строчками слоя печати.
        /// </summary>
        /// <param name="token">Токен отмены.</param>
        /// <param name="index">Индекс текущего слоя.</param>
        /// <param name="microLayersData">Данные о детали в исходных микрослоях.</param>
        private static void FindStackCavities(CancellationToken token, int index,
            List<(SupportLayerData Layer, SupportMicroLayerAreas Areas)> microLayersData)
        {
            // Делаем разницу с частью слоя ниже, на расстоянии зазора отталкивания, следующего за ним слоя поддержки.
            // Полученная область есть межстроечное отверстие
            if (microLayersData[index].Layer.LayerIndex == 0)
            {
                // ignore layer 0
                return;
            }

            // The previous entry's AbovePartArea is the union of all outlines up to that entry,
            // filled by FillAbovePartArea, so that pass must run first.
            var neighbourSameArea = microLayersData[index - 1].Areas.AbovePartArea;

            var neighbourXyDistanceArea = microLayersData[index].Areas.XyDistanceArea;

            // A cavity is the part of this entry's XY-distance zone that is not covered by any
            // outline up to the previous entry.
            var stackCavity = PolygonHelper.Difference(
                neighbourXyDistanceArea,
                neighbourSameArea);

            // The results are stored on the previous entry, not on the current one. The cavity is
            // shrunk by one unit, which also drops slivers narrower than two units.
            microLayersData[index - 1].Areas.BottomSideCavities =
                PolygonHelper.OffsetSquare(stackCavity, -1, 0);
            // This is the previous entry's XY-distance area minus its cavities.
            // FillTopContactAreaAsync and FillBottomContactAreaAsync read this field.
            microLayersData[index - 1].Areas.OffsetedByBottomSideCavities = PolygonHelper.Difference(
                microLayersData[index - 1].Areas.XyDistanceArea,
                microLayersData[index - 1].Areas.BottomSideCavities);
        }

        /// <summary>
        /// Метод заполнения областей сплошных в сечении слоёв поддержки.
        /// </summary>
        /// <param name="microlayersData">Данные о слоях детали c каждым микрослоем.</param>
        /// <param name="smoothDistance">Насколько сгладить области между слоями.</param>
        public static async Task FillWholeSupportAreaAsync(
            List<(SupportLayerData Layer, SupportMicroLayerAreas Areas)> microlayersData,
            int smoothDistance, CancellationToken token)
        {
            // each micro layer holds up the part above it
            List<List<List<IntPoint>>>? partAbove = null;
            // The loop walks from the last entry back to the first and assigns before uniting, so
            // each entry gets the union of outlines of all entries after it, never its own. For
            // example, outlines A, B and C give A→B∪C, B→C and C→null.
            for (var index = microlayersData.Count - 1; index >= 0; index--)
            {
                microlayersData[index].Areas.WholeSupportArea = partAbove;
                partAbove = PolygonHelper.UnionPoly(partAbove, LayerAreaSelector(microlayersData[index].Layer), true);
            }

            // Smoothing starts only after every WholeSupportArea is set. Each task calls
            // SmoothSupportArea on a different entry, and the token cancels tasks that have not
            // started.
            await Task.WhenAll(microlayersData.Select((_, index) =>
                Task.Run(() => { microlayersData[index].Areas.SmoothSupportArea(smoothDistance); }, token)));
        }

        /// <summary>
        /// Метод расчёта нижних контактных областей.
        /// Заполняются соответствующие поля структур данных.
        /// </summary>
        /// <param name="microlayersData">Микрослои.</param>
        /// <param name="sessionSet">Параметры сессии печати.</param>
        /// <param name="token">Токен отмены.</param>
        [ExcludeFromCodeCoverage]
        public static async Task FillBottomContactAreaAsync(
            List<(SupportLayerData Layer, SupportMicroLayerAreas Areas)> microlayersData, SessionSet sessionSet,
            CancellationToken token)
        {
            // With air gaps on, the distance is SelfSupportDistanceUM; otherwise it is 0, which
            // selects the intersect branch below.
            var invertBottomContactDistance = sessionSet.Profile.SupportDoAirgaps ? sessionSet.Profile.SelfSupportDistanceUM : 0;
            int parallelism = Environment.ProcessorCount;
            var arrayLock = new SemaphoreSlim(parallelism);

            await Task.WhenAll(microlayersData.Select((_, index) => Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();
                // This blocks a thread-pool thread until one of the processor-count slots is free.
                arrayLock.Wait();
                // This default, the top contact area offset by 0, is kept whenever the field that
                // the chosen branch needs is null.
                var upperContactArea = PolygonHelper.OffsetSquare(
                    microlayersData[index].Areas.MicrolayerTopContactArea, 0);

                if ((invertBottomContactDistance > 0 &&
                     microlayersData[index].Areas.OffsetedByBottomSideCavities is not null) ||
                    (invertBottomContactDistance <= 0 && microlayersData[index].Areas.BottomSideCavities is not null))
                {
                    // With a positive distance, the cavity-trimmed XY-distance area is cut away
                    // from the top contact area and the remainder is offset by that distance; a
                    // distance of 150 widens it by 150. With 0, only the part of the top contact
                    // area inside the cavities is kept.
                    var temporaryArea = invertBottomContactDistance > 0
                        ? PolygonHelper.Difference(
                            microlayersData[index].Areas.MicrolayerTopContactArea,
                            microlayersData[index].Areas.OffsetedByBottomSideCavities)
                        : PolygonHelper.Intersect(
                            microlayersData[index].Areas.MicrolayerTopContactArea,
                            microlayersData[index].Areas.BottomSideCavities);

                    upperContactArea =
                        PolygonHelper.OffsetSquare(temporaryArea, invertBottomContactDistance);
                }

                microlayersData[index].Areas.MicrolayerBottomContactArea = upperContactArea;
                arrayLock.Release();
            }, token)));
        }

        /// <summary>
        /// Builds SeparatedSupportArea for each entry from its WholeSupportArea by cutting out the
        /// XY-distance zones of neighbouring entries, so FillWholeSupportAreaAsync must have run
        /// first.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static async Task TrimSupportsAsync(
            List<(SupportLayerData Layer, SupportMicroLayerAreas Areas)> microlayersData, SessionSet sessionSet,
            CancellationToken token)
        {
            // invertedGapXy is 0 when air gaps are on, or when they are off and SupportAirGapTop
            // is 0. Any other value returns without touching SeparatedSupportArea.
            var invertedGapXy = sessionSet.Profile.SupportDoAirgaps ? 0 : sessionSet.Profile.SupportAirGapTop;

            if (invertedGapXy != 0)
            {
                return;
            }

            int parallelism = Environment.ProcessorCount;
            var arrayLock = new SemaphoreSlim(parallelism - 1);

            await Task.WhenAll(microlayersData.Select((_, index) => Task.Run(() =>
            {
                // Every body locks on the same object, so entries are processed one at a time.
                lock (arrayLock)
                {
                    // The entry's own XY-distance zone is always removed. An entry with LayerIndex
                    // 0 has nothing else removed.
                    var wholeArea = microlayersData[index].Areas.WholeSupportArea
                        .SubtractPoly(microlayersData[index].Areas.XyDistanceArea);
                    if (microlayersData[index].Layer.LayerIndex != 0)
                    {
                        // Only the next two entries are used, bounded by the end of the list;
                        // index 3 in a list of 5 uses just entry 4.
                        for (int neighbourIndex = index + 1;
                             neighbourIndex < microlayersData.Count && neighbourIndex <= index + 2;
                             neighbourIndex++)
                        {
                            wholeArea =
                                PolygonHelper.Difference(wholeArea,
                                    microlayersData[neighbourIndex].Areas.XyDistanceArea);
                        }

                        // This loop covers every earlier entry down to 0, so its cost grows with
                        // index. The entry itself and the one just before it are subtracted as
                        // their XyDistanceArea joined with the running area; entries further down
                        // are subtracted directly. For index 4, entries 4 and 3 use JoinPoly, then
                        // 2, 1 and 0 are subtracted directly.
                        for (int neighbourIndex = index; neighbourIndex >= 0; neighbourIndex--)
                        {
                            if (neighbourIndex < index - 1) // guarantee the nearest (lower) layer
                            {
                                wholeArea =
                                    PolygonHelper.Difference(wholeArea,
                                        microlayersData[neighbourIndex].Areas.XyDistanceArea);
                                continue;
                            }

                            var localNeighbour = microlayersData[neighbourIndex].Areas;
                            wholeArea = PolygonHelper.Difference(wholeArea,
                                localNeighbour.XyDistanceArea.JoinPoly(wholeArea));
                        }
                    }

                    microlayersData[index].Areas.SeparatedSupportArea = wholeArea;
                }
            }, token)));
        }

        /// <summary>
        /// Метод обрезки области поддержки зазорами соседних слоёв.
        /// </summary>
        /// <param name="index">Индекс текущего слоя.</param>
        /// <param name="microlayersData">Микрослои.</param>
        /// <param name="airgapTop">Число слоёв выше, зазоры которых вычитаются.</param>
        /// <param name="airgapBottom">Число слоёв ниже, зазоры которых вычитаются.</param>
        /// <returns>Индекс слоя и обрезанная область поддержки.</returns>
        public static (int Index, List<List<List<IntPoint>>> SupportArea) TrimSupports(int index,
            List<(SupportLayerData Layer, SupportMicroLayerAreas Areas)> microlayersData, int airgapTop,
            int airgapBottom)
        {
            // The own XY-distance zone is removed first. Then the zones of up to airgapTop
            // following entries and airgapBottom preceding entries are removed, clipped to the
            // list. For index 5 of 7 with airgapTop 2 and airgapBottom 1, that means entries 6 and
            // 4. Zero counts leave only the own subtraction, and LayerIndex 0 never subtracts
            // neighbours.
            var supportArea = PolygonHelper.Difference(microlayersData[index].Areas.WholeSupportArea,
                microlayersData[index].Areas.XyDistanceArea, true);
            if (microlayersData[index].Layer.LayerIndex != 0)
            {
                for (var neighbourIndex = index + 1;
                     neighbourIndex <= index + airgapTop && neighbourIndex < microlayersData.Count;
                     neighbourIndex++)
                {
                    supportArea = PolygonHelper.Difference(supportArea,
                        microlayersData[neighbourIndex].Areas.XyDistanceArea, false);
                }

                for (var neighbourIndex = index - 1;
                     neighbourIndex >= index - airgapBottom && neighbourIndex >= 0;
                     neighbourIndex--)
                {
                    supportArea = PolygonHelper.Difference(supportArea,
                        microlayersData[neighbourIndex].Areas.XyDistanceArea, false);
                }
            }

            return (index, supportArea);
        }


        /// <summary>
        /// Метод объединения любых перекрывающихся групп в одну
        /// </summary>
        /// <param name="microlayersData">Данные предыдущих этапов.</param>
        /// <param name="microLayersGroups">Сгруппированные слои.</param>
        /// <param name="sessionSet">Параметры текущей сессии печати.</param>
        /// <param name="token">Токен отмены.</param>
        [ExcludeFromCodeCoverage]
        public static async Task<List<(List<SupportLayerData> Group, SupportMacroLayerAreas MacroAreas)>>
            UniteContactAreaAsync(Dictionary<SupportLayerData, SupportMicroLayerAreas> microlayersData,
                List<List<SupportLayerData>> microLayersGroups, SessionSet sessionSet, CancellationToken token)
        {
            // The result gets one entry per group, in the order of microLayersGroups.
            var result = new List<(List<SupportLayerData> Group, SupportMacroLayerAreas MacroAreas)>();

            // groupIndex rises once per foreach step, so microLayersGroups[groupIndex] is always
            // the same list as group.
            int groupIndex = -1;

            foreach (var group in microLayersGroups)
            {
                token.ThrowIfCancellationRequested();
                groupIndex++;

                // Groups are processed one after another, and the layers within a group run in
                // parallel. Each task starts from the layer's own top and bottom contact areas.
                var tasks = group.Select((layer, index) => Task.Run(async () =>
                    {
                        var currentLayer = microlayersData[layer];

                        var resultContactArea = currentLayer.MicrolayerTopContactArea;
                        var resultBottomContactArea = currentLayer.MicrolayerBottomContactArea;

                        // A single-layer group keeps both contact areas unchanged.
                        if (group.Count == 1)
                        {
                            return (layer, resultContactArea, resultBottomContactArea);
                        }

                        // Both IndexOf calls search the same list for the first occurrence of
                        // layer, so the two positions are equal. A layer listed twice always maps
                        // to its first position.
                        var groupIndexCopy = group.IndexOf(layer);

                        var currentLayerIndex = microLayersGroups[groupIndex].IndexOf(layer);

                        // Only interior positions other than the layer's own contribute. Groups of
                        // two never change anything, and in a group of three only the first and
                        // last layers pick up position 1.
                        for (var indexCopy = 0; indexCopy < group.Count; indexCopy++)
                        {
                            // if the area is the current or is the lowest or is highest will skip the union
                            if (indexCopy == groupIndexCopy
                                || indexCopy == group.Count - 1 || indexCopy == 0)
                            {
                                continue;
                            }

                            token.ThrowIfCancellationRequested();

                            // The neighbours depend on the layer's position, not on indexCopy, so
                            // they stay fixed across iterations. For groups of 2 or 3, both
                            // neighbours are group[0]. Otherwise they are the next and previous
                            // positions, clamped to the group; position 4 in a group of 6 gives 5
                            // and 3, and position 0 gives 1 and 0.
                            var neighbourLayerAbove = group[group.Count is not (2 or 3) ? Math.Min(groupIndexCopy + 1, group.Count - 1) : 0];
                            var neighbourLayerBelow = group[group.Count is not (2 or 3) ? Math.Max(groupIndexCopy - 1, 0) : 0];

                            // Calculate the difference between the current layer and the lower one
                            // and unite with the lower area
                            var resultArea = microlayersData[group[Math.Max(currentLayerIndex - 1, 0)]]
                                .SeparatedSupportArea
                                .SubtractPoly(microlayersData[group[indexCopy]].XyDistanceArea,
                                    MinimumArea: 0,
                                    UsePreserveCollinear: false)
                                .UnionPoly(
                                    microlayersData[group[indexCopy]].SeparatedSupportArea);

                            // resultArea is the previous position's SeparatedSupportArea, or its
                            // own at position 0, minus group[indexCopy]'s XY zone, united with
                            // group[indexCopy]'s SeparatedSupportArea. Each iteration feeds the
                            // running resultContactArea back into UniteContactArea, so
                            // contributions from successive positions accumulate.
                            resultContactArea = resultArea.UniteContactArea(
                                microlayersData[neighbourLayerAbove].XyDistanceArea
                                    .JoinPoly(resultContactArea),
                                microlayersData[neighbourLayerBelow].XyDistanceArea
                                    .JoinPoly(resultContactArea),
                                maxOfNeighbourAreas: 0);

                            // The bottom contact area combines, for each neighbour, its cavities,
                            // its cavity-trimmed XY zone and its top contact area, joined with the
                            // other neighbour's XY zone and the running bottom area.
                            resultBottomContactArea = resultArea.UniteContactArea(
                                microlayersData[neighbourLayerAbove]
                                    .BottomSideCavities
                                    .JoinPoly(
                                        microlayersData[neighbourLayerAbove]
                                            .OffsetedByBottomSideCavities
                                            .JoinPoly(
                                                microlayersData[neighbourLayerAbove]
                                                    .MicrolayerTopContactArea)).JoinPoly(
                                        microlayersData[neighbourLayerBelow].XyDistanceArea.JoinPoly(
                                            resultBottomContactArea)),
                                microlayersData[neighbourLayerBelow]
                                    .BottomSideCavities
                                    .JoinPoly(
                                        microlayersData[neighbourLayerBelow]
                                            .OffsetedByBottomSideCavities
                                            .JoinPoly(
                                                microlayersData[neighbourLayerBelow]
                                                    .MicrolayerTopContactArea))
                                    .JoinPoly(
                                        microlayersData[neighbourLayerAbove].XyDistanceArea.JoinPoly(
                                            resultBottomContactArea)), maxOfNeighbourAreas: 0);

                            // The lock serializes these writes, because tasks of other layers in
                            // the same group can target the same neighbour entry. Both fields
                            // receive resultArea minus the lower neighbour's XY zone.
                            lock (microlayersData)
                            {
                                microlayersData[neighbourLayerAbove].SeparatedSupportArea =
                                    microlayersData[neighbourLayerAbove]
                                        .SeparatedSupportArea.UnionPoly(
                                            resultArea.SubtractPoly(
                                                microlayersData[neighbourLayerBelow].XyDistanceArea));

                                microlayersData[neighbourLayerAbove].WholeSupportArea =
                                    microlayersData[neighbourLayerAbove]
                                        .WholeSupportArea.UnionPoly(
                                            resultArea.SubtractPoly(
                                                microlayersData[neighbourLayerBelow].XyDistanceArea));
                            }
                        }

                        await Task.CompletedTask;
                        return (layer, resultContactArea, resultBottomContactArea);
                    },
                    token)).ToList();

                // All tasks of the group finish before any Result is read, and tasks stay in group
                // order.
                await Task.WhenAll(tasks);

                // The top and bottom contact lists are aligned with the order of layers in group.
                result.Add((group, new SupportMacroLayerAreas(
                    tasks.Select(x => x.Result.resultContactArea).ToList(),
                    tasks.Select(x => x.Result.resultBottomContactArea).ToList()
                )));
            }

            return result;
        }
    }
}
