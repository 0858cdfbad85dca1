/*
 * Offsets, clips and rebuilds polygons with holes (ExPolygon) using the MSClipperLib Clipper port.
 * Difference, union and intersection all go through ClipperDoEx, which calls ClipperDoPolyTree to
 * load every contour and hole as a closed path into one Clipper run. PolyTreeToExPolygons then
 * rebuilds outer/hole pairs from the resulting tree. Offsetting runs through OffsetPath, which
 * ties the sign of the delta to each path's orientation. ClipWithBBox is separate: it thins
 * polygons against a widened bounding box by dropping vertices, not by computing intersections.
 * Exceptions inside Clipper and inside tree conversion are swallowed and become empty or partial
 * results.
 */
using System;
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using IntPoint = MSClipperLib.IntPoint;
using PolyType = MSClipperLib.PolyType;
using JoinType = MSClipperLib.JoinType;
using EndType = MSClipperLib.EndType;
using ClipperD = MSClipperLib.Clipper;
using PolyTree = MSClipperLib.PolyTree;
using PolyNode = MSClipperLib.PolyNode;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        public static partial class GeometryUtils
        {
            /// <summary>
            /// 向 ExPolygon 添加一个偏移量
            /// </summary>
            /// <param name="expoly">ExPolygon 对象</param>
            /// <param name="delta">偏移距离</param>
            /// <param name="joinType">连接类型</param>
            /// <param name="miterLimit">斜接限制</param>
            /// <param name="output">输出ExPolygons列表</param>
            /// <returns>操作成功返回1，失败返回0</returns>
            public static int OffsetExPolygonInner(ExPolygon expoly, double delta, JoinType joinType,
                                           double miterLimit, ExPolygons output)
            {
                // The contour is offset on its own first. If it vanishes under the offset, no
                // results come back and the whole ExPolygon is reported as failed with 0, even
                // when it has holes.
                var results = OffsetPath(expoly.contour, delta, joinType, miterLimit, EndType.etClosedPolygon);
                if (results.Count == 0)
                {
                    return 0;
                }

                // Without holes, each offset piece becomes its own hole-free ExPolygon. One
                // contour may yield several pieces.
                if (expoly.holes == null || expoly.holes.Count == 0)
                {
                    foreach (var r in results)
                    {
                        output.Add(new ExPolygon(r));
                    }
                    return 1;
                }

                var holeSource = new List<List<IntPoint>>();
                foreach (var path in expoly.holes)
                {
                    // Every hole is offset with the same delta and settings as the contour, and
                    // the pieces from all holes are pooled into holeSource.
                    var holes = OffsetPath(path, delta, joinType, miterLimit, EndType.etClosedPolygon);
                    holeSource.AddRange(holes);
                }

                // Reached when every hole disappeared under its offset; the contour pieces are
                // then emitted without holes.
                if (holeSource.Count == 0)
                {
                    foreach (var expolyResult in results)
                    {
                        output.Add(new ExPolygon(expolyResult));
                    }
                }
                else if (delta < 0)
                {
                    // For a negative delta, the pooled holes are subtracted from the contour
                    // pieces through DifferenceInternal. An empty difference returns 0 after
                    // adding nothing to output.
                    var difResult = DifferenceInternal(results, holeSource);
                    foreach (var expolyResult in difResult)
                    {
                        output.Add(new ExPolygon(expolyResult));
                    }
                    if (difResult.Count == 0)
                    {
                        return 0;
                    }
                }
                else
                {
                    // For a zero or positive delta no clipping is done. Every pooled hole is
                    // attached to every contour piece, so with two contour pieces and three holes,
                    // each piece carries all three holes.
                    foreach (var r in results)
                    {
                        ExPolygon exPolygon = new ExPolygon(r);
                        foreach (var hole in holeSource)
                        {
                            // A copy is reversed, so the list in holeSource is left as it is for
                            // the next contour piece. The reversal flips the hole's winding as
                            // OffsetPath returned it.
                            var hole2 = new List<IntPoint>(hole);
                            hole2.Reverse();
                            exPolygon.holes.Add(hole2);
                        }
                        output.Add(exPolygon);
                    }
                }
                return 1;
            }

            public static List<List<IntPoint>> OffsetPath(List<IntPoint> path, double delta, JoinType joinType,
                                                  double miterLimit, EndType endType)
            {
                List<List<IntPoint>> outPath = new List<List<IntPoint>>();
                // The constructor arguments 2.0 and 0.25 are the library's miter limit and arc
                // tolerance. One of them is replaced just below, depending on the join type.
                MSClipperLib.ClipperOffset co = new MSClipperLib.ClipperOffset(2.0, 0.25);
                // miterLimit does double duty: with round joins it becomes the arc tolerance,
                // otherwise it is the miter limit.
                if (joinType == JoinType.jtRound)
                {
                    co.ArcTolerance = miterLimit;
                }
                else
                {
                    co.MiterLimit = miterLimit;
                }
                // Orientation is read before offsetting, and the sign of the delta passed to
                // Execute follows it. For delta 0.5 and a path whose Orientation is false, Execute
                // receives the negation of MMToMicrons(0.5).
                var orientation = MSClipperLib.Clipper.Orientation(path);
                // delta arrives as a double and is converted by MMToMicrons to the long value
                // Execute takes.
                long upscaleDelta = MMToMicrons(delta);
                co.AddPath(path, joinType, endType);
                co.Execute(ref outPath, orientation ? upscaleDelta : -upscaleDelta);
                // Outputs of a path whose Orientation is false are reversed in place, flipping the
                // winding Execute produced.
                if (!orientation)
                {
                    foreach(var outputKey in outPath)
                    {
                        outputKey.Reverse();
                    }
                }
                return outPath;
            }

            /// <summary>
            /// 计算两个多边形集合的差集
            /// </summary>
            /// <param name="subject">主体多边形集合</param>
            /// <param name="clip">裁剪多边形集合</param>
            /// <param name="applySafetyOffset">是否应用安全偏移</param>
            /// <returns>差集结果</returns>
            public static ExPolygons DiffEx(ExPolygons subject, ExPolygons clip, 
                                   ApplySafetyOffset applySafetyOffset = ApplySafetyOffset.Yes)
            {
                // A null or empty subject yields a new empty list, never null.
                if (subject == null || subject.Count == 0)
                {
                    return new ExPolygons();
                }
                // With nothing to subtract, the subject instance itself is returned, not a copy,
                // so changing the result also changes the caller's input.
                if (clip == null || clip.Count == 0)
                {
                    return subject;
                }

                // The safety offset is applied here, to the clip side only. ClipperDoEx then
                // passes ApplySafetyOffset.No, so it is not applied a second time.
                if (applySafetyOffset == ApplySafetyOffset.Yes)
                {
                    clip = ApplySafetyOffsetToExPolygons(clip);
                }

                return ClipperDoEx(ClipType.ctDifference, subject, clip, PolyFillType.pftNonZero);
            }

            /// <summary>
            /// 计算两个多边形集合的差集（带有安全偏移操作）
            /// </summary>
            /// <param name="subject">主体多边形集合</param>
            /// <param name="clip">裁剪多边形集合</param>
            /// <param name="applySafetyOffset">是否应用安全偏移</param>
            /// <returns>差集结果</returns>
            public static ExPolygons DiffExSafe(ExPolygons subject, ExPolygons clip, bool applySafetyOffset = true)
            {
                // true maps to ApplySafetyOffset.Yes and false to No; all the work is DiffEx's.
                ApplySafetyOffset safetyOffset = applySafetyOffset ? ApplySafetyOffset.Yes : ApplySafetyOffset.No;
                return DiffEx(subject, clip, safetyOffset);
            }

            public static ExPolygons UnionEx(ExPolygons subject, PolyFillType fillType = PolyFillType.pftNonZero)
            {
                if (subject == null || subject.Count == 0)
                {
                    return new ExPolygons();
                }
                // A union needs no clip set, so an empty ExPolygons is passed. The fill type
                // decides how overlapping and nested subject paths merge.
                return ClipperDoEx(ClipType.ctUnion, subject, new ExPolygons(), fillType);
            }

            /// <summary>
            /// 计算两个多边形集合的交集
            /// </summary>
            /// <param name="subject">主体多边形集合</param>
            /// <param name="clip">裁剪多边形集合</param>
            /// <param name="applySafetyOffset">是否应用安全偏移</param>
            /// <returns>交集结果</returns>
            public static ExPolygons IntersectionEx(ExPolygons subject, ExPolygons clip, 
                                         ApplySafetyOffset applySafetyOffset = ApplySafetyOffset.No)
            {
                // Unlike DiffEx, an empty clip yields an empty result rather than the subject. The
                // default here is no safety offset.
                if (subject == null || subject.Count == 0)
                {
                    return new ExPolygons();
                }
                if (clip == null || clip.Count == 0)
                {
                    return new ExPolygons();
                }

                if (applySafetyOffset == ApplySafetyOffset.Yes)
                {
                    clip = ApplySafetyOffsetToExPolygons(clip);
                }

                return ClipperDoEx(ClipType.ctIntersection, subject, clip, PolyFillType.pftNonZero);
            }

            /// <summary>
            /// 使用剪裁操作执行多边形合并或交集等操作
            /// </summary>
            /// <param name="clipType">剪裁操作类型</param>
            /// <param name="subject">主体多边形集合</param>
            /// <param name="clip">裁剪多边形集合</param>
            /// <param name="fillType">填充类型</param>
            /// <returns>剪裁操作结果</returns>
            public static ExPolygons ClipperDoEx(ClipType clipType, ExPolygons subject, 
                                        ExPolygons clip, PolyFillType fillType)
            {
                // Always passes ApplySafetyOffset.No, so any safety offset must already have been
                // applied by the caller, as DiffEx and IntersectionEx do.
                return PolyTreeToExPolygons(
                    ClipperDoPolyTree(clipType, subject, clip, fillType, ApplySafetyOffset.No));
            }

            /// <summary>
            /// 使用剪裁操作构建多边形树
            /// </summary>
            /// <param name="clipType">剪裁操作类型</param>
            /// <param name="subject">主体多边形集合</param>
            /// <param name="clip">裁剪多边形集合</param>
            /// <param name="fillType">填充类型</param>
            /// <param name="applySafetyOffset">是否应用安全偏移</param>
            /// <returns>多边形树</returns>
            public static PolyTree ClipperDoPolyTree(ClipType clipType, ExPolygons subject, ExPolygons clip,
                                             PolyFillType fillType, ApplySafetyOffset applySafetyOffset)
            {
                // The safety-offset flag is rejected for unions. The ArgumentException is thrown
                // before the try block, so it reaches the caller instead of being swallowed.
                if (applySafetyOffset == ApplySafetyOffset.Yes && clipType == ClipType.ctUnion)
                {
                    throw new ArgumentException("减法操作中无法应用安全偏移。");
                }

                if (applySafetyOffset == ApplySafetyOffset.Yes && clip != null)
                {
                    clip = ApplySafetyOffsetToExPolygons(clip);
                }

                // A new Clipper with no init options is built for each call, so no state carries
                // over between calls.
                ClipperD clipperObj = new ClipperD(0);
                PolyTree result = new PolyTree();

                // Any exception from AddPath or Execute is caught and replaced by an empty
                // PolyTree, so to callers a failed operation looks the same as an empty result.
                try
                {
                    if (subject != null)
                    {
                        foreach (var expoly in subject)
                        {
                            // Contours and holes are added as independent closed paths of the same
                            // PolyType, and paths under 3 points are skipped. Under non-zero
                            // filling, a hole cuts its contour only when its winding runs opposite
                            // to the contour's.
                            if (expoly.contour != null && expoly.contour.Count >= 3)
                            {
                                clipperObj.AddPath(expoly.contour, PolyType.ptSubject, true);
                            }

                            if (expoly.holes != null)
                            {
                                foreach (var hole in expoly.holes)
                                {
                                    if (hole != null && hole.Count >= 3)
                                    {
                                        clipperObj.AddPath(hole, PolyType.ptSubject, true);
                                    }
                                }
                            }
                        }
                    }

                    if (clip != null)
                    {
                        foreach (var expoly in clip)
                        {
                            if (expoly.contour != null && expoly.contour.Count >= 3)
                            {
                                clipperObj.AddPath(expoly.contour, PolyType.ptClip, true);
                            }

                            if (expoly.holes != null)
                            {
                                foreach (var hole in expoly.holes)
                                {
                                    if (hole != null && hole.Count >= 3)
                                    {
                                        clipperObj.AddPath(hole, PolyType.ptClip, true);
                                    }
                                }
                            }
                        }
                    }

                    // The same fill type is used for both subject and clip paths.
                    clipperObj.Execute(clipType, result, fillType, fillType);
                }
                catch (Exception)
                {
                    // 忽略错误
                    return new PolyTree();
                }

                return result;
            }

            /// <summary>
            /// 将PolyTree转换为ExPolygons列表
            /// </summary>
            /// <param name="polytree">多边形树</param>
            /// <returns>ExPolygons列表</returns>
            public static ExPolygons PolyTreeToExPolygons(PolyTree polytree)
            {
                ExPolygons result = new ExPolygons();
                
                // A null tree, or one with no top-level nodes, gives an empty list.
                if (polytree == null || polytree.ChildCount == 0)
                {
                    return result;
                }
                
                // Exceptions during conversion are swallowed and whatever was already added is
                // returned, so the output can be partial.
                try
                {
                    for (int i = 0; i < polytree.ChildCount; i++)
                    {
                        PolyTreeToExPolygonsRecursive(polytree.Childs[i], result);
                    }
                }
                catch (Exception)
                {
                    // 忽略错误
                }
                
                return result;
            }
            
            /// <summary>
            /// 将PolyNode递归转换为ExPolygon
            /// </summary>
            public static void PolyTreeToExPolygonsRecursive(PolyNode node, ExPolygons output)
            {
                // A node with a missing or degenerate contour is skipped together with all its
                // descendants, so islands inside it are lost as well.
                if (node == null || node.Contour == null || node.Contour.Count < 3)
                {
                    return;
                }
                
                // 复制主轮廓
                ExPolygon exPoly = new ExPolygon
                {
                    contour = new List<IntPoint>(node.Contour),
                    holes = new Polygons() // 初始化空孔洞集合
                };

                // 处理孔洞
                if (node.Childs != null && node.Childs.Count > 0)
                {
                    // Direct children of an outer node become holes when they have at least 3
                    // points. A child below that limit is skipped along with its own children.
                    foreach (var child in node.Childs)
                    {
                        if (child.Contour != null && child.Contour.Count >= 3)
                        {
                            // 添加孔洞
                            exPoly.holes.Add(new List<IntPoint>(child.Contour));
                            
                            // 递归处理子孔洞中的其他轮廓
                            if (child.Childs != null && child.Childs.Count > 0)
                            {
                                foreach (var grandChild in child.Childs)
                                {
                                    // Grandchildren are outer contours lying inside holes and
                                    // become separate ExPolygons. Because this recursion runs
                                    // before the Add at the end, islands reach output before their
                                    // enclosing polygon: for outer A with hole H containing island
                                    // B, output holds B, then A.
                                    PolyTreeToExPolygonsRecursive(grandChild, output);
                                }
                            }
                        }
                    }
                }
                
                output.Add(exPoly);
            }

            /// <summary>
            /// 合并多个多边形集合
            /// </summary>
            /// <param name="expolygons">多边形集合</param>
            /// <returns>合并后的多边形集合</returns>
            public static ExPolygons ClipperUnionEx(ExPolygons expolygons)
            {
                // Same as UnionEx with non-zero filling.
                return UnionEx(expolygons, PolyFillType.pftNonZero);
            }

            /// <summary>
            /// 对多边形集合应用安全偏移
            /// </summary>
            /// <param name="expolygons">多边形集合</param>
            /// <returns>应用安全偏移后的多边形集合</returns>
            public static ExPolygons ApplySafetyOffsetToExPolygons(ExPolygons expolygons)
            {
                // Offsets every polygon by a fixed 10.0 with round joins, passing 2.0 as the join
                // parameter through OffsetEx. DiffEx and IntersectionEx call it on the clip set.
                return OffsetEx(expolygons, 10.0, JoinType.jtRound, 2.0);
            }

            /// <summary>
            /// 使用边界框裁剪多边形集合
            /// </summary>
            /// <param name="clipPolygons">需要裁剪的多边形集合</param>
            /// <param name="subjectBBox">边界框</param>
            /// <returns>裁剪后的多边形集合</returns>
            public static ExPolygons ClipWithBBox(ExPolygons clipPolygons, BoundingBox2D subjectBBox)
            {
                // A null or empty input gives a new empty list. A null box returns the input
                // instance unchanged.
                if (clipPolygons == null || clipPolygons.Count == 0)
                {
                    return new ExPolygons();
                }

                if (subjectBBox == null)
                {
                    return clipPolygons;
                }

                // 扩大边界框
                BoundingBox2D expandedBbox = subjectBBox.ExpandedMicrons(10L);
                
                // The box was widened by 10 before this point, so polygons touching the original
                // box, or lying just past it, still pass the overlap test.
                ExPolygons result = new ExPolygons();
                
                foreach (var expoly in clipPolygons)
                {
                    if (expoly == null || expoly.IsEmpty())
                    {
                        continue;
                    }

                    // 计算多边形的边界框
                    BoundingBox2D polyBbox = CalculateExPolygonBBox(expoly);
                    // Polygons whose own box misses the widened box are dropped whole, before any
                    // per-vertex work.
                    if (polyBbox == null || !expandedBbox.Overlaps(polyBbox))
                    {
                        continue;
                    }
                    
                    // 裁剪轮廓
                    var clippedContour = ClipPathWithBBox(expoly.contour, expandedBbox);
                    
                    // 如果裁剪后轮廓顶点不足，则删除该多边形
                    if (clippedContour.Count < 3)
                    {
                        // A contour left with fewer than 3 points removes the whole polygon, holes
                        // included.
                        continue;
                    }
                    
                    ExPolygon newExPoly = new ExPolygon(clippedContour);
                    
                    // 裁剪孔洞
                    if (expoly.holes != null)
                    {
                        foreach (var hole in expoly.holes)
                        {
                            // Each hole is thinned against the same box on its own. Holes reduced
                            // below 3 points are dropped while the contour stays.
                            var clippedHole = ClipPathWithBBox(hole, expandedBbox);
                            if (clippedHole.Count >= 3)
                            {
                                newExPoly.holes.Add(clippedHole);
                            }
                        }
                    }
                    
                    result.Add(newExPoly);
                }

                return result;
            }

            /// <summary>
            /// 使用边界框裁剪路径
            /// </summary>
            /// <param name="path">路径</param>
            /// <param name="bbox">边界框</param>
            /// <returns>裁剪后的路径</returns>
            public static List<IntPoint> ClipPathWithBBox(List<IntPoint> path, BoundingBox2D bbox)
            {
                if (path == null || path.Count < 3)
                {
                    return new List<IntPoint>();
                }

                List<IntPoint> result = new List<IntPoint>();
                int cnt = path.Count;
                // side holds the region code of the last kept vertex, starting with the path's
                // final vertex as the closed loop's predecessor of vertex 0. newSide holds the
                // code of the vertex under test.
                int side = 0; 
                int newSide = 0;
                
                // 判断点在边界框的哪一侧
                int ComputeRegionCode(IntPoint pt)
                {
                    const int LEFT = 1;
                    const int RIGHT = 2;
                    const int BOTTOM = 4;
                    const int TOP = 8;
                    
                    int result = 0;
                    
                    // Points on a box edge count as outside. X and Y each set at most one bit, so
                    // a point below and left of the box gives LEFT|BOTTOM = 5.
                    if (pt.X <= bbox.Min.X) result |= LEFT;
                    else if (pt.X >= bbox.Max.X) result |= RIGHT;
                    
                    if (pt.Y <= bbox.Min.Y) result |= BOTTOM;
                    else if (pt.Y >= bbox.Max.Y) result |= TOP;
                    
                    return result;
                }
                
                // 处理第一个点
                side = ComputeRegionCode(path[cnt - 1]);
                newSide = ComputeRegionCode(path[0]);
                
                for (int i = 0; i < cnt - 1; i++)
                {
                    int nextSide = ComputeRegionCode(path[i + 1]);
                    
                    // 如果不是"外部且与前一侧共线"的线段
                    if (newSide == 0 || (side & newSide & nextSide) == 0)
                    {
                        // A vertex is dropped only when it, the last kept vertex and the next
                        // vertex all share an outside bit, i.e. lie beyond the same box edge. With
                        // a box of 0..100, the points (-10,50), (-20,60), (-10,70) all carry LEFT,
                        // so (-20,60) is removed. No intersection points are added, so kept
                        // vertices can lie outside the box. A square with corners from (-50,-50)
                        // to (150,150) has codes 5, 6, 10, 9 and keeps all four corners.
                        result.Add(path[i]);
                        // side advances only when a vertex is kept, so a run of dropped vertices
                        // is always judged against the last kept one.
                        side = newSide;
                    }
                    newSide = nextSide;
                }
                
                // 处理最后一个点
                if (result.Count > 0)
                {
                    // The final vertex is tested with the first kept vertex as its successor. If
                    // no vertex was kept, it is never tested and an empty path is returned.
                    int firstPtSide = ComputeRegionCode(result[0]);
                    if (newSide == 0 || (side & newSide & firstPtSide) == 0)
                        result.Add(path[cnt - 1]);
                }
                
                return result;
            }
        }
    }
}
