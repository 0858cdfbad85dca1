/*
 * Declares the enums for overhang, tree node, contact and node status kinds. It builds
 * over-support areas by running one worker per layer group in parallel over a shared context, then
 * sorts the results by a per-result Z key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
  /// <summary>
  /// The values are distinct powers of two, so several overhang kinds can be combined in one value
  /// and tested with masks.
  /// </summary>
  [Flags]
  public enum OverhangType
  {
    Normal = 1,
    Cantilever = 2,
    SharpTail = 4,
    SharpTailLowest = 8,
    Small = 16,
    BigFlat = 32,
    ThinPlate = 64
  }

  public enum TreeNodeType
  {
    eCircle = 0,
    eSquare = 1,
    ePolygon = 2,
    /// <summary>
    /// Several names share a value (ePolygon and Normal, Branch and eBranch, Root and GroundBase),
    /// so they compare equal and formatting may show either name.
    /// </summary>
    Normal = 2,
    Branch = 3,
    Root = 4,
    Contact = 5,
    Merged = 6,
    eBranch = Branch,
    GroundBase = Root,
    eLine = 7,
    eColid = 8,
    MainStem = 9
  }

  public enum SupportContactType
  {
    Corner = 0,
    Contour = 1,
    Inner = 2,
    Enforced = 3,
    Interface = 4,
    OuterPerimeter = 5,
    ToBuildplate = 6,
    SharpTail = 7,
    Safety = 8
  }

  public enum NodeStatus
  {
    Active = 0,
    Inactive = 1,
    Merged = 2,
    Pruned = 3,
    Invalid = 4,
    Pending = 5,
    Completed = 6
  }

  private struct IndexPair
  {
    public int First;

    public int Second;
  }

  public static async Task<List<(List<SupportLayerData> SupportLayerDatas, SupportMacroLayerAreas macroLayerAreas)>>
    GenerateOverSupport(Dictionary<SupportLayerData, SupportMicroLayerAreas> overSupportAreas,
      List<List<SupportLayerData>> supportLayerDatas, SessionSet? extOrderProfile, CancellationToken cancellationToken)
  {
    SupportBuildContext context = new SupportBuildContext();
    context.AreasByLayer = overSupportAreas;
    context.LayerGroups = supportLayerDatas;
    if (!context.AreasByLayer.TrueAny() || !context.LayerGroups.TrueAny())
    {
      return new List<(List<SupportLayerData> SupportLayerDatas, SupportMacroLayerAreas macroLayerAreas)>();
    }

    // extOrderProfile must not be null once both inputs are non-empty. Both flags are set before
    // any worker starts.
    context.FirstPass = extOrderProfile!.Profile.GenerateSupportTopInterface;
    context.SecondPass = extOrderProfile!.Profile.GenerateSupportBottomInterface;
    List<Task<(List<SupportLayerData>, SupportMacroLayerAreas)>> list =
      new List<Task<(List<SupportLayerData>, SupportMacroLayerAreas)>>();
    for (int i = 0; i < context.LayerGroups.Count; i++)
    {
      LayerGroupWorker worker = new LayerGroupWorker();
      worker.Input = context;
      worker.GroupIndex = i;
      // Every worker gets the same context and only its own group index. The token stops a task
      // only if it is cancelled before the task starts.
      list.Add(Task.Run<(List<SupportLayerData>, SupportMacroLayerAreas)>(worker.BuildUnitedArea, cancellationToken));
    }

    // Sorting after WhenAll makes the output order independent of which task finished first.
    return (await Task.WhenAll(list)).OrderBy(DelegateCache.Instance.GetLastAbsoluteZ).ToList();
  }
}
