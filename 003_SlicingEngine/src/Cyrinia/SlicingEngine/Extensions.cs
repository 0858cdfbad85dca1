/*
 * Attaches each mask mesh to the micro-layer stack as expanded polygon islands. The mesh is sliced
 * at the heights of slice-flagged layers and layer 0. Each slice's contours are split into islands
 * and grown by the profile's outer and hole expansions. The results go onto first and macro
 * layers. Regular layers are buffered and receive the polygons of the next macro layer, so the
 * loop depends on the collection's enumeration order.
 */
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.Services;
using Cyrinia.Slicer;

namespace Cyrinia.SlicingEngine
{
    public static class Extensions
    {
        public static void SetMaskLayers(this IReadOnlyCollection<MicroLayerBase> microLayers, Dictionary<ITriangleMask, (List<LayerData> LayerData, SessionSet SessionSet)> masks, GenerationService generationData)
        {
            // Nothing is done when TrueAny reports false for the mask dictionary.
            if (masks.TrueAny() == false)
                return;

            // Only slice-flagged layers and layer 0 are sliced; regular layers reuse contours
            // taken at these heights.
            var sliceZs = microLayers.Where(x => x.LayerEntity.HasFlag(LayerEntity.Slice) || x.LayerIndex == 0).Select(x => x.AbsoluteZUM).ToList();

            foreach (var mask in masks)
            {
                // Profile values are scaled by 1000 and truncated to whole micrometres, e.g. 0.25
                // becomes 250.
                var dilateUm = (int)(((ProfileTotal)mask.Value.SessionSet.Profile).OuterContourExpansion * 1000d);
                var holeUm = (int)(((ProfileTotal)mask.Value.SessionSet.Profile).HolesExpansion * 1000d);

                var modelResult = SlicerHelper.SliceModel(mask.Key, sliceZs, generationData);
                var regularLayers = new List<MicroLayerBase>();
                Type? previousLayerType = null;

                foreach (var microLayer in microLayers)
                {
                    // Above the mask's top, the loop stops only straight after a first or macro
                    // layer; after regular layers it keeps going so the next macro can hand its
                    // polygons to them.
                    if (mask.Key.BoxMax.Z < microLayer.AbsoluteZUM)
                    {
                        if (previousLayerType == typeof(MicroLayerMacro))
                            break;

                        if (previousLayerType == typeof(MicroLayerFirst))
                            break;
                    }

                    // First throws if no LayerData entry matches this macro index and sub-layer
                    // index.
                    var layerData = mask.Value.LayerData.First(x => x.Index == microLayer.MacroLayerIndex && x.SliceIndex == microLayer.SubLayerIndex);
                    var layerEntity = layerData.LayerEntity;

                    if (microLayer is MicroLayerFirst)
                    {
                        var polygonList = modelResult.First(x => x.Index == layerData.Index).PolygonList;
                        var polygons = PolygonHelper.ProcessIntoSeparateIsland(polygonList);

                        polygons = SlicerHelper.ProcessIslandExpansion(polygons, dilateUm, holeUm);

                        microLayer.AddMask(mask.Key.MaskRule.MaskType.Total, polygons, mask.Value.SessionSet, layerEntity, mask.Key.Priority);
                    }
                    else if (microLayer is MicroLayerMacro)
                    {
                        var polygonList = modelResult.First(x => x.Index == layerData.Index).PolygonList;
                        var polygons = PolygonHelper.ProcessIntoSeparateIsland(polygonList);

                        polygons = SlicerHelper.ProcessIslandExpansion(polygons, dilateUm, holeUm);

                        microLayer.AddMask(mask.Key.MaskRule.MaskType.Total, polygons, mask.Value.SessionSet, layerEntity, mask.Key.Priority);

                        // Buffered regular layers get this macro's polygons but keep their own
                        // LayerEntity.
                        regularLayers.ForEach(x => x.AddMask(mask.Key.MaskRule.MaskType.Total, polygons, mask.Value.SessionSet, x.LayerEntity, mask.Key.Priority));

                        regularLayers.Clear();
                    }
                    else if (microLayer is MicroLayerRegular)
                    {
                        regularLayers.Add(microLayer);
                    }

                    // This is the exact runtime type, so subclasses of the first or macro layer
                    // types do not match the checks above.
                    previousLayerType = microLayer.GetType();
                }
            }
        }

    }
}
