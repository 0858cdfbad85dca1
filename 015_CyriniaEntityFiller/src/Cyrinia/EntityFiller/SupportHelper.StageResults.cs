/*
 * Holds the results of three support-node stages as nested result classes inside the static
 * helper, each carrying per-layer node lists plus success and error state. ContactPointsResult
 * keeps its state in private fields behind simple properties and flattens its layers on demand.
 * DropNodesResult is a mutable bag of counters and phase timings set by its producer, from which
 * it derives ratios and rates and renders a text report, a one-line summary and a consistency
 * check. SmoothNodesResult keeps counts, an average movement distance and elapsed time in private
 * fields and exposes success and error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑辅助工具类，提供支撑生成过程中需要的各种工具方法。
    /// </summary>
    public static partial class SupportHelper
    {
        /// <summary>
        /// 联系点计算结果类，包含支撑节点生成过程中的所有相关数据
        /// </summary>
        public partial class ContactPointsResult
        {
            /// <summary>
            /// Per-layer node lists keyed by layer index; it starts as an empty dictionary, not
            /// null.
            /// </summary>
            private Dictionary<int, List<SupportNode>> nodesByLayer = new();

            /// <summary>
            /// A contact-point result starts out successful and must be set to false explicitly on
            /// failure, the opposite of DropNodesResult, whose Success defaults to false.
            /// </summary>
            private bool success = true;

            /// <summary>
            /// 节点生成角度
            /// </summary>
            public double NodesAngle
            {
                // Plain pass-through to the backing field, with no range check on the angle.
                get => nodesAngle;
                set => nodesAngle = value;
            }

            /// <summary>
            /// 是否成功
            /// </summary>
            public bool Success
            {
                // Plain pass-through to the success field; setting it does not touch the error
                // message.
                get => success;
                set => success = value;
            }

            /// <summary>
            /// 错误信息
            /// </summary>
            public string? ErrorMessage
            {
                // Plain pass-through; a failed result may still carry a null message.
                get => errorMessage;
                set => errorMessage = value;
            }

            /// <summary>
            /// 获取所有节点的扁平化列表
            /// </summary>
            public List<SupportNode> AllNodes => NodesByLayer.Values.SelectMany(a => a).ToList();
        }

        /// <summary>
        /// 下落节点算法结果类
        /// </summary>
        public partial class DropNodesResult
        {
            /// <summary>
            /// 处理是否成功
            /// </summary>
            public bool Success { get; set; } = false;

            /// <summary>
            /// 错误信息（如果失败）
            /// </summary>
            public string? ErrorMessage { get; set; }

            /// <summary>
            /// 处理耗时
            /// </summary>
            public TimeSpan ProcessingTime { get; set; }

            /// <summary>
            /// 处理耗时（毫秒）
            /// </summary>
            public long ProcessingTimeMs => (long)ProcessingTime.TotalMilliseconds;

            /// <summary>
            /// 处理后的节点集合（扁平化列表）
            /// </summary>
            public List<SupportNode> AllNodes { get; set; } = new();

            /// <summary>
            /// 按层分组的节点集合
            /// </summary>
            public Dictionary<int, List<SupportNode>> NodesByLayer { get; set; } = new();

            /// <summary>
            /// 原始节点总数
            /// </summary>
            public int OriginalNodeCount { get; set; }

            /// <summary>
            /// 处理后节点总数
            /// </summary>
            public int FinalNodeCount { get; set; }

            /// <summary>
            /// 总节点数
            /// </summary>
            public int TotalNodes { get; set; } = 0;

            /// <summary>
            /// 修剪的分支数
            /// </summary>
            public int PrunedBranches { get; set; } = 0;

            /// <summary>
            /// 处理的层数
            /// </summary>
            public int TotalLayers { get; set; } = 0;

            /// <summary>
            /// 节点减少百分比
            /// </summary>
            public float ReductionPercentage { get; set; } = 0;

            /// <summary>
            /// 缓存命中次数
            /// </summary>
            public int CacheHitCount { get; set; } = 0;

            /// <summary>
            /// 缓存未命中次数
            /// </summary>
            public int CacheMissCount { get; set; } = 0;

            /// <summary>
            /// 缓存命中率
            /// </summary>
            public double CacheHitRate => CacheHitCount + CacheMissCount > 0
                ? (double)CacheHitCount / (CacheHitCount + CacheMissCount) * 100
                : 0;

            /// <summary>
            /// 有效节点数量（经过筛选的节点数）
            /// </summary>
            public int ValidNodeCount => AllNodes?.Count(a => a.Valid) ?? 0;

            /// <summary>
            /// 无效节点数量（被过滤掉的节点数）
            /// </summary>
            public int InvalidNodeCount => AllNodes?.Count(a => !a.Valid) ?? 0;

            /// <summary>
            /// 支撑层数（有节点的层数）
            /// </summary>
            public int LayersWithNodes => NodesByLayer?.Count ?? 0;

            /// <summary>
            /// 平均每层支撑数量
            /// </summary>
            public double AverageNodesPerLayer => LayersWithNodes > 0
                ? (double)FinalNodeCount / LayersWithNodes
                : 0;

            /// <summary>
            /// 内存使用量估算（字节）
            /// </summary>
            public long MemoryUsageBytes { get; set; } = 0;

            /// <summary>
            /// 内存使用量估算（MB）
            /// </summary>
            public double MemoryUsageMB => MemoryUsageBytes / (1024.0 * 1024.0);

            /// <summary>
            /// 预计算耗时
            /// </summary>
            public TimeSpan PreCalculationTime { get; set; } = TimeSpan.Zero;

            /// <summary>
            /// 节点合并耗时
            /// </summary>
            public TimeSpan MergePhaseTime { get; set; } = TimeSpan.Zero;

            /// <summary>
            /// 节点移动耗时
            /// </summary>
            public TimeSpan MovePhaseTime { get; set; } = TimeSpan.Zero;

            /// <summary>
            /// 分支修剪耗时
            /// </summary>
            public TimeSpan PrunePhaseTime { get; set; } = TimeSpan.Zero;

            /// <summary>
            /// 压缩比率（最终节点数/原始节点数）
            /// </summary>
            public double CompressionRatio => OriginalNodeCount > 0
                ? (double)FinalNodeCount / OriginalNodeCount
                : 0;

            /// <summary>
            /// 性能效率评分（节点数/毫秒）
            /// </summary>
            public double EfficiencyScore => ProcessingTime.TotalMilliseconds > 0
                ? FinalNodeCount / ProcessingTime.TotalMilliseconds
                : 0;

            /// <summary>
            /// 获取详细的处理报告
            /// </summary>
            /// <returns>格式化的处理报告</returns>
            public string GetDetailedReport()
            {
                // Builds the report in fixed sections: status, basic counts, layers, timings,
                // cache and memory; every derived value is recomputed from the current properties
                // at this point.
                var report = new StringBuilder();
                report.AppendLine("=== 节点处理报告 ===");
                report.AppendLine($"状态: {(Success ? "成功" : "失败")}");
                // The error line is written only when the result failed and a non-empty message
                // exists, so a successful result never shows a stale message.
                if (!Success && !string.IsNullOrEmpty(ErrorMessage))
                {
                    report.AppendLine($"错误信息: {ErrorMessage}");
                }
                report.AppendLine();

                report.AppendLine("--- 基本统计 ---");
                report.AppendLine($"原始节点数: {OriginalNodeCount}");
                report.AppendLine($"最终节点数: {FinalNodeCount}");
                report.AppendLine($"总节点数: {TotalNodes}");
                report.AppendLine($"修剪的分支数: {PrunedBranches}");
                // ReductionPercentage is already a percentage, so it is printed with F2 and a
                // literal percent sign; for example, 37.5 prints as "37.50%".
                report.AppendLine($"节点减少比例: {ReductionPercentage:F2}%");
                // CompressionRatio is a fraction, and the P2 format multiplies by 100; for
                // example, 25 final nodes from 100 original gives 0.25, printed as "25.00 %" or
                // similar, depending on culture.
                report.AppendLine($"节点压缩率: {CompressionRatio:P2}");
                report.AppendLine();

                report.AppendLine("--- 层级统计 ---");
                report.AppendLine($"处理层数: {TotalLayers}");
                // LayersWithNodes is the number of dictionary keys, so a layer whose list is empty
                // still counts.
                report.AppendLine($"支撑层数: {LayersWithNodes}");
                // FinalNodeCount divided by the key count; for example, 10 nodes over 4 layers
                // prints "2.5", and zero layers prints "0.0".
                report.AppendLine($"平均每层节点数: {AverageNodesPerLayer:F1}");
                report.AppendLine();

                report.AppendLine("--- 性能分析 ---");
                // ProcessingTimeMs truncates toward zero; for example, 12.9 ms shows as 12, while
                // the phase times below are rounded by F0.
                report.AppendLine($"处理时间: {ProcessingTimeMs} 毫秒");
                report.AppendLine($"预计算时间: {PreCalculationTime.TotalMilliseconds:F0} 毫秒");
                report.AppendLine($"节点合并时间: {MergePhaseTime.TotalMilliseconds:F0} 毫秒");
                report.AppendLine($"节点移动时间: {MovePhaseTime.TotalMilliseconds:F0} 毫秒");
                report.AppendLine($"分枝修剪时间: {PrunePhaseTime.TotalMilliseconds:F0} 毫秒");
                report.AppendLine($"效率评分: {EfficiencyScore:F2} 节点/秒");
                report.AppendLine();

                report.AppendLine("--- 缓存统计 ---");
                report.AppendLine($"缓存命中次数: {CacheHitCount}");
                report.AppendLine($"缓存未命中次数: {CacheMissCount}");
                // CacheHitRate is already scaled to 0–100; for example, 3 hits and 1 miss give
                // 75.0, and no lookups at all give 0 instead of dividing by zero.
                report.AppendLine($"缓存命中率: {CacheHitRate:F1}%");
                report.AppendLine();

                report.AppendLine("--- 资源使用 ---");
                // MemoryUsageBytes divided by 1,048,576; for example, 3,145,728 bytes shows as
                // 3.00 MB.
                report.AppendLine($"内存使用估算: {MemoryUsageMB:F2} MB");

                return report.ToString();
            }

            /// <summary>
            /// 获取简化的处理摘要
            /// </summary>
            /// <returns>处理摘要</returns>
            public string GetSummary()
            {
                // A one-line form of the same figures, using one decimal place for the percentages
                // and whole milliseconds for the time.
                return $"节点: {OriginalNodeCount} -> {FinalNodeCount}, 减少: {ReductionPercentage:F1}%, 耗时: {ProcessingTimeMs}ms, 缓存命中率: {CacheHitRate:F1}%";
            }

            /// <summary>
            /// 验证处理结果的有效性
            /// </summary>
            /// <returns>验证是否通过</returns>
            public bool ValidateResult()
            {
                // Checks that the independently settable AllNodes, NodesByLayer and FinalNodeCount
                // agree with one another; the producer must fill all three before calling this.
                try
                {
                    // 检查基本数据完整性
                    if (AllNodes == null || NodesByLayer == null)
                        return false;

                    // 检查节点数一致性
                    if (NodesByLayer.Values.Sum(a => a.Count) != AllNodes.Count)
                        return false;

                    // FinalNodeCount must equal the number of nodes flagged Valid, not the size of
                    // the list; invalid nodes may stay in AllNodes.
                    if (AllNodes.Count(a => a.Valid == true) != FinalNodeCount)
                        return false;

                    // 检查层级索引的正确性
                    foreach (var kvp in NodesByLayer)
                    {
                        // Each node must sit under the key matching its own LayerIndex; one node
                        // filed under the wrong layer fails the whole check.
                        foreach (var node in kvp.Value)
                        {
                            if (node.LayerIndex != kvp.Key)
                                return false;
                        }
                    }

                    // Passing these checks does not prove that AllNodes and the layer lists hold
                    // the same node objects; only their totals are compared.
                    return true;
                }
                catch
                {
                    // Any exception during the checks, such as a null entry inside a list, is
                    // reported as a failed validation rather than thrown.
                    return false;
                }
            }
        }

        /// <summary>
        /// 节点平滑结果类
        /// </summary>
        public partial class SmoothNodesResult
        {
            /// <summary>
            /// Starts false, the default for bool, so a smoothing result counts as failed until it
            /// is marked successful.
            /// </summary>
            private bool success;
            private string? errorMessage;
            private Dictionary<int, List<SupportNode>> nodesByLayer;
            private int originalNodeCount;
            /// <summary>
            /// Node counts before and after smoothing, kept separately from the per-layer lists.
            /// </summary>
            private int smoothedNodeCount;
            private int nodesWithExtraWall;
            private int totalBranchesProcessed;
            /// <summary>
            /// Average movement distance across nodes, stored as given; its unit is not fixed here.
            /// </summary>
            private double averageMovementDistance;
            /// <summary>
            /// Wall-clock duration of the smoothing pass.
            /// </summary>
            private TimeSpan elapsed;

            /// <summary>
            /// 处理是否成功
            /// </summary>
            public bool Success
            {
                // Plain pass-through to the private flag.
                get => success;
                set => success = value;
            }

            /// <summary>
            /// 错误信息（如果失败）
            /// </summary>
            public string? ErrorMessage
            {
                // Plain pass-through; the message is independent of Success.
                get => errorMessage;
                set => errorMessage = value;
            }
        }
    }
}
