using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayerFirst;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    // The steps GeneratePrintLayersAsync and GenerateLayerContoursAsync hand work to.
    public partial class SlicedModelsCollection
    {
        /// <summary>Puts the model print layers of one model into the print layers of the same height.</summary>
        private static void AddModelPrintLayers(Dictionary<long, IPrintLayer> layersByZ, Dictionary<int, List<IModelPrintLayer>> modelLayers)
        {
            foreach (var pair in modelLayers)
            {
                if (!layersByZ.TryGetValue(pair.Key, out var printLayer))
                    continue;

                lock (printLayer)
                {
                    printLayer.Models.AddRange(pair.Value);
                }
            }
        }

        private static bool IsSameLayer(IPrintLayer printLayer, SupportLayerData supportLayer)
        {
            return printLayer.AbsoluteZUM == supportLayer.AbsoluteZUM;
        }

        private static bool IsMicroLayerOfIndex(MicroLayerBase microLayer, int layerIndex)
        {
            return microLayer.LayerIndex == layerIndex;
        }

        private IModelBrim CreateModelBrim()
        {
            return _layerStructFactory.CreateModelBrim(_sessionSet, _sessionSet.Profile.FLThicknessUM);
        }

        private IModelSkirt CreateModelSkirt()
        {
            return _layerStructFactory.CreateModelSkirt(_sessionSet, _sessionSet.Profile.FLThicknessUM);
        }

        /// <summary>
        /// The islands of all models at one layer, with the islands grown by the outer offset and shrunk by the inner
        /// offset (the contours travel moves keep to or avoid).
        /// </summary>
        private MicroLayerContours GetLayerContours(int layerIndex, int layerZ, int outerOffset, int innerOffset)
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
                var microLayer = model.MicroLayers.FirstOrDefault(p => IsMicroLayerOfIndex(p, layerIndex));
                if (microLayer == null || !microLayer.AllArea.TrueAny())
                    continue;

                microLayerContour.Islands.AddRange(microLayer.AllArea);
                foreach (var contour in microLayer.AllArea)
                {
                    var expanded = PolygonHelper.ProcessIntoSeparateIsland(PolygonHelper.Offset(contour, outerOffset, 10, false));
                    if (expanded.Any())
                        microLayerContour.IslandsExpanded.AddRange(expanded);

                    var shrinked = PolygonHelper.ProcessIntoSeparateIsland(PolygonHelper.Offset(contour, -innerOffset, 10, false));
                    if (shrinked.Any())
                        microLayerContour.IslandsShrinked.AddRange(shrinked);
                }
            }

            return microLayerContour;
        }
    }
}
