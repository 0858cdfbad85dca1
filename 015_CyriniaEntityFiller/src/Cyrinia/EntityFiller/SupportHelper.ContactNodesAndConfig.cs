/*
 * Decides where tree-support contact nodes go and prepares data for later support stages. It
 * spreads sample points evenly along overhang outlines and hole outlines, and filters ready-made
 * contour points to those lying well inside an island. In both cases it hands each chosen point to
 * a caller-supplied pointGenerator delegate, which creates the node. It also turns session profile
 * settings into a TreeSupportConfig, computes node counts and a fitted orientation angle, and
 * fills an AvoidanceCache by running one AvoidanceWorker in parallel over the layers.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using static Cyrinia.EntityFiller.SupportHelper;

namespace Cyrinia.EntityFiller;

public static partial class SupportHelper
{
    #region

    /// <summary>
    /// Samples each outer and hole contour at equal fractions of its perimeter and offers every
    /// sample to pointGenerator; the nodes it creates are not returned here.
    /// </summary>
    private static void SpreadPointsAlongContourOptimized(OverhangRegion overhangRegion,
        List<List<IntPoint>> islandContour,
        Func<IntPoint, List<List<IntPoint>>, double, bool, bool, SupportNode?> pointGenerator,
        double radiusMM,
        TreeSupportConfig config,
        bool forceTip)
    {
        // A missing region or shape produces no points.
        if (overhangRegion?.Shape is null)
            return;

        var effectiveContours = new List<List<IntPoint>>();

        foreach (var contour in overhangRegion.Shape)
        {
            // Contours with fewer than three vertices enclose no area and are skipped.
            if (contour is not null && contour.Count is >= 3)
            {
                effectiveContours.Add(contour);
            }
        }

        // Hole contours are added after the outer ones, so points are also spread along the edges
        // of holes.
        if (overhangRegion.Holes is not null && overhangRegion.Holes.Any())
        {
            foreach (var holeGroup in overhangRegion.Holes)
            {
                if (holeGroup is not null && holeGroup.Any())
                {
                    foreach (var contour in holeGroup)
                    {
                        if (contour is not null && contour.Count is >= 3)
                        {
                            effectiveContours.Add(contour);
                        }
                    }
                }
            }
        }

        // If no usable contour remains, nothing is sampled.
        if (effectiveContours.Count is 0)
        {
            return;
        }

        // 计算实际间距
        var minSpacingMicrons = GeometryUtils.MMToMicrons(config.PointSpreadMM);
        var spreadCount = 0;

        int contourIndex = 0;

        while (contourIndex < effectiveContours.Count)
        {
            var contour = effectiveContours[contourIndex];
            var contourLength = GeometryUtils.CalculatePerimeterUM(contour);
            // Zero-length contours are skipped, which also keeps the division below from dividing
            // by zero.
            if (contourLength <= 0)
            {
                contourIndex++;
                continue;
            }

            // The spacing becomes a fraction of the perimeter. For example, 2000 µm spacing on a
            // 10000 µm contour gives 0.2, so samples fall at fractions 0, 0.2, 0.4 and so on while
            // below 1.0. If the spacing exceeds the perimeter, only the start point is sampled.
            var distanceRatio = (double)minSpacingMicrons / contourLength;
            var currentDistance = 0.0;
            var currentCount = 0;

            while (currentDistance < 1.0)
            {
                // The fraction is turned back into a length in mm because InterpolateOnContour
                // takes mm; the long cast truncates to whole microns.
                var distanceMM = GeometryUtils.MicronsToMM((long)(currentDistance * contourLength));
                var spreadPoint = GeometryUtils.InterpolateOnContour(contour, distanceMM);
                var currentPoint = new IntPoint(spreadPoint.X, spreadPoint.Y, 0);

                // A null result means the generator rejected this point, and sampling simply
                // continues.
                var node = pointGenerator(currentPoint, islandContour, radiusMM, false, forceTip);
                if (node is not null)
                {
                    currentCount++;
                    spreadCount++;
                }

                currentDistance += distanceRatio;
            }

            contourIndex++;
        }
    }

    /// <summary>
    /// Keeps only those contourPoints that lie at least minSpacingMicrons inside the island, offers
    /// each to pointGenerator and tags the created nodes as circles.
    /// </summary>
    private static void CreateContactNodes(OverhangRegion overhangRegion,
        List<List<IntPoint>> islandContour,
        List<IntPoint> contourPoints,
        Func<IntPoint, List<List<IntPoint>>, double, bool, bool, SupportNode?> pointGenerator,
        double radiusMM,
        long minSpacingMicrons,
        bool forceTip)
    {
        // Without a bounding box there is nothing to test against, so no nodes are made.
        var bbox = GeometryUtils.GetBoundingBox3(islandContour);
        if (bbox is null)
            return;

        // 创建内缩的包围盒用于宽松的边界检查
        var safeBbox = new BoundingBox(
            new IntPoint(bbox.Min.X + minSpacingMicrons, bbox.Min.Y + minSpacingMicrons, 0),
            new IntPoint(bbox.Max.X - minSpacingMicrons, bbox.Max.Y - minSpacingMicrons, 0)
        );

        // A negative offset shrinks the island by the spacing. An island narrower than about twice
        // the spacing can vanish, and then no point qualifies.
        var insetIsland = GeometryUtils.OffsetIsland(islandContour, -minSpacingMicrons, true);
        if (insetIsland is null || insetIsland.Count is 0)
            return;

        var spreadCount = 0;

        foreach (var currentPoint in contourPoints)
        {
            // The cheap box test runs before the point-in-polygon test on the inset island.
            if (!safeBbox.Contains(currentPoint))
                continue;

            if (!GeometryUtils.IsPointInIsland(currentPoint, insetIsland))
                continue;

            // This counts every point that passed both tests, even when the generator then returns
            // null.
            spreadCount++;
            var node = pointGenerator(currentPoint, islandContour, radiusMM, false, forceTip);
            if (node is not null)
            {
                // Only nodes created by this method are marked eCircle.
                node.Type = TreeNodeType.eCircle;
            }
        }
    }
    #endregion

    #region  配置转换

    // 辅助：Session → TreeSupportConfig
    private static TreeSupportConfig CreateTreeSupportConfig(SessionSet sessionSet)
    {
        // With internal support turned off, supports are limited to the build plate.
        var isIslandOnly = !sessionSet.Profile.GenerateInternalSupport;
        var isStrong = sessionSet.Profile.CurrentTreeSupportStyle is TreeSupportStyle.Strong;
        var isSlim = sessionSet.Profile.CurrentTreeSupportStyle is TreeSupportStyle.Slim;
        double layerH = sessionSet.Profile.MacroLayerHeight; // 默认层高
        int thickRatio = sessionSet.Profile.SupportThickRatioToMacro; // 薄为2：1，常规为1：1，粗壮为3：2
        // The support layer height is the macro layer height divided by the ratio, for example 0.2
        // / 2 = 0.1 mm, and is used as LayerHeight.
        double thickHeightMM = layerH / thickRatio;

        bool generateSupport = sessionSet.Profile.GenerateSupport;// 基础开关
        bool supportTopInterface = sessionSet.Profile.GenerateSupportTopInterface;// 顶部界面层开关
        int topInterfaceLayers = sessionSet.Profile.SupportTopInterfaceLayerCount;    // 顶层界面层数
        int bottomInterfaceLayers = sessionSet.Profile.SupportBottomInterfaceLayerCount; // 底部界面层数

        double XYspacingMM = sessionSet.Profile.SupportXYDistance;    // XY方向距离

        bool supportDoAirgaps = sessionSet.Profile.SupportDoAirgaps; // 启用空隙设计
        int supportAirGapTop = sessionSet.Profile.SupportAirGapTop; // 设置顶部空隙层数

        //时间计算相关属性
        double supportEWUM = sessionSet.Profile.SupportEWUMRegular / 1000.0;    // 支撑层单位时间挤出量 (mm³/s)
        // The first-layer and interface rates are scaled here like the regular rate, but only the
        // regular rate goes into the config.
        double supportEWUM_FL = sessionSet.Profile.SupportEWUMFL / 1000.0;    // 支撑层首层单位时间挤出量 (mm³/s)
        double supportEWUM_IN = sessionSet.Profile.SupportEWUMInterface / 1000.0;    // 接口层单位时间挤出量 (mm³/s)

        // 树状支撑参数
        double explicitBranchDiameterMM = sessionSet.Profile.TreeSupportBranchDiameter / 2.0;
        double diameterAngleDegree = sessionSet.Profile.TreeSupportBranchDiameterAngle;

        double supportPointSpreadMM = sessionSet.Profile.TreeSupportBranchDistance;
        // The same branch angle is used for both SupportAngleDegree and BranchAngleDegree.
        double supportSpreadAngle = sessionSet.Profile.TreeSupportBranchAngle;

        double supportSubSpreadDianceMM = sessionSet.Profile.SupportExpansion;

        // Apart from the profile-derived values, every field below is a fixed constant.
        return new TreeSupportConfig
        {
            SupportDoAirgaps = supportDoAirgaps,
            SupportAirGapTop = supportAirGapTop,
            GenerateSupport = generateSupport,
            GenerateSupportTopInterface = supportTopInterface,

            IsStrong = isStrong,
            IsSlim = isSlim,

            LayerHeight = thickHeightMM,
            SupportExtrusionWidth = supportEWUM,

            SupportAngleDegree = supportSpreadAngle,
            BranchAngleDegree = supportSpreadAngle,
            WallCount = 1,
            BaseRadiusMM = explicitBranchDiameterMM,
            MinBranchRadiusMM = .25,
            TipRadiusMM = .25,
            ContactRadiusMM = 0.8,
            BranchRadius = explicitBranchDiameterMM,

            RadiusSampleResolution = .2,
            RadiusSampleResolutionMM = .2,
            PointSpreadMM = supportPointSpreadMM,
            MaxBridgeLengthMM = 10,
            SupportXYDistanceMM = XYspacingMM,
            SupportExpansionMM = supportSubSpreadDianceMM,
            AvoidDistance = XYspacingMM,
            SupportTopDistance = 0.2,
            SupportBottomDistance = 0.2,
            InterfaceTopLayers = topInterfaceLayers,
            InterfaceBottomLayers = bottomInterfaceLayers,
            MaxMoveDistance = 0.1,

            TipLayers = 10,
            DiameterAngleScaleFactor = Math.Tan(diameterAngleDegree * Math.PI / 180.0),

            ForceTipToRoof = false,
            SolubleSupportInterface = false,
            IsBuildOnBuildplateOnly = isIslandOnly,
            UseIndependentSupportLayerHeight = false,
            SupportLayerHeightMM = 0.1,

            EnableOptimization = true,
            EnableMerging = true,
            EnablePruning = true,
            EnableSmoothing = true,
            SmoothingIterations = 2,

            EnablePolygonSupport = true,
            SupportDensity = 0.15,
            SupportFillPattern = SupportFillPattern.Rectilinear,
            MinSupportArea = 1.0,
            MaxSupportArea = 1000.0,
            MaxNodesPerLayerForCircle = 200,

            MaxBranchAngleDegree = 60.0,
            MinBranchDistanceMM = 5.0,
            BranchMergeDistanceMM = 2.0,

            ParallelThreadCount = 0,
            EnableParallel = true,
            CacheSizeLimit = 100,
            EnablePreComputation = true,
            ChunkSize = 1000
        };
    }
    #endregion

    #region 树形支撑

    // ---------- 计算节点统计与角度 ----------
    private static void ComputeContactStatistics(ContactPointsResult contactResult)
    {
        // Nodes from all layers are flattened into one list, both for the count and for the line
        // fit.
        var allNodes = contactResult.NodesByLayer.Values.SelectMany(l => l).ToList();
        contactResult.TotalNodes = allNodes.Count;
        // The average is only set when there is at least one layer, which avoids dividing by zero.
        if (contactResult.NodesByLayer.Any())
            contactResult.AverageNodesPerLayer = (double)contactResult.TotalNodes / contactResult.NodesByLayer.Count;

        // A fitted direction needs at least two nodes.
        if (allNodes.Count <= 1) return;

        double sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
        foreach (var node in allNodes)
        {
            double px = GeometryUtils.MicronsToMM(node.Position.X);
            double py = GeometryUtils.MicronsToMM(node.Position.Y);
            sumX += px;
            sumY += py;
            sumXY += px * py;
            sumXX += px * px;
        }
        int n = allNodes.Count;
        // Gives the angle in radians of the least-squares line through the node positions in mm.
        // For nodes at (0,0) and (1,1): n=2 and Σxy=Σx=Σy=Σxx=1, so atan2(2−1, 2−1) = π/4. Atan2
        // keeps a defined result when the X spread is zero.
        contactResult.NodesAngle = Math.Atan2(n * sumXY - sumX * sumY, n * sumXX - sumX * sumX);
    }

    /// <summary>
    /// Groups the radii of valid contact nodes by layer index, then precomputes avoidance data for
    /// each layer and radius set in parallel through one shared AvoidanceWorker.
    /// </summary>
    private static void BuildAvoidanceCache(
        AvoidanceCache cache,
            List<List<SupportNode>?> contactNodes,
            List<SupportLayerData> layers,
            TreeSupportConfig config)
    {
        var worker = new AvoidanceWorker();
        worker.Cache = cache;
        worker.Layers = layers;
        worker.Config = config;

        var requiredRadii = new HashSet<double>();
        var precomputationTasks = new Dictionary<int, HashSet<double>>();

        // 生成预计算任务
        var lastLayerIndex = contactNodes.Count - 1;
        for (int i = lastLayerIndex; i >= 0; i--)
        {
            // Layers without contact nodes get no task.
            if (contactNodes[i] is null || contactNodes[i].Count is 0)
                continue;

            var layerRadii = new HashSet<double>();
            foreach (var node in contactNodes[i])
            {
                if (node is null || node.Valid is false)
                    continue;

                // Radii are keyed through cache.CeilRadius, and the set collapses nodes that share
                // a key into one entry per layer.
                var radiusKey = cache.CeilRadius(node.Radius);
                layerRadii.Add(radiusKey);
                requiredRadii.Add(radiusKey);
            }

            if (layerRadii.Count > 0)
            {
                // Only layers with at least one valid node become tasks, keyed by layer index.
                precomputationTasks[i] = layerRadii;
            }
        }

        // The one worker is shared by every parallel call, so its counters and lock are set before
        // the loop starts.
        worker.NodeCounter = 0;
        worker.Counter = 0;
        worker.Lock = new object();

        var sw = Stopwatch.StartNew();

        // 并行预计算
        var options = new ParallelOptions
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount
        };
        // Each call receives one layer index together with its radius set, and parallelism is
        // capped at the processor count.
        Parallel.ForEach(precomputationTasks, options, worker.ProcessHeights);
        sw.Stop();
    }
    #endregion

}
