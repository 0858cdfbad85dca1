/*
 * Declares a sliced model that exposes its micro layers and produces print layers in two
 * asynchronous stages: GenerateInset0Async returns int-keyed areas, and GeneratePrintLayersAsync
 * takes a dictionary of that same type as its first argument.
 */
using System.Collections.Generic;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using MSClipperLib;
using System.Threading.Tasks;
using System.Threading;

namespace Cyrinia.EntityFiller;

public interface ISlicedModel {
  List<MicroLayerBase> MicroLayers { get; }
  /// <summary>
  /// The token defaults to an empty token, so callers may omit cancellation.
  /// </summary>
  Task<List<IModelPrintLayer>> GeneratePrintLayersAsync(Dictionary<int, List<List<List<IntPoint>>>> areasInset0, GenerationService generationData, CancellationToken token = default(CancellationToken));
  Task<Dictionary<int, List<List<List<IntPoint>>>>> GenerateInset0Async(GenerationService generationData, CancellationToken token = default(CancellationToken));
}
