/*
 * Adapts the static SupportHelper routines to the ISupportHelperWrapper interface, so callers work
 * through an instance rather than static calls. The two asynchronous methods pass their arguments
 * straight through: one turns microlayers and their groups into a dictionary of two polygon sets
 * per microlayer, and the other takes such a dictionary with the groups and returns, for each
 * group, a group polygon set plus its per-microlayer entries. The island-content methods also pass
 * SupportHelper the inset and infill helpers given to the constructor, so the same two helpers
 * serve every island filled through this instance.
 */
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;


namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Code coverage measurement skips this class; its members hold no logic beyond forwarding
    /// calls.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public  class SupportHelperWrapper : ISupportHelperWrapper
    {
        /// <summary>
        /// Assigned once in the constructor and readonly afterwards, so every island-content call
        /// on this instance uses the same helper objects.
        /// </summary>
        public  readonly Aura.Engine.Util.GeometryBasics.InsetPlasticHelper _InsetPlasticHelper;
        public readonly Aura.Engine.Util.GeometryBasics.InfillHelper.InfillHelperPlastic _InfillHelperWrapper;
        public SupportHelperWrapper(
        Aura.Engine.Util.GeometryBasics.InsetPlasticHelper insetPlasticHelper,
        Aura.Engine.Util.GeometryBasics.InfillHelper.InfillHelperPlastic infillHelperWrapper)
        {
            _InsetPlasticHelper = insetPlasticHelper;
            _InfillHelperWrapper = infillHelperWrapper;
        }
        public Task<Dictionary<SupportLayerData,
            (List<List<List<IntPoint>>>,
            List<List<List<IntPoint>>>
            )>> GenerateSupportAreasAsync(List<SupportLayerData> microlayers,
            List<List<SupportLayerData>> microLayerGroups,
            SessionSet sessionSet,
            CancellationToken token)
        {
          // The argument order is rearranged here, because SupportHelper takes the token before
          // the microlayer groups.
          return  SupportHelper.FillAllAreaSupportsAsync(microlayers, sessionSet, token, microLayerGroups);

        }
        public Task<Dictionary<List<SupportLayerData>, (List<List<List<IntPoint>>> groupAreasAfter, Dictionary<SupportLayerData, (List<List<List<IntPoint>>> AreasAfter, List<List<List<IntPoint>>> SupportAreas)> SupportAreasByMicrolayers)>> ProcessMacrolayersSupportAreasAsync(Dictionary<SupportLayerData, (List<List<List<IntPoint>>> AreasAfter, List<List<List<IntPoint>>> supportAreas)> microlayersSupportArea, List<List<SupportLayerData>> microLayersGroup, CancellationToken token)
        {
            return SupportHelper.ProcessMacrolayersSupportAreasAsync(microlayersSupportArea, microLayersGroup, token);
        }

        public Cyrinia.EntityFiller.SupportHelper.SupportIslandContent GenerateSupportIslandContent(SessionSet sessionSet, List<List<IntPoint>> supportIsland, bool isInterface, int layerIndex)
        {
            // The stored helpers are added to the call here, so callers of the interface never
            // have to supply them.
            return SupportHelper.GenerateSupportIslandContent(sessionSet, supportIsland, isInterface, _InsetPlasticHelper, _InfillHelperWrapper, layerIndex);
        }

        public Cyrinia.EntityFiller.SupportHelper.SupportIslandContent GenerateFLSupportIslandContent(SessionSet sessionSet, List<List<IntPoint>> supportIsland, int layerIndex)
        {
            // Works like the method above, but has no isInterface flag to forward.
            return SupportHelper.GenerateFLSupportIslandContent(sessionSet, supportIsland, _InsetPlasticHelper, _InfillHelperWrapper, layerIndex);
        }
    }
}
