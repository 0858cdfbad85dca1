/*
 * Builds the print layers of a sliced model by running a fixed sequence of geometry stages over
 * its micro layers, macro layers and groups of micro layers. The constructor puts the first micro
 * layer in a group of its own, splits the rest into groups on the Macro flag, and collects the
 * MicroLayerMacro instances. GenerateInset0Async fills a map from each layer's AbsoluteZUM to its
 * BorderInset0, and GeneratePrintLayersAsync takes a map of that shape. Each stage starts one task
 * per macro layer, group or micro layer and waits for all of them before the next stage starts,
 * because later stages read areas that earlier ones change. SIA and SIASpecial are indexed in step
 * with the macro layer list.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public partial class SlicedModel : ISlicedModel
    {
        private List<MicroLayerBase> _microLayers;
        private readonly SessionSet _profile;
        /// <summary>
        /// MicroLayerMacro instances in MicroLayers order; index i here matches SIA[i] and
        /// SIASpecial[i] in GenerateMicroInLayer.
        /// </summary>
        private List<MicroLayerMacro> _macroLayers;
        /// <summary>
        /// FillMicroFromMacro casts the last element of every group to MicroLayerMacro, so each
        /// group is expected to end with a macro layer.
        /// </summary>
        private readonly List<List<MicroLayerBase>> _microLayGroups;
        private readonly IEntityFillerHelperWrapper _enFHelper;

        public List<MicroLayerBase> MicroLayers { get => _microLayers; private set => _microLayers = value; }
        /// <summary>
        /// Replaced as a whole by GenerateSIA, ordered by macro layer index.
        /// </summary>
        public List<SIAreas> SIA { get; private set; } = new List<SIAreas>();
        [ExcludeFromCodeCoverage]
        public List<SIAreas> SIASpecial { get; private set; } = new List<SIAreas>();

        /// <summary>
        /// microLayers must be non-empty, because GetLayerGroups calls First(), which throws
        /// InvalidOperationException on an empty list.
        /// </summary>
        public SlicedModel(List<MicroLayerBase> microLayers, SessionSet sessionSet, IEntityFillerHelperWrapper entityFillerHelper)
            : this()
        {
            MicroLayers = microLayers;
            _profile = sessionSet;
            _enFHelper = entityFillerHelper;
            GetLayerGroups();
        }

        /// <summary>
        /// Creates the group list, which the public constructor fills through this chained call
        /// before GetLayerGroups runs.
        /// </summary>
        private SlicedModel()
        {
            MicroLayers = new List<MicroLayerBase>();
            _microLayGroups = new List<List<MicroLayerBase>>();
        }

        private void GetLayerGroups()
        {
            // The first micro layer always forms a group of its own and is excluded from the
            // Macro-flag grouping below.
            var group = MicroLayers.First();
            _microLayGroups.Add(new List<MicroLayerBase>() { group });
            var convGroups = MicroLayers.Skip(1).ToList()
                .GetMacroGroups(x => x.LayerEntity.HasFlag(LayerEntity.Macro));

            // Filters by runtime type, not by the Macro flag, so the two ways of selecting can
            // differ.
            _macroLayers = MicroLayers.OfType<MicroLayerMacro>().ToList();
            _microLayGroups.AddRange(convGroups);
        }

        [ExcludeFromCodeCoverage]
        public async Task<List<IModelPrintLayer>> GeneratePrintLayersAsync(
            Dictionary<int, List<List<List<IntPoint>>>> areasInset0,
            GenerationService generationData,
            CancellationToken token = default)
        {
            // Runs every generation stage first, because GetPrintLayer reads what they produce.
            await GenerateEntitiesAsync(areasInset0, generationData, token);

            return MicroLayers.Select(x => x.GetPrintLayer()).ToList();
        }

        [ExcludeFromCodeCoverage]
        private async Task GenerateEntitiesAsync(
            Dictionary<int, List<List<List<IntPoint>>>> areasInset0,
            GenerationService generationData,
            CancellationToken token = default)
        {
            // The stage order matters: insets and SIA come before solid infill and infill, which
            // are applied from the macro layers' resulting areas.
            await PrepareMicroLayerGroupsAsync(generationData, token);
            await GenerateInsetXPFirstPartAsync(generationData, token);
            await GenerateSIAAsync(generationData, token);

            // The fiber insets, the second plastic inset part and solid infill below fiber run
            // only when fiber generation is allowed.
            if (_profile.Profile.AllowGenerateFiber)
            {
                await GenerateInsetXFAsync(generationData, token);
                await GenerateInsetXPSecondPartAsync(generationData, token);
                await GenerateSolidInfillBelowFiberAsync(generationData, token);
            }

            await MergeClosePlasticInsetsAsync(generationData, token);
            await AddGapsToSIAAsync(token);
            await GenerateSolidInfillAsync(areasInset0, generationData, token);
            await GenerateInfillAsync(generationData, token);

            // FillMicroFromMacro is synchronous and takes no token, so cancellation is checked
            // just before it.
            token.ThrowIfCancellationRequested();
            FillMicroFromMacro();

            if (_profile.Profile.GenerateOverhangInsets)
                await MarkOverhangInsetsAsync(areasInset0, generationData, token);
        }

        [ExcludeFromCodeCoverage]
        public async Task<Dictionary<int, List<List<List<IntPoint>>>>> GenerateInset0Async(GenerationService generationData, CancellationToken token = default)
        {
            var options = new ParallelOptions
            {
                CancellationToken = token,
                MaxDegreeOfParallelism = Environment.ProcessorCount
            };

            // Parallel.ForEach blocks until every layer is done, so this method finishes
            // synchronously; a cancelled token makes it throw OperationCanceledException.
            Parallel.ForEach(Partitioner.Create(MicroLayers, true), options, layer => GenerateLayerInset0(layer, token));

            // ToDictionary throws ArgumentException if two layers share an AbsoluteZUM.
            var areasInset0 = MicroLayers
                .ToDictionary(x => x.AbsoluteZUM, x => x.BorderInset0);

            generationData.IncrementTick();
            return areasInset0;
        }

        private async Task PrepareMicroLayerGroupsAsync(GenerationService generationData, CancellationToken token = default)
        {
            var tasks = new List<Task>();
            foreach (var microLayGroup in _microLayGroups)
            {
                // The token only stops a task that has not started yet; a running group
                // preparation is not interrupted.
                tasks.Add(Task.Run(() => PrepareMicroLayerGroup(microLayGroup), token));
            }

            await Task.WhenAll(tasks.ToArray());
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateMicroInfillAsync(
            Dictionary<int, List<List<List<IntPoint>>>> areasInset0,
            GenerationService generationData,
            CancellationToken token = default)
        {
            var tasks = new List<Task>();
            // Each infill layer receives the inset0 areas of the infill layer before it. With
            // infill layers at Z 100 and 200, the first looks up key -1 and gets null unless that
            // key exists, and the second gets the areas at 100.
            int index = -1;

            foreach (var layer in MicroLayers)
            {
                if (layer.LayerEntity.HasFlag(LayerEntity.Infill))
                {
                    var areas = areasInset0.ContainsKey(index) ? areasInset0[index] : null;
                    // IndexOf does a linear search and returns the first match.
                    var layerIndex = MicroLayers.IndexOf(layer);
                    tasks.Add(Task.Run(() => GenerateMicroInfillInLayer(layer, areas, layerIndex), token));
                    index = layer.AbsoluteZUM;
                }
            }

            await Task.WhenAll(tasks.ToArray());

            generationData.IncrementTick();
        }

        public async Task MarkOverhangInsetsAsync(Dictionary<int, List<List<List<IntPoint>>>> areasInset0, GenerationService generationData, CancellationToken token = default)
        {
            var tasks = new List<Task>();

            int index = -1;
            // Pass one compares each infill layer with the infill layer directly before it, and
            // runs only when there are inset0 lines.
            if (_profile.Profile.Inset0Count > 0)
            {
                foreach (var layer in MicroLayers)
                {
                    if (layer.LayerEntity.HasFlag(LayerEntity.Infill))
                    {
                        if (areasInset0.ContainsKey(index))
                        {
                            // The offset is -(half the inset0 width minus the self-support
                            // distance). With Inset0EWUM 400 and SelfSupportDistanceUM 50 it is
                            // -150.
                            var offsetBordersCurrent = PolygonHelper.Offset(areasInset0[index],
                                (long)(-(_profile.Profile.Inset0EWUM / 2 - _profile.Profile.SelfSupportDistanceUM)), 10, false);
                            tasks.AddRange(layer.GetTasksForMarkSegmentsAsOverhangInset0(offsetBordersCurrent, token));
                        }
                    }

                    // Any non-infill layer resets index to -1, so only directly adjacent infill
                    // layers are compared.
                    if (layer.LayerEntity.HasFlag(LayerEntity.Infill))
                        index = layer.AbsoluteZUM;
                    else
                        index = -1;
                }
            }

            index = -1;
            // Pass two compares the first plastic layer of each group with the last layer of the
            // previous group, when that layer was infill.
            foreach (var micLayers in _microLayGroups)
            {
                var last = micLayers.Last();
                // Null when the group has no Plastic layer, and then the group is skipped.
                var first = micLayers.FirstOrDefault(x => x.LayerEntity.HasFlag(LayerEntity.Plastic));
                if (first != null && areasInset0.ContainsKey(index))
                {
                    if (first.LayerEntity.HasFlag(LayerEntity.Infill))
                    {
                        // The current layer's Z must also be in the map, even though only the
                        // previous layer's areas are offset.
                        if (areasInset0.ContainsKey(first.AbsoluteZUM))
                        {
                            var offsetBordersCurrent = PolygonHelper.Offset(areasInset0[index],
                                (long)(-(_profile.Profile.Inset0EWUM / 2 - _profile.Profile.SelfSupportDistanceUM)), 10, false);
                            tasks.AddRange(first.GetTasksForMarkSegmentsAsOverhangInsetXP(offsetBordersCurrent, token));
                        }
                    }
                }

                if (last.LayerEntity.HasFlag(LayerEntity.Infill))
                    index = last.AbsoluteZUM;
                else
                    index = -1;
            }

            // Blocks the calling thread until every marking task finishes; task failures surface
            // as AggregateException.
            Task.WaitAll(tasks.ToArray());
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateInsetXPFirstPartAsync(GenerationService generationData, CancellationToken token = default)
        {
            var tasks = new List<Task>();
            foreach (var macroLayer in _macroLayers)
            {
                var t = Task.Run(() => GenerateInsetXPFirstPart(macroLayer), token);
                tasks.Add(t);
            }

            await Task.WhenAll(tasks);
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateInsetXPSecondPartAsync(GenerationService generationData, CancellationToken token = default)
        {
            var tasks = new List<Task>();
            foreach (var macroLayer in _macroLayers)
            {
                var t = Task.Run(() => GenerateInsetXPSecondPart(macroLayer), token);
                tasks.Add(t);
            }

            await Task.WhenAll(tasks);
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateSIAAsync(GenerationService generationData, CancellationToken token = default)
        {
            // A bitwise OR of the two counts is positive when either is positive, for example top
            // 0 and bottom 3 gives 3; a negative count makes the result negative and skips SIA.
            if ((_profile.Profile.InfillSTopLayerCount | _profile.Profile.InfillSBottomLayerCount) > 0)
            {
                // Adjoining reads the SIA list built by the first step, and merging reads the
                // adjoined result.
                await GenerateSIA(token);
                await AdjoinSIATopBottom(token);
                await MergeSIA(token);
            }

            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        private async Task GenerateSIA(CancellationToken token = default)
        {
            var tasks = new List<Task<EntityFillerHelper.SIAAreasByMacroLayersFP>>();
            var topLayerCount = _profile.Profile.InfillSTopLayerCount;
            var bottomLayerCount = _profile.Profile.InfillSBottomLayerCount;
            for (int i = 0; i < _macroLayers.Count; i++)
            {
                // Copies the loop variable, because a lambda that captures i would see its later
                // values.
                var index = i;
                var t = Task.Run(() =>
                    _enFHelper.SummOfInSegmentsAreasMacroLayer(_microLayers, index, topLayerCount,
                        bottomLayerCount), token);
                tasks.Add(t);
            }

            var res = await Task.WhenAll(tasks);

            // Sorted by the MacroLayerIndex the helper returns, so SIA[i] lines up with
            // _macroLayers[i].
            SIA = res.ToList().OrderBy(x => x.MacroLayerIndex).Select(x => x.SIA).ToList();

            if (_profile.Profile.InfillPSolidDoThinLayersOnTop)
                foreach (var layer in SIA)
                {
                    // The entry gets a clone of Tops, so it does not share polygon lists with SIA;
                    // its Tops and Sums point to the same clone, and a null SIA entry gives null
                    // for both.
                    var tops = layer?.Tops is null ? null : PolygonHelper.Clone(layer.Tops);
                    SIASpecial.Add(new SIAreas
                    {
                        Tops = tops,
                        Sums = tops
                    });
                }
        }

        [ExcludeFromCodeCoverage]
        private async Task AdjoinSIATopBottom(CancellationToken token = default)
        {
            var tasks = new List<Task>();
            for (int i = 0; i < SIA.Count; i++)
            {
                var index = i;
                var t = Task.Run(() => AdjoinSIALayer(index), token);
                tasks.Add(t);
            }

            // The special adjoin pass starts only after every regular adjoin task has finished.
            Task.WaitAll(tasks.ToArray());

            if (_profile.Profile.InfillPSolidDoThinLayersOnTop)
            {
                tasks.Clear();
                for (int i = 0; i < SIA.Count; i++)
                {
                    var index = i;
                    var t = Task.Run(() => AdjoinSIASpecialLayer(index), token);
                    tasks.Add(t);
                }

                Task.WaitAll(tasks.ToArray());
            }
        }

        [ExcludeFromCodeCoverage]
        private async Task MergeSIA(CancellationToken token = default)
        {
            var tasks = new List<Task>();
            for (int i = 0; i < SIA.Count; i++)
            {
                var index = i;
                var t = Task.Run(() => GenerateMicroInLayer(index), token);
                tasks.Add(t);
            }

            await Task.WhenAll(tasks);
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateInsetXFAsync(GenerationService generationData, CancellationToken token = default)
        {
            var tasks = new List<Task>();
            foreach (var macroLayer in _macroLayers)
            {
                // No token is passed, so these tasks are started even after cancellation.
                var t = Task.Run(() => GenerateInsetXF(macroLayer));
                tasks.Add(t);
            }

            await Task.WhenAll(tasks);
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateSolidInfillBelowFiberAsync(GenerationService generationData, CancellationToken token = default)
        {
            var tasks = new List<Task>();
            // Computed once before the tasks start and shared by all of them.
            var areaMap = _enFHelper.SumAreaOcupies(_macroLayers);
            for (int i = 0; i < _macroLayers.Count; i++)
            {
                var index = i;
                var t = Task.Run(() => GenerateSolidInfillBelowFiber(index, areaMap), token);
                tasks.Add(t);
            }

            await Task.WhenAll(tasks);
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateSolidInfillAsync(
            Dictionary<int, List<List<List<IntPoint>>>> areasInset0,
            GenerationService generationData,
            CancellationToken token = default)
        {
            foreach (var macroLayer in _macroLayers)
            {
                // Single throws unless exactly one group belongs to each macro layer.
                var microLayGroup = _microLayGroups.Single(x => BelongsToMacroLayer(x, macroLayer));
                // The solid infill mask is applied to every regular layer of the group before the
                // solid infill areas.
                microLayGroup?.OfType<MicroLayerRegular>().ToList().ForEach(x => ApplySolidInfillMask(x, macroLayer));
                microLayGroup?.OfType<MicroLayerRegular>().ToList().ForEach(x => ApplySolidInfillAreas(x, macroLayer));
            }

            var tasks = new List<Task>();
            int index = -1;
            foreach (var microLayGroup in _microLayGroups)
            {
                // These are the LayerIndex of the group's first Infill layer and first Solid
                // layer, or -1 when there is none.
                var aboveIndex = microLayGroup.FirstOrDefault(x => x.LayerEntity.HasFlag(LayerEntity.Infill))?.LayerIndex ?? -1;
                var belowIndex = microLayGroup.FirstOrDefault(x => x.LayerEntity.HasFlag(LayerEntity.Solid))?.LayerIndex ?? -1;

                foreach (var layer in microLayGroup)
                {
                    if (layer.LayerEntity.HasFlag(LayerEntity.Solid)
                        || (layer.LayerEntity.HasFlag(LayerEntity.Infill)
                            && layer.SessionSet.Profile.InfillPSolidDoThinLayersOnTop))
                    {
                        // index holds the Z of the last layer flagged both Infill and Solid. It
                        // carries across group boundaries and is never reset.
                        var areas = areasInset0.ContainsKey(index) ? areasInset0[index] : null;
                        var t = Task.Run(() => GenerateSolidInfillInLayer(layer, areas, aboveIndex, belowIndex), token);
                        tasks.Add(t);
                    }

                    if (layer.LayerEntity.HasFlag(LayerEntity.Infill) && layer.LayerEntity.HasFlag(LayerEntity.Solid))
                        index = layer.AbsoluteZUM;
                }
            }

            Task.WaitAll(tasks.ToArray());
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task GenerateInfillAsync(GenerationService generationData, CancellationToken token = default)
        {
            foreach (var macroLayer in _macroLayers)
            {
                // Unlike the solid infill stage, a macro layer without a matching group is skipped
                // here instead of throwing.
                var microLayGroup = _microLayGroups.FirstOrDefault(x => BelongsToMacroLayer(x, macroLayer));
                microLayGroup?.OfType<MicroLayerRegular>().ToList().ForEach(x => ApplyInfillFromMacro(x, macroLayer));
            }

            var tasks = new List<Task>();
            // Infill is generated for every micro layer, whatever its flags.
            foreach (var layer in MicroLayers)
            {
                var t = Task.Run(() => GenerateLayerInfill(layer), token);
                tasks.Add(t);
            }

            await Task.WhenAll(tasks);
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task MergeClosePlasticInsetsAsync(GenerationService generationData, CancellationToken token = default)
        {
            var tasks = new List<Task>();
            foreach (var macroLayer in _macroLayers)
            {
                // Only macro layers flagged Plastic have close insets merged.
                if (macroLayer.LayerEntity.HasFlag(LayerEntity.Plastic))
                {
                    var t = Task.Run(() => MergeClosePlasticInsets(macroLayer), token);
                    tasks.Add(t);
                }
            }

            await Task.WhenAll(tasks);
            generationData.IncrementTick();
        }

        [ExcludeFromCodeCoverage]
        public async Task AddGapsToSIAAsync(CancellationToken token = default)
        {
            var tasks = new List<Task>();
            foreach (var macroLayer in _macroLayers)
            {
                var t = Task.Run(() => AddGapsToMacroLayer(macroLayer), token);
                tasks.Add(t);
            }

            await Task.WhenAll(tasks);
        }

        [ExcludeFromCodeCoverage]
        public void FillMicroFromMacro()
        {
            foreach (var layer in _microLayGroups)
            {
                // Throws InvalidCastException if a group's last element is not a MicroLayerMacro.
                var macroLayer = (MicroLayerMacro)layer.Last();

                var micLayers = layer.OfType<MicroLayerRegular>().ToList();

                // Each regular layer takes its mask from the macro layer's SipS entry selected by
                // its own FromM.
                micLayers.ForEach(x => x.SetMask(macroLayer.SipS[x.FromM]));
            }
        }

        /// <summary>
        /// Runs once for each macro layer index after the SIA lists are built. It stores the summed
        /// SIA and, when thin top layers are enabled, the special sums on the macro layer, then
        /// removes both from AreaRes.
        /// </summary>
        private void GenerateMicroInLayer(int index)
        {
            var macroLayer = _macroLayers[index];
            var sip = SIA[index].Sums;
            var thinLayersOnTop = _profile.Profile.InfillPSolidDoThinLayersOnTop;
            // A null sum leaves the macro layer unchanged.
            if (sip == null)
                return;

            macroLayer.SIA = sip;
            // SIASpecial is read only when thin top layers are on; GenerateSIA filled it in that
            // case, and short-circuiting avoids an out-of-range index when it is off.
            if (thinLayersOnTop && SIASpecial[index] != null)
            {
                if (SIASpecial[index].Sums?.Any() == true)
                {
                    macroLayer.SIAForMicro = SIASpecial[index].Sums;
                }
            }

            // SIA is removed first and SIAForMicro second. If SIAForMicro was not set in this
            // call, the macro layer's existing value is used.
            var areaAfterInsetInfill = PolygonHelper.Difference(macroLayer.AreaRes, macroLayer.SIA, 10, true, false);
            areaAfterInsetInfill = PolygonHelper.Difference(
                areaAfterInsetInfill,
                macroLayer.SIAForMicro,
                10,
                true,
                false);

            macroLayer.ChangeAreaRes(areaAfterInsetInfill);
        }

        /// <summary>
        /// Bottoms is never set or read in this class; Tops and Sums carry the SIA polygons.
        /// </summary>
        public class SIAreas
        {
            public List<List<List<IntPoint>>> Bottoms { get; set; }
            public List<List<List<IntPoint>>> Tops { get; set; }
            public List<List<List<IntPoint>>> Sums { get; set; }
        }
    }
}
