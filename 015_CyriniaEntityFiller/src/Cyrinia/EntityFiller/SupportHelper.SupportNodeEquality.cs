/*
 * Gives support nodes their copy, equality and debug-text behaviour. CopyFrom moves one node's
 * state onto another, making new containers for the area, overhang and custom data. Equals and
 * GetHashCode compare or hash the same six fields: layer, distance to top, position, radius, type
 * and print height. GetDetailedInfo and ToString build Chinese-labelled text from that same state,
 * for multi-line and one-line output.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;
using System.Collections.Concurrent;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public partial class SupportNode : ICloneable, IEquatable<SupportNode>
        {
            static SupportNode()
            {
                // Shared defaults start here before any node is built; the id counter starting at
                // zero means ids are handed out from a known base.
                defaultWeight = 1d;
                NoParent = null;
                idCounter = 0;
            }

            /// <summary>
            /// Copies values onto this existing node. Id and the Parents, Children and
            /// MergedNeighbors links are not touched, so a copy keeps its own identity and tree
            /// links.
            /// </summary>
            private void CopyFrom(SupportNode other)
            {
                Position = other.Position;
                Movement = other.Movement;
                MergePosition = other.MergePosition;
                SkinDirection = other.SkinDirection;
                Radius = other.Radius;
                MaxMoveDistance = other.MaxMoveDistance;
                LayerIndex = other.LayerIndex;
                DistanceToTop = other.DistanceToTop;
                DistanceToTopMM = other.DistanceToTopMM;
                PrintZ = other.PrintZ;
                Height = other.Height;
                Distance = other.Distance;
                SupportRoofLayersBelow = other.SupportRoofLayersBelow;
                ToBuildplate = other.ToBuildplate;
                Type = other.Type;

                // A null or empty source area leaves this node's current SupportArea unchanged
                // rather than clearing it.
                if (other.SupportArea != null && !other.SupportArea.IsEmpty())
                    SupportArea = new ExPolygon(other.SupportArea);
                // Rebuilds every overhang point as a new IntPoint with Z forced to 0, so the copy
                // shares no lists with the source and drops any Z values.
                if (other.Overhang != null)
                    Overhang = other.Overhang.Select(l => l.Select(p => new IntPoint(p.X, p.Y, 0)).ToList()).ToList();
                OriginArea = other.OriginArea;
                Valid = other.Valid;
                IsProcessed = other.IsProcessed;
                IsCorner = other.IsCorner;
                NeedExtraWall = other.NeedExtraWall;
                IsSharpTail = other.IsSharpTail;
                Status = other.Status;
                Visited = other.Visited;
                Priority = other.Priority;
                Weight = other.Weight;
                Tag = other.Tag;
                Fading = other.Fading;
                // The dictionary is new but its values are the same object references; an empty or
                // null source leaves CustomData as it was.
                if (other.CustomData != null && other.CustomData.Count > 0)
                    CustomData = new Dictionary<string, object>(other.CustomData);
            }

            /// <summary>
            /// Only checks identity: a separate node with identical fields still counts as
            /// different here, even when Equals returns true.
            /// </summary>
            private bool IsDifferentFrom(SupportNode other)
            {
                return !ReferenceEquals(other, this);
            }

            /// <summary>
            /// Radius and PrintZ match within 1e-6. For example, radii 0.5 and 0.5000005 compare
            /// equal, while 0.5 and 0.501 do not. DistanceToTop, Position, Type and LayerIndex must
            /// match exactly.
            /// </summary>
            public bool Equals(SupportNode other)
            {
                if (other == null) return false;
                if (ReferenceEquals(this, other)) return true;
                return DistanceToTop == other.DistanceToTop
                    && Position.Equals(other.Position)
                    && Math.Abs(Radius - other.Radius) < 1e-6
                    && Type == other.Type
                    && LayerIndex == other.LayerIndex
                    && Math.Abs(PrintZ - other.PrintZ) < 1e-6;
            }

            /// <summary>
            /// Any object that is not a SupportNode becomes null through the cast, so Equals
            /// returns false.
            /// </summary>
            public override bool Equals(object obj) => Equals(obj as SupportNode);

            public override int GetHashCode()
            {
                // unchecked lets the multiply-and-add wrap around on overflow instead of throwing.
                unchecked
                {
                    // The seed is 17, and each field folds in as hash*23 plus its own hash, so the
                    // order of fields changes the result.
                    int hash = 17;
                    hash = hash * 23 + DistanceToTop.GetHashCode();
                    hash = hash * 23 + Position.GetHashCode();
                    hash = hash * 23 + Radius.GetHashCode();
                    hash = hash * 23 + Type.GetHashCode();
                    hash = hash * 23 + LayerIndex.GetHashCode();
                    hash = hash * 23 + PrintZ.GetHashCode();
                    return hash;
                }
            }
            public string GetDetailedInfo()
            {
                // Position is stored in microns and shown in mm to three decimals. The area,
                // overhang, tag and custom-data lines are added only when that data is present.
                var info = new System.Text.StringBuilder();
                info.AppendLine("支撑节点详情");
                info.AppendLine($"节点: {Id}");
                info.AppendLine($"  位置: ({GeometryUtils.MicronsToMM(Position.X):F3}, {GeometryUtils.MicronsToMM(Position.Y):F3})mm");
                info.AppendLine($"  层索引: {LayerIndex}, 打印高度: {PrintZ:F3}mm");
                info.AppendLine($"  顶部距离: {DistanceToTop}层 ({DistanceToTopMM:F3}mm)");
                info.AppendLine($"  半径: {Radius:F3}mm");
                info.AppendLine($"  最大移动距离: {MaxMoveDistance:F3}mm");
                info.AppendLine($"  类型: {Type}, 状态: {Status}");
                info.AppendLine($"  有效: {Valid}, 淡出: {Fading}, 已处理: {IsProcessed}");
                info.AppendLine($"  父节点数: {Parents.Count}, 子节点数: {Children.Count}");
                info.AppendLine($"  合并邻居数: {MergedNeighbors.Count}");
                info.AppendLine($"  是否到达底板: {ToBuildplate}");
                if (SupportArea != null && !SupportArea.IsEmpty())
                {
                    info.AppendLine($"  支撑区域: {SupportArea.contour.Count}个点, 面积{SupportAreaSize:F3}mm²");
                }
                if (Overhang != null)
                {
                    info.AppendLine($"  悬垂区域: {Overhang.Count}个多边形, 面积{OriginArea:F3}");
                }
                if (!string.IsNullOrEmpty(Tag))
                {
                    info.AppendLine($"  标签: {Tag}");
                }
                if (CustomData != null && CustomData.Count > 0)
                {
                    info.AppendLine($"  自定义数据: {CustomData.Count}项");
                }
                return info.ToString();
            }

            public override string ToString()
            {
                // Any type other than eLine or ePolygon falls through to the third, mixed label.
                string typeStr = Type == TreeNodeType.eLine ? "线" : (Type == TreeNodeType.ePolygon ? "多边形" : "混合");
                // An invalid node shows the ghost label no matter what Fading is. Fading is
                // consulted only for valid nodes.
                string stateStr = Valid ? (Fading ? "淡出" : "实体") : "幽灵";
                // Any status value not listed here gets the same text as Pending.
                string statusStr = Status switch
                {
                    NodeStatus.Active => "活跃",
                    NodeStatus.Inactive => "非活跃",
                    NodeStatus.Merged => "已合并",
                    NodeStatus.Pruned => "已修剪",
                    NodeStatus.Invalid => "无效",
                    NodeStatus.Pending => "等待处理",
                    NodeStatus.Completed => "实体",
                    _ => "等待处理"
                };
                return $"{typeStr} 节点 {Id} 层:{LayerIndex} 位置:({GeometryUtils.MicronsToMM(Position.X):F2},{GeometryUtils.MicronsToMM(Position.Y):F2}) 半径:{Radius:F2} 顶部距离:{DistanceToTop} {stateStr}{statusStr}";
            }
        }
    }
}
