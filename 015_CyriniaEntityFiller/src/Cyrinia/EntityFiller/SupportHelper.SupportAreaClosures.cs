/*
 * Holds the inputs for single units of support-generation work and forwards them to static
 * SupportHelper routines through one method per class, shaped to be called per item by a parallel
 * loop or a LINQ predicate. The caller fills each object's fields before calling its method; many
 * workers point at one shared context object holding the layer lists and settings. LayerProcessor
 * and OverhangDetectionContext are written for Parallel loops. LayerProcessor's counters are
 * shared across threads and changed only through Interlocked, and its results go into a concurrent
 * dictionary. ContactPointsBuilder prepares a ContactPointsState and runs that state's per-layer
 * work over every layer above the top-distance band.
 */
using Cyrinia.SettingsDB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;
using IntPoint = MSClipperLib.IntPoint;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    private sealed partial class ContactAreaBuilder
    {
      /// <summary>
      /// Gets the area to block by uniting the support blockers with the above-part area, or by
      /// using the above-part area alone when there are no blockers, which saves a union. The
      /// same-region area comes from micro layer Index + 1, so Index must be below the last micro
      /// layer. It passes false for the flag that BottomContactStep sets to true.
      /// </summary>
      internal (int, List<List<List<IntPoint>>>) BuildContactArea()
      {
        List<List<List<IntPoint>>> list1 = Context.MicroLayers[Index].Item1.SupportBlocker;
        if (list1.TrueAny())
          list1 = Aura.Engine.Util.GeometryBasics.PolygonHelper.UnionPoly(list1, Context.MicroLayers[Index].Item2.AbovePartArea, true);
        else
          list1 = Context.MicroLayers[Index].Item2.AbovePartArea;
        List<List<List<IntPoint>>> supportEnforcer = Context.MicroLayers[Index].Item1.SupportEnforcer;
        List<List<IntPoint>> sameRegionContactArea = SupportHelper.LayerAreaSelector(Context.MicroLayers[Index + 1].Item1);
        return SupportHelper.GenerateContactArea(Index, Context.MicroLayers[Index].Item2.SelfSupportedArea, sameRegionContactArea, list1, supportEnforcer, Context.StartIndex, Context.EndIndex, false, null);
      }
    }

    /// <summary>
    /// Works like ContactAreaBuilder, except that it reads micro layer LayerIndex while passing
    /// ContactIndex as the index given to GenerateContactArea, so the two can differ.
    /// </summary>
    private sealed class FallbackContactAreaBuilder
    {
      public int LayerIndex;
      public int ContactIndex;
      public MicroLayerState Context;

      internal (int, List<List<List<IntPoint>>>) BuildFallbackContactArea()
      {
        List<List<List<IntPoint>>> list1 = Context.MicroLayers[LayerIndex].Item1.SupportBlocker;
        if (list1.TrueAny())
          list1 = Aura.Engine.Util.GeometryBasics.PolygonHelper.UnionPoly(list1, Context.MicroLayers[LayerIndex].Item2.AbovePartArea, true);
        else
          list1 = Context.MicroLayers[LayerIndex].Item2.AbovePartArea;
        List<List<List<IntPoint>>> supportEnforcer = Context.MicroLayers[LayerIndex].Item1.SupportEnforcer;
        // LayerIndex + 1 must be a valid micro layer index, or the list access throws.
        List<List<IntPoint>> sameRegionContactArea = SupportHelper.LayerAreaSelector(Context.MicroLayers[LayerIndex + 1].Item1);
        return SupportHelper.GenerateContactArea(ContactIndex, Context.MicroLayers[LayerIndex].Item2.SelfSupportedArea, sameRegionContactArea, list1, supportEnforcer, Context.StartIndex, Context.EndIndex, false, null);
      }
    }

    private sealed class AreaFilter
    {
      public double MinArea;

      /// <summary>
      /// Measures only the outer contour, so holes do not reduce the area. The test is inclusive: a
      /// contour of area 4.0 passes when MinArea is 4.0.
      /// </summary>
      internal bool IsLargeEnough(Aura.Engine.Util.GeometryBasics.ExPolygon polygon)
      {
        return SupportHelper.GeometryUtils.CalculatePolygonArea(polygon.contour) >= MinArea;
      }
    }

    /// <summary>
    /// The state for one parallel pass over avoidance layers. ErrorCount, ProcessedCount and
    /// ReportedCount are shared by all iterations and are changed only with Interlocked. Results is
    /// keyed by layer data so that threads can write to it concurrently.
    /// </summary>
    private sealed class LayerProcessor
    {
      public List<SupportLayerData> Layers;
      public int ErrorCount;
      public long OffsetDelta;
      public int JoinType;
      public ConcurrentDictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> Results;
      public int ProcessedCount;
      public int ReportedCount;
      public int LayerTotal;
      public Action<double> ProgressCallback;

      /// <summary>
      /// Builds one layer's support area: the outer groups minus an offset of the united, filtered
      /// hole and island groups. It stores the area together with the un-offset avoid area.
      /// </summary>
      internal void ProcessLayer(KeyValuePair<int, AvoidanceLayer> kvp, ParallelLoopState loopState)
      {
        try
        {
          int layerIndex = kvp.Key;
          AvoidanceLayer avoidance = kvp.Value;
          // A key outside Layers, or a null layer entry, is counted as an error, and the layer
          // gets no entry in Results.
          if (layerIndex < 0 || layerIndex >= Layers.Count)
          {
            Interlocked.Increment(ref ErrorCount);
            return;
          }
          SupportLayerData layerData = Layers[layerIndex];
          if (layerData == null)
          {
            Interlocked.Increment(ref ErrorCount);
            return;
          }
          List<List<List<IntPoint>>> outerArea = new List<List<List<IntPoint>>>();
          // When there are no outer groups the support area stays empty, whatever the avoid area
          // holds.
          if (avoidance.OuterGroups != null && avoidance.OuterGroups.Any())
            outerArea = avoidance.OuterGroups;
          List<List<List<IntPoint>>> avoidArea = new List<List<List<IntPoint>>>();
          if (avoidance.HoleGroups != null && avoidance.HoleGroups.Any())
          {
            foreach (List<List<IntPoint>> group in avoidance.HoleGroups)
            {
              if (group == null || !group.Any())
                continue;
              // The filter delegate is stored in DelegateCache the first time it is used, so later
              // groups and layers reuse one instance.
              Func<List<IntPoint>, bool> filter = DelegateCache.PathAreaFilter;
              if (filter == null)
              {
                filter = DelegateCache.Instance.FilterHolePath;
                DelegateCache.PathAreaFilter = filter;
              }
              List<List<IntPoint>> filtered = group.Where(filter).ToList();
              // Only groups that keep at least one path after filtering are added, so avoidArea
              // never holds empty groups.
              if (filtered.Any())
                avoidArea.Add(filtered);
            }
          }
          // Island groups go into the same avoidArea list as hole groups, and are united with them
          // below.
          if (avoidance.IslandGroups != null && avoidance.IslandGroups.Any())
          {
            foreach (List<List<IntPoint>> group in avoidance.IslandGroups)
            {
              if (group == null || !group.Any())
                continue;
              Func<List<IntPoint>, bool> filter = DelegateCache.PathAreaFilterB;
              if (filter == null)
              {
                filter = DelegateCache.Instance.FilterIslandPath;
                DelegateCache.PathAreaFilterB = filter;
              }
              List<List<IntPoint>> filtered = group.Where(filter).ToList();
              if (filtered.Any())
                avoidArea.Add(filtered);
            }
          }
          List<List<List<IntPoint>>> unitedAvoidArea = new List<List<List<IntPoint>>>();
          if (avoidArea.Any())
            unitedAvoidArea = SupportHelper.UnionPolygonGroups(avoidArea);
          List<List<List<IntPoint>>> offsetAvoidArea = new List<List<List<IntPoint>>>();
          // Offsets the united avoid area by OffsetDelta with the given JoinType. An empty area
          // skips the call and stays empty.
          if (unitedAvoidArea.Any())
            offsetAvoidArea = Aura.Engine.Util.GeometryBasics.PolygonHelper.Offset(unitedAvoidArea, OffsetDelta, JoinType, false);
          List<List<List<IntPoint>>> supportArea = outerArea;
          // With either side empty, no difference is taken and supportArea is the same list object
          // as avoidance.OuterGroups.
          if (outerArea.Any() && offsetAvoidArea.Any())
            supportArea = Aura.Engine.Util.GeometryBasics.PolygonHelper.Difference2(supportArea, offsetAvoidArea, true);
          Results[layerData] = (supportArea, unitedAvoidArea);
          Interlocked.Increment(ref ProcessedCount);
          // Progress is reported on every fifth completed layer and on the last one, scaled into
          // 0.9 to 0.95. For example, with LayerTotal 20 and reported 10 it is 0.9 + 0.05 * 10 /
          // 20 = 0.925. The callback can run on any worker thread.
          int reported = Interlocked.Increment(ref ReportedCount);
          if (reported % 5 == 0 || reported == LayerTotal)
          {
            double progress = 0.9 + 0.05 * reported / LayerTotal;
            ProgressCallback?.Invoke(progress);
          }
        }
        catch (Exception)
        {
          // Any exception is counted and swallowed, and the layer is left without a result.
          Interlocked.Increment(ref ErrorCount);
        }
      }
    }

    private sealed class BottomContactContext
    {
      public List<(SupportLayerData, SupportMicroLayerAreas)> MicroLayers;
      public int LayerCount;
    }

    private sealed class BottomContactStep
    {
      public int LayerIndex;
      public int MicroIndex;
      public BottomContactContext Input;

      /// <summary>
      /// Bottom variant: the same-region area comes from micro layer MicroIndex - 1, so MicroIndex
      /// must be at least 1. It passes no blockers or enforcers, LayerCount and 0 as the range
      /// bounds, true for the flag, and the whole support area as the last argument.
      /// </summary>
      internal (int, List<List<List<IntPoint>>>) BuildMicroContactArea()
      {
        return SupportHelper.GenerateContactArea(LayerIndex, Input.MicroLayers[MicroIndex].Item2.SelfSupportedArea, SupportHelper.LayerAreaSelector(Input.MicroLayers[MicroIndex - 1].Item1), null, null, Input.LayerCount, 0, true, Input.MicroLayers[MicroIndex].Item2.WholeSupportArea);
      }
    }

    private sealed class AreaWorkContext
    {
      public List<(SupportLayerData, SupportMicroLayerAreas)> MicroLayers;
      public int AirGapTop;
      public int AirGapBottom;
    }

    private sealed class IslandWorkItem
    {
      public int LayerIndex;
      public AreaWorkContext Input;

      internal (int, List<List<List<IntPoint>>>) TrimSupportArea()
      {
        // Trims one layer's support using the shared micro-layer list and the top and bottom air
        // gaps.
        return SupportHelper.TrimSupports(LayerIndex, Input.MicroLayers, Input.AirGapTop, Input.AirGapBottom);
      }
    }

    private sealed class SupportBuildContext
    {
      public Dictionary<SupportLayerData, SupportMicroLayerAreas> AreasByLayer;
      public List<List<SupportLayerData>> LayerGroups;
      public bool FirstPass;
      public bool SecondPass;
    }

    private sealed class LayerGroupWorker
    {
      public int GroupIndex;
      public SupportBuildContext Input;

      internal (List<SupportLayerData>, SupportMacroLayerAreas) BuildUnitedArea()
      {
        // Unites the contact areas of one layer group, selected by GroupIndex, passing null for
        // the third argument.
        return SupportHelper.GenerateUnitedContactArea(Input.AreasByLayer, Input.LayerGroups[GroupIndex], null, Input.FirstPass, Input.SecondPass);
      }
    }

    private sealed class IslandBuildContext
    {
      public List<(List<SupportLayerData>, SupportMacroLayerAreas)> MacroLayers;
      public int LayerCount;
      public int Margin;
    }

    private sealed class InterfaceAreaBuilder
    {
      public int LayerIndex;
      public IslandBuildContext Input;

      internal (int, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>) BuildInterfaceArea()
      {
        // Produces the interface area for one layer index from the shared macro layers.
        return SupportHelper.GenerateInterfaceArea(LayerIndex, Input.MacroLayers, Input.LayerCount, Input.Margin);
      }
    }

    private sealed class LayerContext
    {
      public Dictionary<SupportLayerData, SupportMicroLayerAreas> AreasByLayer;
      public int Margin;
    }

    private sealed class LayerWorkItem
    {
      public (List<SupportLayerData>, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>) Areas;
      public LayerContext Input;
    }

    private sealed class LayerChunkItem
    {
      public SupportLayerData Layer;
      public LayerWorkItem State;

      internal (SupportLayerData, List<List<List<IntPoint>>>, List<List<List<IntPoint>>>) SplitLayerArea()
      {
        // The indexer throws if Layer has no entry in AreasByLayer.
        return SupportHelper.SplitSupportArea(Layer, State.Input.AreasByLayer[Layer], State.Areas.Item2, State.Areas.Item3, State.Input.Margin);
      }
    }

    private sealed class LayerMergeContext
    {
      public Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)> AreasByLayer;
      public List<List<SupportLayerData>> LayerGroups;
    }

    private sealed class LayerMergeJob
    {
      public int GroupIndex;
      public LayerMergeContext Input;

      /// <summary>
      /// Any exception turns into (null, null, null), so callers must check for nulls rather than
      /// catch.
      /// </summary>
      internal (List<SupportLayerData>, List<List<List<IntPoint>>>, Dictionary<SupportLayerData, (List<List<List<IntPoint>>>, List<List<List<IntPoint>>>)>) BuildThickArea()
      {
        try
        {
          return SupportHelper.GenerateThickSupportArea(Input.AreasByLayer, Input.LayerGroups[GroupIndex]);
        }
        catch (Exception)
        {
          return (null, null, null);
        }
      }
    }

    private sealed class OverhangDetectionInput
    {
      public List<SupportLayerData> Layers;
      public Cyrinia.SettingsDB.Models.SessionSet Session;
      public OverhangDetectionConfig Config;
      public CancellationToken CancelToken;
      public Action<int> ProgressCallback;
      public OverhangLayer[] Regions;

      /// <summary>
      /// Runs the whole overhang pass in one call, writing results into Regions and reporting
      /// through ProgressCallback.
      /// </summary>
      internal void RunOverhangDetection()
      {
        SupportHelper.ProcessOverhangLayers(Layers, Session, Regions, Config, CancelToken, ProgressCallback);
      }
    }

    private sealed class OverhangDetectionContext
    {
      public CancellationToken CancelToken;
      public List<SupportLayerData> Layers;
      public OverhangDetectionConfig Config;
      public OverhangLayer[] Regions;
      public Action<int> ProgressCallback;

      /// <summary>
      /// Handles one layer index. Each iteration writes only Regions[index], so iterations share no
      /// output slot.
      /// </summary>
      internal void ProcessOverhangLayer(int index, ParallelLoopState loopState)
      {
        // Once cancellation is requested, each iteration that starts calls Stop and skips its
        // work.
        if (CancelToken.IsCancellationRequested)
        {
          loopState.Stop();
          return;
        }
        SupportLayerData currentLayer = Layers[index];
        SupportLayerData previousLayer = index > 0 ? Layers[index - 1] : null;
        // Layer 0 has no previous layer, and layers with no extrudable outlines have nothing to
        // test. Both are skipped, but progress is still reported for them.
        if (previousLayer != null && currentLayer.ExtrudableOutlines.Count > 0)
        {
          long overhangLength = SupportHelper.ComputeOverhangLength(currentLayer, previousLayer, Config);
          SupportHelper.CollectOverhangRegions(currentLayer, previousLayer, Regions[index], overhangLength, Config, index);
        }
        // Reports the layer index, not a completed count, and under parallel execution the indices
        // arrive out of order.
        ProgressCallback?.Invoke(index);
      }
    }

    private sealed class CantileverContext
    {
      public SupportLayerData Layer;
      public double MinArea;

      /// <summary>
      /// Lets AnyPointSupported be used as a per-polygon predicate bound to one layer and area
      /// threshold.
      /// </summary>
      internal bool IsSupportedPolygon(List<List<IntPoint>> polygon)
      {
        return SupportHelper.AnyPointSupported(polygon, Layer, MinArea);
      }
    }

    private sealed class ContactPointsBuilder
    {
      public Cyrinia.SettingsDB.Models.SessionSet Session;
      public List<SupportLayerData> Layers;
      public CancellationToken CancelToken;
      public List<OverhangRegion> OverhangRegions;

      /// <summary>
      /// Clears the collision cache, builds the tree configuration, samples interior collision
      /// points, then computes nodes per layer in parallel and adds statistics.
      /// </summary>
      internal ContactPointsResult BuildContactPoints()
      {
        ContactPointsState state = new ContactPointsState();
        state.Context = this;
        SupportHelper.ClearCollisionCache();
        ContactPointsResult result = new ContactPointsResult();
        state.TreeConfig = SupportHelper.CreateTreeSupportConfig(Session);
        state.CollisionPoints = SupportHelper.SampleInteriorPoints(Layers, state.TreeConfig);
        state.NodesByLayer = new ConcurrentDictionary<int, List<SupportNode>>();
        state.LayerZ = Layers.Count > 0 ? SupportHelper.GeometryUtils.MicronsToMM(Layers[0].AbsoluteZUM) : 0d;
        // The number of layers covered by the top distance, plus one. For example, a top distance
        // of 0.2 mm with 0.1 mm layers gives ceil(2) + 1 = 3, so processing starts at layer 4.
        int topLayerCount = (int)Math.Ceiling(state.TreeConfig.SupportTopDistance / state.TreeConfig.SupportLayerHeightMM) + 1;
        // With too few layers for any to lie above that band, an empty node map is returned and no
        // statistics are computed.
        if (Layers.Count <= topLayerCount + 1)
        {
          result.NodesByLayer = new Dictionary<int, List<SupportNode>>();
          return result;
        }
        state.PendingLayers = new ConcurrentBag<int>();
        ParallelOptions parallelOptions = new ParallelOptions
        {
          CancellationToken = CancelToken,
          MaxDegreeOfParallelism = Environment.ProcessorCount
        };
        // The upper bound is exclusive, so the last layer processed is Layers.Count - 1.
        // Cancelling through the token makes Parallel.For throw OperationCanceledException.
        Parallel.For(topLayerCount + 1, Layers.Count, parallelOptions, new Action<int>(state.ProcessLayer));
        // Copies the concurrent map into a plain dictionary after all iterations have finished.
        result.NodesByLayer = new Dictionary<int, List<SupportNode>>(state.NodesByLayer);
        SupportHelper.ComputeContactStatistics(result);
        return result;
      }
    }

    private sealed partial class ContactPointsState
    {
      /// <summary>
      /// Z of the first layer in millimetres, or 0 when there are no layers.
      /// </summary>
      public double LayerZ;
      public List<IntPoint> CollisionPoints;
      public TreeSupportConfig TreeConfig;
      /// <summary>
      /// Filled concurrently by the parallel per-layer work, keyed by layer index.
      /// </summary>
      public ConcurrentDictionary<int, List<SupportNode>> NodesByLayer;
      public ConcurrentBag<int> PendingLayers;
      /// <summary>
      /// Back-reference that gives the per-layer work access to the builder's session, layers,
      /// token and overhang regions.
      /// </summary>
      public ContactPointsBuilder Context;
    }
}
