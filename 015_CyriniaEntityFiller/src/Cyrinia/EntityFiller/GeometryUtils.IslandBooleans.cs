/*
 * Wraps MSClipperLib boolean operations (difference, intersection, union) on integer polygon sets,
 * and adds polygon simplification, angle conversion and expolygon offsetting. Each boolean method
 * skips null paths and paths with fewer than three points, loads the rest into a fresh Clipper as
 * subject or clip, and runs with nonzero fill on both sets. Under that fill, overlapping paths
 * merge, and a hole only counts when it is wound opposite to its outer path. The nested-list
 * overloads flatten every inner list into one clip set. SimplifyIslands calls SimplifyIsland once
 * per island, and both OffsetEx overloads funnel into OffsetExRaw, which gathers all results into
 * one shared list.
 */
using System;
using System.Collections.Generic;
using NLog;
using System.Numerics;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            /// <summary>
            /// 对多边形集合进行带岛屿的布尔减法运算（subject - clip）。
            /// 支持正负面循环和最终过滤规则，确保几何和拓扑完整性，并符合打印支撑逻辑。
            /// </summary>
            /// <param name="subject">主体多边形（目标集合）。</param>
            /// <param name="clip">从主体中减去的多边形（裁剪集合）。</param>
            /// <returns>返回主体中不包含裁剪多边形的区域集合。</returns>
            public static List<List<IntPoint>> DifferenceIslands(List<List<IntPoint>> subject, List<List<IntPoint>> clip)
            {
                // 检查输入参数是否为空或无效
                if (subject == null || subject.Count == 0)
                {
                    // An empty subject has nothing to subtract from, so a new empty list is
                    // returned rather than the caller's instance.
                    return new List<List<IntPoint>>();
                }
                if (clip == null || clip.Count == 0)
                {
                    // Returns the caller's own list, not a copy, so later edits to the result also
                    // change the input.
                    return subject;
                }

                // Falls back to the unchanged subject if Clipper throws, so a failure looks like
                // "nothing was removed".
                try
                {
                    // 使用 Clipper 进行布尔运算
                    var solution = new MSClipperLib.Clipper();
                    
                    // 添加主体多边形（subject），确保满足最小点数要求
                    foreach (var island in subject)
                    {
                        // Paths with fewer than three points enclose no area, so they are skipped
                        // before reaching Clipper.
                        if (island != null && island.Count >= 3)
                        {
                            solution.AddPath(island, MSClipperLib.PolyType.ptSubject, true);
                        }
                    }

                    // 添加裁剪多边形（clip），确保满足最小点数要求
                    foreach (var island in clip)
                    {
                        if (island != null && island.Count >= 3)
                        {
                            // If every clip path is filtered out here, Execute still runs with
                            // subjects only, so the output is the subject merged under nonzero
                            // fill rather than the original list.
                            solution.AddPath(island, MSClipperLib.PolyType.ptClip, true);
                        }
                    }

                    // 执行差集操作
                    var result = new List<List<IntPoint>>();
                    // Nonzero fill on both sides means a clip made of an outer square wound one
                    // way and an inner square wound the other way removes only the ring between
                    // them. If both squares are wound the same way, the inner square's winding
                    // count is 2, and the whole outer square is removed.
                    bool success = solution.Execute(MSClipperLib.ClipType.ctDifference, result, MSClipperLib.PolyFillType.pftNonZero, MSClipperLib.PolyFillType.pftNonZero);

                    // 如果布尔运算失败，或结果为空，返回空集合
                    if (!success || result.Count == 0)
                    {
                        // A failed run and a difference that removes everything both return an
                        // empty list, so callers cannot tell the two apart.
                        return new List<List<IntPoint>>();
                    }

                    return result;
                }
                catch (Exception)
                {
                    // 捕获布尔运算异常，并返回原始主体集合
                    return subject;
                }
            }

            /// <summary>
            /// 对主体多边形（正面轮廓）与正面裁剪岛屿（正负面岛屿交替结构）进行岛屿级差分布尔运算。
            /// 实现对象：subject（单独多边形列表） - clipIslands（如[[P,N,P,...]]结构）。
            /// 支持正负面循环和最终过滤规则，确保几何和拓扑完整性。
            /// </summary>
            public static List<List<IntPoint>> DifferenceIslands(List<List<IntPoint>> subject, List<List<List<IntPoint>>> clipIslands)
            {
                // 检查输入参数是否为空或无效
                if (subject == null || subject.Count == 0)
                {
                    return new List<List<IntPoint>>();
                }
                if (clipIslands == null || clipIslands.Count == 0)
                {
                    // Returns the caller's list itself when there are no clip groups.
                    return subject;
                }

                try
                {
                    var solution = new MSClipperLib.Clipper();
                    
                    // 添加主体多边形（subject），确保满足最小点数要求
                    foreach (var island in subject)
                    {
                        if (island != null && island.Count >= 3)
                        {
                            solution.AddPath(island, MSClipperLib.PolyType.ptSubject, true);
                        }
                    }

                    // 添加裁剪岛屿（clipIslands），包括负面岛屿
                    int addedCount = 0;
                    // Grouping is discarded: every path of every inner list joins the same clip
                    // set, so a negative island cuts a hole only through its opposite winding, not
                    // through its position in the list.
                    foreach (var posNegPair in clipIslands)
                    {
                        // Null or empty groups are skipped so that one bad group does not stop the
                        // rest from being added.
                        if (posNegPair == null || posNegPair.Count == 0) continue;
                        
                        foreach (var island in posNegPair)
                        {
                            if (island != null && island.Count >= 3)
                            {
                                solution.AddPath(island, MSClipperLib.PolyType.ptClip, true);
                                // Counts only the paths that passed the three-point filter; this
                                // count drives the early return below.
                                addedCount++;
                            }
                        }
                    }

                    // 如果没有添加任何剪切路径，直接返回原始主体
                    if (addedCount == 0)
                    {
                        // Unlike the flat overload, this one skips Clipper when every clip path is
                        // degenerate and returns the subject untouched, not a merged copy.
                        return subject;
                    }

                    // 执行差集操作
                    var result = new List<List<IntPoint>>();
                    bool success = solution.Execute(MSClipperLib.ClipType.ctDifference, result, MSClipperLib.PolyFillType.pftNonZero, MSClipperLib.PolyFillType.pftNonZero);

                    // 如果布尔运算失败或结果为空，返回空集合
                    if (!success || result.Count == 0)
                    {
                        return new List<List<IntPoint>>();
                    }

                    // On a Clipper exception the catch below returns the subject, which matches
                    // the "nothing removed" fallback of the flat overload.
                    return result;
                }
                catch (Exception)
                {
                    // 捕获布尔运算异常，并返回原始主体集合
                    return subject;
                }
            }

            /// <summary>
            /// 对多边形集合进行带岛屿的布尔交集运算（subject ∩ clip）。
            /// 支持正负面循环和最终过滤规则，确保几何和拓扑完整性。
            /// </summary>
            /// <param name="subject">主体多边形（目标集合）。</param>
            /// <param name="clip">与主体相交的多边形（裁剪集合）。</param>
            /// <returns>返回主体与裁剪多边形的交集区域集合。</returns>
            /// <remarks>
            /// 算法逻辑：
            /// 1. 添加主体多边形（ptSubject）和裁剪多边形（ptClip）到剪裁对象。
            /// 2. 执行 ctIntersection 操作，保留同时位于主体和裁剪区域的部分。
            /// </remarks>
            public static List<List<IntPoint>> IntersectionIslands(List<List<IntPoint>> subject, List<List<IntPoint>> clip)
            {
                // 检查输入参数是否为空或无效
                if (subject == null || subject.Count == 0 || clip == null || clip.Count == 0)
                {
                    // If either side is empty there can be no overlap, so a new empty list is
                    // returned without calling Clipper.
                    return new List<List<IntPoint>>();
                }

                try
                {
                    // 使用 Clipper 进行布尔运算
                    var solution = new MSClipperLib.Clipper();
                    
                    // 添加主体多边形（subject），确保满足最小点数要求
                    foreach (var island in subject)
                    {
                        if (island != null && island.Count >= 3)
                        {
                            solution.AddPath(island, MSClipperLib.PolyType.ptSubject, true);
                        }
                    }

                    // 添加裁剪多边形（clip），确保满足最小点数要求
                    foreach (var island in clip)
                    {
                        if (island != null && island.Count >= 3)
                        {
                            solution.AddPath(island, MSClipperLib.PolyType.ptClip, true);
                        }
                    }

                    // 执行交集操作
                    var result = new List<List<IntPoint>>();
                    // Keeps only the area where both the subject and the clip have a nonzero
                    // winding count; a subject covered only by a clip hole falls outside.
                    bool success = solution.Execute(MSClipperLib.ClipType.ctIntersection, result, MSClipperLib.PolyFillType.pftNonZero, MSClipperLib.PolyFillType.pftNonZero);

                    // 如果布尔运算失败，或结果为空，返回空集合
                    if (!success || result.Count == 0)
                    {
                        // Unlike the difference methods, every failure path here, including the
                        // exception handler, yields an empty list and never the subject.
                        return new List<List<IntPoint>>();
                    }

                    return result;
                }
                catch (Exception)
                {
                    // 捕获布尔运算异常，并返回空集合
                    return new List<List<IntPoint>>();
                }
            }

            /// <summary>
            /// 对主体多边形（正面轮廓）与正面裁剪岛屿（正负面岛屿交替结构）进行岛屿级交集布尔运算。
            /// 支持正负面循环和最终过滤规则，确保几何和拓扑完整性，符合打印支撑逻辑。
            /// </summary>
            /// <param name="subject">主体多边形（目标集合）。</param>
            /// <param name="clipIslands">裁剪岛屿结构，例如 [[P,N,P,...]]。</param>
            /// <returns>返回主体与裁剪岛屿的交集区域集合。</returns>
            /// <remarks>
            /// 算法逻辑：
            /// 1. 检查输入参数 subject 和 clipIslands 是否为空或无效。
            /// 2. 使用 Clipper 创建剪裁对象，添加 subject 作为 ptSubject，clipIslands 作为 ptClip。
            /// 3. 执行 ctIntersection 操作，保留同时位于主体和裁剪岛屿的区域。
            /// 4. 检查布尔运算是否成功，空结果返回空集合。
            /// 5. 捕获运算异常，返回空集合。
            /// </remarks>
            public static List<List<IntPoint>> IntersectionIslands(List<List<IntPoint>> subject, List<List<List<IntPoint>>> clipIslands)
            {
                // 检查输入参数是否为空或无效
                if (subject == null || subject.Count == 0 || clipIslands == null || clipIslands.Count == 0)
                {
                    return new List<List<IntPoint>>();
                }

                try
                {
                    var solution = new MSClipperLib.Clipper();
                    
                    // 添加主体多边形（subject），确保满足最小点数要求
                    foreach (var island in subject)
                    {
                        if (island != null && island.Count >= 3)
                        {
                            solution.AddPath(island, MSClipperLib.PolyType.ptSubject, true);
                        }
                    }

                    // 添加裁剪岛屿（clipIslands），包括负面岛屿
                    int addedCount = 0;
                    foreach (var posNegPair in clipIslands)
                    {
                        // Grouping is flattened exactly as in the difference overload: each valid
                        // path from every group becomes one clip path.
                        if (posNegPair == null || posNegPair.Count == 0) continue;
                        foreach (var island in posNegPair)
                        {
                            if (island != null && island.Count >= 3)
                            {
                                solution.AddPath(island, MSClipperLib.PolyType.ptClip, true);
                                addedCount++;
                            }
                        }
                    }

                    // 如果没有添加任何剪切路径，返回空集合
                    if (addedCount == 0)
                    {
                        // With no usable clip paths the intersection is empty by definition, so
                        // Clipper is skipped.
                        return new List<List<IntPoint>>();
                    }

                    // 执行交集操作
                    var result = new List<List<IntPoint>>();
                    bool success = solution.Execute(MSClipperLib.ClipType.ctIntersection, result, MSClipperLib.PolyFillType.pftNonZero, MSClipperLib.PolyFillType.pftNonZero);

                    // 如果布尔运算失败，或结果为空，返回空集合
                    if (!success || result.Count == 0)
                    {
                        return new List<List<IntPoint>>();
                    }

                    return result;
                }
                catch (Exception)
                {
                    // 捕获布尔运算异常，并返回空集合
                    return new List<List<IntPoint>>();
                }
            }

            /// <summary>
            /// 对多边形集合进行带岛屿的布尔并集运算（subject ∪ clip）。
            /// 支持多边形的合并，返回合并后的结果。
            /// </summary>
            /// <param name="subject">主体多边形集合。</param>
            /// <param name="clip">用于合并的多边形集合。</param>
            /// <returns>返回合并后的多边形集合。</returns>
            public static List<List<IntPoint>> UnionIslands(List<List<IntPoint>> subject, List<List<IntPoint>> clip)
            {
                // 检查输入参数是否为空或无效
                if (subject == null || subject.Count == 0)
                {
                    // With an empty subject the union is just the clip, returned as the caller's
                    // own instance (possibly an empty list) rather than a copy.
                    return clip ?? new List<List<IntPoint>>();
                }
                if (clip == null || clip.Count == 0)
                {
                    // With an empty clip the subject list itself is returned unmerged, so
                    // overlapping subject paths stay separate here even though a real union would
                    // merge them.
                    return subject;
                }

                try
                {
                    // 使用 Clipper 进行布尔运算
                    var solution = new MSClipperLib.Clipper();
                    
                    // 添加主多边形
                    foreach (var island in subject)
                    {
                        if (island != null && island.Count >= 3)
                        {
                            solution.AddPath(island, MSClipperLib.PolyType.ptSubject, true);
                        }
                    }

                    // 添加裁剪多边形
                    foreach (var island in clip)
                    {
                        if (island != null && island.Count >= 3)
                        {
                            solution.AddPath(island, MSClipperLib.PolyType.ptClip, true);
                        }
                    }

                    // 执行并集操作
                    var result = new List<List<IntPoint>>();
                    // Subject and clip both use nonzero fill, so overlaps inside the subject alone
                    // also merge, not just overlaps between the two sets.
                    bool success = solution.Execute(MSClipperLib.ClipType.ctUnion, result, MSClipperLib.PolyFillType.pftNonZero, MSClipperLib.PolyFillType.pftNonZero);

                    // 如果布尔运算失败，或结果为空，返回原始的subject
                    if (!success || result.Count == 0)
                    {
                        // An empty result falls back to the subject. For example, if every subject
                        // and clip path had fewer than three points, the caller gets back its
                        // original degenerate subject.
                        return subject;
                    }

                    return result;
                }
                catch (Exception)
                {
                    // 捕获布尔运算异常，并返回原始的subject
                    return subject;
                }
            }

            /// <summary>
            /// 简化岛屿多边形，去除无效点并移除过小区域。
            /// </summary>
            public static List<List<IntPoint>> SimplifyIsland(List<List<IntPoint>> island, long tolerance)
            {
                // A null or empty island, or a non-positive tolerance, comes back as the same
                // instance with no cleaning, so callers may receive null.
                if (island == null || island.Count == 0 || tolerance <= 0)
                {
                    return island;
                }
                // CleanPolygons takes tolerance as a distance, removing vertices that lie that
                // close to their neighbours or to the line through them.
                var cleanedIsland = MSClipperLib.Clipper.CleanPolygons(island, tolerance);
                var simplifiedIsland = new List<List<IntPoint>>();
                // The squared tolerance serves as a minimum area. For example, tolerance 10 gives
                // a threshold of 100, so a 9 by 9 square (area 81) is dropped and a 10 by 10
                // square is kept.
                long toleranceSquared = tolerance * tolerance;

                // 使用Clipper的Area方法计算面积
                foreach (var polygon in cleanedIsland)
                {
                    // Area is signed by winding, so Math.Abs is applied and holes are kept or
                    // dropped by size just like outer paths. Paths shrunk below three points by
                    // cleaning are also removed.
                    if (polygon != null && polygon.Count >= 3 && Math.Abs(MSClipperLib.Clipper.Area(polygon)) >= toleranceSquared)
                    {
                        simplifiedIsland.Add(polygon);
                    }
                }
                return simplifiedIsland;
            }

            public static List<List<List<IntPoint>>> SimplifyIslands(List<List<List<IntPoint>>> islands, long tolerance)
            {
                // Unlike SimplifyIsland, a null or empty input yields a new empty list, never
                // null.
                if (islands == null || islands.Count == 0)
                {
                    return new List<List<List<IntPoint>>>();
                }
                var simplifiedIslands = new List<List<List<IntPoint>>>();
                foreach (var island in islands)
                {
                    // With a non-positive tolerance this returns each island unchanged, so the
                    // output shares its inner lists with the input.
                    var simplified = SimplifyIsland(island, tolerance);
                    // Islands that vanish entirely are dropped rather than kept as empty entries,
                    // so output positions may not match input positions.
                    if (simplified != null && simplified.Count > 0)
                    {
                        simplifiedIslands.Add(simplified);
                    }
                }
                return simplifiedIslands;
            }

            public static double DegreesToRadians(double degrees)
            {
                // Multiplies before dividing; for example, 180 becomes 180 times pi over 180,
                // which is pi.
                return degrees * Math.PI / 180.0;
            }

            public static double RadiansToDegrees(double radians)
            {
                // The inverse of DegreesToRadians; for example, pi/2 becomes 90.
                return radians * 180.0 / Math.PI;
            }

            /// <summary>
            /// The defaults here are round joins and miter limit 2.0, while the single-expolygon
            /// overload below defaults to square joins.
            /// </summary>
            public static ExPolygons OffsetEx(ExPolygons expolygons, double delta, MSClipperLib.JoinType joinType = MSClipperLib.JoinType.jtRound, double miterLimit = 2.0)
            {
                if (expolygons == null || expolygons.Count == 0)
                {
                    return new ExPolygons();
                }

                // 使用OffsetExRaw进行偏移
                var result = OffsetExRaw(expolygons, delta, joinType, miterLimit);
                // Item1 holds every offset piece appended together; overlaps between pieces from
                // different inputs are not resolved yet.
                var unsafeSolution = result.Item1;

                // 多个偏移结果且为扩张时，合并结果
                if (result.Item2 > 1)
                {
                    // Only growing needs the ClipperUnionEx pass, because outward offsets of
                    // separate shapes can run into each other. For example, two expolygons each
                    // yielding one piece give a count of 2; delta 0.5 goes to ClipperUnionEx,
                    // while delta -0.5 returns the pieces as they are.
                    if (delta > 0)
                    {
                        return ClipperUnionEx(unsafeSolution);
                    }
                    else
                    {
                        return unsafeSolution;
                    }
                }

                return unsafeSolution;
            }

            public static ExPolygons OffsetEx(ExPolygon expoly, double offsetMM, MSClipperLib.JoinType joinType = MSClipperLib.JoinType.jtSquare, double miterLimit = 2.0)
            {
                if (expoly == null)
                {
                    return new ExPolygons();
                }

                // Wraps the single shape in a one-element list. The union pass then runs only if
                // that one shape yields more than one offset piece.
                return OffsetEx(new ExPolygons { expoly }, offsetMM, joinType, miterLimit);
            }

            /// <summary>
            /// Expects a non-null list; enumerating null would throw, and the OffsetEx overloads
            /// guard against that before calling.
            /// </summary>
            public static (ExPolygons, int) OffsetExRaw(ExPolygons expolygons, double delta, MSClipperLib.JoinType joinType, double miterLimit)
            {
                var unsafeSolution = new ExPolygons();
                int count = 0;

                foreach (var expoly in expolygons)
                {
                    // Null and empty expolygons are skipped, so they add nothing to the pieces or
                    // to the count.
                    if (expoly != null && !expoly.IsEmpty())
                    {
                        // Each call appends into the same unsafeSolution list and returns how many
                        // pieces it contributed; the sum decides whether OffsetEx runs
                        // ClipperUnionEx.
                        count += OffsetExPolygonInner(expoly, delta, joinType, miterLimit, unsafeSolution);
                    }
                }

                return (unsafeSolution, count);
            }
        }
    }
}
