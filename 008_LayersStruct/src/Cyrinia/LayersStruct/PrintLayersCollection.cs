/*
 * Holds a list of macro layers, each containing print layers, and turns them into print blocks
 * through a shared collection builder. GenerateBlocksToCollection walks every print layer in macro
 * order, between a layer-count entry and start and end preparation entries, then advances the
 * generation tick once. PrepareAsync flattens all print layers and prepares them in parallel
 * batches on the thread pool against the same builder. The two reinforcement checks scan the same
 * flattened sequence.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Aura.Util.Extensions;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.SettingsDB.Models;


namespace Cyrinia.LayersStruct
{
    /// <summary>
    /// Коллекция слоев печати и связанный с ним функционал
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PrintLayersCollection : IPrintLayersCollection
    {
        private readonly List<PrintLayerMacro> _printLayersMacros;
        private readonly SessionSet _sessionSet;

        /// <summary>
        /// Макрослой печати с подслоями печати
        /// </summary>
        public List<PrintLayerMacro> PrintLayersMacros
        {
            get { return _printLayersMacros; }
        }

        /// <summary>
        /// The caller's list is stored by reference, so later changes to it are seen by this
        /// collection.
        /// </summary>
        public PrintLayersCollection(SessionSet sessionSet, List<PrintLayerMacro> printLayers)
        {
            _printLayersMacros = printLayers;
            _sessionSet = sessionSet;
        }

        /// <summary>
        /// Генерирует блоки и добавляет их в коллекцию
        /// </summary>
        public void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, GenerationService generationData, CancellationToken token = default(CancellationToken))
        {
            // The count covers print layers across all macros, not macros; macros holding 3 and 4
            // layers give 7.
            collectionBuilder.AddLayerCount(_printLayersMacros.Sum(p => p.PrintLayers.Count));
            collectionBuilder.AddStartPreparation();
            for (int m = 0; m < PrintLayersMacros.Count; m++)
            {
                // Cancellation is checked here once per macro; within a macro, only the layers'
                // own use of the token can stop work.
                token.ThrowIfCancellationRequested();

                for (int p = 0; p < PrintLayersMacros[m].PrintLayers.Count; ++p)
                {
                    IPrintLayer printLayer = PrintLayersMacros[m].PrintLayers[p];

                    // Both branches make the same call; the layer's emptiness is passed on as the
                    // boolean flag.
                    if (printLayer.IsEmpty())
                    {
                        printLayer.GenerateBlocksToCollection(ref collectionBuilder, true, null, token);
                    }
                    else
                    {
                        printLayer.GenerateBlocksToCollection(ref collectionBuilder, false, null, token);
                    }
                }
            }
            collectionBuilder.AddEndPreparation();
            // The tick advances once for the whole generation, not per layer.
            generationData.IncrementTick();
        }

        public async Task PrepareAsync(IPPBlocksCollectionBuilder collectionBuilder,
            GenerationService generationData = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            List<Task> tasks = new();
            List<IPrintLayer> printLayers = _printLayersMacros.SelectMany(p => p.PrintLayers).ToList();

            // Batch size is a tenth of the layer count, rounded down; 25 layers give size 2, so
            // twelve batches of 2 and a final batch of 1.
            var tasksCount = printLayers.Count / 10;

            for (var i = 0; i < printLayers.Count;)
            {
                // These bounds are declared inside the loop so each task captures its own range
                // rather than the changing loop counter.
                int min = i;
                int max = i + tasksCount;
                // Fewer than 10 layers makes the size zero, so all layers go into one batch; an
                // empty list creates no tasks.
                if (tasksCount == 0 || max > printLayers.Count)
                {
                    max = printLayers.Count;
                }

                var task = Task.Run(() =>
                {
                    // The last point is carried between consecutive layers within one batch only;
                    // each batch starts from a default point.
                    var lastPoint = new MSClipperLib.IntPoint();
                    for (int p = min; p < max; ++p)
                    {
                        printLayers[p].Prepare(collectionBuilder, ref lastPoint, cancellationToken);
                    }
                }, cancellationToken);

                tasks.Add(task);
                // Setting i to max always moves forward, because max exceeds i whenever the loop
                // runs.
                i = max;
            }

            await Task.WhenAll(tasks); //Асинхронно ждём, пока все блоки сгенерируются
            // The tick is skipped when no generation service is given.
            generationData?.IncrementTick();
        }

        /// <summary>
        /// Проверяет есть ли в каком-либо слое печати усиленные внутренние периметры
        /// </summary>
        public bool HasReinforcedInsets()
        {
            // True only when at least one print layer in any macro reports reinforced insets.
            return _printLayersMacros.TrueAny() &&
                   _printLayersMacros.SelectMany(p => p.PrintLayers).Count(p => p.HasReinforcedInsets()) > 0;
        }

        /// <summary>
        /// Проверяет есть ли в каком-либо слое печати усиленные заполнения
        /// </summary>
        public bool HasReinforcedInfills()
        {
            return _printLayersMacros.TrueAny() &&
                   _printLayersMacros.SelectMany(p => p.PrintLayers).Count(p => p.HasReinforcedInfills()) > 0;
        }
    }
}
