/*
 * Describes one print layer: its per-model layers, three support island groups, brim, skirt and
 * segment polygon sets, plus its absolute Z and indices. The support groups are read as read-only
 * collections and are changed through the Set methods, which take lists.
 */
using System.Collections.Generic;
using System.Threading;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct.PrintLayerFirst;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.Services;

namespace Cyrinia.LayersStruct.PrintLayer
{
    public interface IPrintLayer
    {
        List<IModelPrintLayer> Models { get; }
        IReadOnlyCollection<ISupportIsland> SupportThick { get; }
        IReadOnlyCollection<ISupportIsland> SupportThin { get; }
        IReadOnlyCollection<ISupportIsland> SupportInterface { get; }

        void SetSupportThin(List<ISupportIsland> thins);
        void SetSupportThick(List<ISupportIsland> thicks);
        void SetSupportInterfaces(List<ISupportIsland> interfaces);
        long AbsoluteZUM { get; }
        bool IsLayerEntityMacro { get; }
        int MacroLayerIndex { get; }
        int LayerIndex { get; }
        IModelBrim ModelBrim { get; set; }
        IModelSkirt ModelSkirt { get; set; }
        List<List<Segment>> WTPrintPolygons { get; }
        List<List<Segment>> WTPrintPolygonsBrim { get; }

        /// <summary>
        /// The last point is passed by ref, so Prepare can update the position the caller holds for
        /// the next layer's work.
        /// </summary>
        void Prepare(IPPBlocksCollectionBuilder collectionBuilder, ref IntPoint lastPointRef, CancellationToken cancellationToken = default);

        /// <summary>
        /// The builder is passed by ref here. isEmptyLayer, generationData and token all have
        /// defaults, so a caller may pass only the builder.
        /// </summary>
        void GenerateBlocksToCollection(ref IPPBlocksCollectionBuilder collectionBuilder, bool isEmptyLayer = false, GenerationService generationData = null, CancellationToken token = default);

        bool IsEmpty();

        bool HasReinforcedInsets();

        bool HasReinforcedInfills();
    }
}
