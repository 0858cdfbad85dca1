/*
 * Declares the support-generation contract: areas are computed per micro layer, then regrouped by
 * micro-layer groups, and content is built for single support islands. The using aliases only
 * rename List types; AreasAfterG, AreasAfterGroup and SupportAreas are all
 * List<List<List<IntPoint>>>.
 */
using System.Collections.Generic;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller;
using Task = System.Threading.Tasks.Task;
using CancellationToken = System.Threading.CancellationToken;
using MicroLayers = List<SupportLayerData>;
using MicroLayerGroups = List<List<SupportLayerData>>;
using AreasAfterG = List<List<List<IntPoint>>>;
using AreasAfterGroup
  = List<List<List<IntPoint>>>;
using SupportAreas = List<List<List<IntPoint>>>;

public interface ISupportHelperWrapper {
  System.Threading.Tasks.Task<Dictionary<SupportLayerData, (AreasAfterG AreasAfter, SupportAreas SupportAreas)>>
    GenerateSupportAreasAsync(MicroLayers microlayers, MicroLayerGroups microLayerGroupss,
      SessionSet sessionSet, CancellationToken token);
  /// <summary>
  /// The first parameter has the same dictionary type that GenerateSupportAreasAsync returns, so
  /// that output can be passed straight in. The result keys each micro-layer list to its group
  /// areas plus a per-layer dictionary of the same shape as the input.
  /// </summary>
  System.Threading.Tasks.Task<Dictionary<MicroLayers, (AreasAfterGroup
    groupAreasAfter,
    Dictionary<SupportLayerData, 
    (AreasAfterG AreasAfter, SupportAreas SupportAreas)>
    SupportAreasByMicrolayers)>>
    ProcessMacrolayersSupportAreasAsync(
      Dictionary<SupportLayerData, (AreasAfterG AreasAfter, SupportAreas supportAreas)> microlayersSupportArea,
      MicroLayerGroups microLayersGroup, CancellationToken token);
  SupportHelper.SupportIslandContent GenerateSupportIslandContent(SessionSet sessionSet,
    List<List<IntPoint>> supportIsland, bool isInterface, int layerIndex);
  /// <summary>
  /// Unlike GenerateSupportIslandContent, this variant takes no isInterface flag.
  /// </summary>
  SupportHelper.SupportIslandContent GenerateFLSupportIslandContent(SessionSet sessionSet,
    List<List<IntPoint>> supportIsland, int layerIndex);
}
