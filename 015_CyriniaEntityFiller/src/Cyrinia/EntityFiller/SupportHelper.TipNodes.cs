/*
 * Turns one layer's overhang regions into tree-support tip nodes. GenerateTipNodes first fills a
 * SupportGenerationContext for the layer. For each overhang it then merges the outline and holes,
 * widens regions that are not sharp tails against the collision area of the node layer, and
 * rebuilds the region from the result. The rebuilt region goes to the corner, grid and contact
 * node helpers. Every helper receives context.CreateNode as a delegate, so all nodes are made
 * through that one context, whose CreatedNodes list is returned. AddCornerNodes and
 * AddPolygonCornerNodes place nodes at vertices where an outline turns sharply and flag them as
 * corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using BoundingBox = Cyrinia.Aura.Engine.Util.GeometryBasics.BoundingBox;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Returns the context's CreatedNodes list, which starts empty here; this method adds
        /// nothing to it directly, so nodes come only from calls through createNode. An overhang
        /// adds nothing when its merged geometry is empty or its net area is below the square of
        /// 0.5 mm.
        /// </summary>
        private static List<SupportHelper.SupportNode> GenerateTipNodes(List<SupportLayerData> layers, SupportLayerData layerData, double minLayerGap, List<OverhangRegion> overhangs, List<IntPoint> contactPoints, SupportHelper.TreeSupportConfig config, int layerIndex)
        {
            SupportGenerationContext context = new SupportGenerationContext();
            context.MinLayerGap = minLayerGap;
            context.InterfaceConfig = config;
            context.CreatedNodes = new List<SupportHelper.SupportNode>();
            // The base radius in microns sets the grid scale and is also passed to
            // CreateContactNodes.
            long baseRadiusMicrons = GeometryUtils.MMToMicrons(context.InterfaceConfig.BaseRadiusMM);
            context.GridScale = baseRadiusMicrons;
            context.LastPrintZ = context.InterfaceConfig.SupportTopDistance;
            // TopDistance works as a flag: 1 when a top gap distance above zero is configured,
            // otherwise 0.
            context.TopDistance = context.LastPrintZ > 0.0 ? 1 : 0;
            context.AirGapLayers = context.InterfaceConfig.InterfaceTopLayers;
            // With interface top layers configured, one extra layer is counted; zero stays zero.
            if (context.AirGapLayers > 0)
                ++context.AirGapLayers;
            context.CurrentPrintZ = GeometryUtils.MicronsToMM(layerData.AbsoluteZUM);
            context.IsSharpTail = false;
            // The node layer sits below the current layer: layerIndex 20 with SupportAirGapTop 2
            // gives 17, and without air gaps gives 19. Node height and collision are taken from
            // that layer.
            if (context.InterfaceConfig.SupportDoAirgaps)
                context.NodeLayerIndex = layerIndex - context.InterfaceConfig.SupportAirGapTop - 1;
            else
                context.NodeLayerIndex = layerIndex - 1;
            context.NodeHeight = GetLayerHeightMm(layers, context.NodeLayerIndex);
            List<List<List<IntPoint>>> collision = GetCollision(layers, 0.0, context.NodeLayerIndex, context.InterfaceConfig);
            context.GridBuckets = new Dictionary<IntPoint, List<IntPoint>>();
            // Bound to this context, so every helper that creates nodes works on the same shared
            // context state.
            Func<IntPoint, List<List<IntPoint>>, double, bool, bool, SupportHelper.SupportNode> createNode = new Func<IntPoint, List<List<IntPoint>>, double, bool, bool, SupportHelper.SupportNode>(context.CreateNode);
            foreach (OverhangRegion overhangRegion in overhangs)
            {
                List<List<IntPoint>> regionShape = overhangRegion.Shape;
                List<List<List<IntPoint>>> regionHoles = overhangRegion.Holes;
                // Outlines and holes are flattened into one path list, which is the form the area
                // and offset helpers take.
                List<List<IntPoint>> shape1 = new List<List<IntPoint>>();
                if (regionShape != null && regionShape.Any<List<IntPoint>>())
                    shape1.AddRange((IEnumerable<List<IntPoint>>)regionShape);
                if (regionHoles != null)
                {
                    if (regionHoles.Any<List<List<IntPoint>>>())
                    {
                        foreach (List<List<IntPoint>> lists in regionHoles)
                        {
                            if (lists != null && lists.Any<List<IntPoint>>())
                                shape1.AddRange((IEnumerable<List<IntPoint>>)lists);
                        }
                    }
                }
                if (shape1.Any<List<IntPoint>>())
                {
                    context.IsSharpTail = overhangRegion.IsSharpTail;
                    double islandAreaMM = GeometryUtils.SquareMicronsToSquareMM(GeometryUtils.CalculateIslandNetArea(shape1));
                    // SQ(1.0) is 1, so a region becomes a roof when its net area exceeds 1 mm², or
                    // always when ForceTipToRoof is set.
                    double minRoofAreaMM = GeometryUtils.SQ(1.0);
                    bool isRoof = context.InterfaceConfig.ForceTipToRoof || islandAreaMM > minRoofAreaMM;
                    List<List<IntPoint>> paths = shape1;
                    // Sharp tails keep their exact shape. Other regions are expanded by
                    // SupportExpansionMM, with the collision area and 1.75 × MinBranchRadiusMM
                    // passed to SafeOffsetInc1.
                    if (!context.IsSharpTail)
                    {
                        long sqClipOffsetMicrons = GeometryUtils.MMToMicrons(context.InterfaceConfig.SupportExpansionMM);
                        long sqBaseRadiusMicrons = GeometryUtils.MMToMicrons(context.InterfaceConfig.MinBranchRadiusMM * 1.75);
                        paths = SafeOffsetInc1(shape1, sqClipOffsetMicrons, collision, sqBaseRadiusMicrons, layerIndex);
                    }
                    List<List<IntPoint>> outlines = new List<List<IntPoint>>();
                    List<List<List<IntPoint>>> holes = new List<List<List<IntPoint>>>();
                    // The offset output is split back by orientation: each hole path becomes its
                    // own single-path hole group, and every other path is an outline.
                    foreach (List<IntPoint> path in paths)
                    {
                        if (GeometryUtils.IsHole(path))
                            holes.Add(new List<List<IntPoint>>() { path });
                        else
                            outlines.Add(path);
                    }
                    if (overhangRegion.Holes != null)
                    {
                        foreach (List<List<IntPoint>> Holes in overhangRegion.Holes)
                            Console.WriteLine($"  @and.Holes: {Holes}");
                    }
                    SupportHelper.BoundingBox2D bounds = GeometryUtils.CalculateBoundingBox(paths);
                    double Area = GeometryUtils.CalculateAreaWithHoles(outlines, holes);
                    // The rebuilt region keeps the source's layer, type and support flags but
                    // carries the offset geometry, its bounds and its area.
                    OverhangRegion overhangRegion1 = new OverhangRegion()
                    {
                        LayerIndex = overhangRegion.LayerIndex,
                        Shape = outlines,
                        Holes = holes,
                        Type = overhangRegion.Type,
                        Bounds = bounds,
                        AreaMM = Area,
                        RequiresSupport = overhangRegion.RequiresSupport,
                        IsCritical = overhangRegion.IsCritical
                    };
                    foreach (List<List<IntPoint>> Holes in overhangRegion1.Holes)
                        Console.WriteLine($"  @and.Holes: {Holes}");
                    // Flattened again from the rebuilt region, so the node helpers see the offset
                    // geometry rather than the original shape.
                    List<List<IntPoint>> shape5 = new List<List<IntPoint>>();
                    if (overhangRegion1.Shape != null && overhangRegion1.Shape.Any<List<IntPoint>>())
                        shape5.AddRange((IEnumerable<List<IntPoint>>)overhangRegion1.Shape);
                    if (overhangRegion1.Holes != null && overhangRegion1.Holes.Any<List<List<IntPoint>>>())
                    {
                        foreach (List<List<IntPoint>> lists in overhangRegion1.Holes)
                        {
                            if (lists != null && lists.Any<List<IntPoint>>())
                                shape5.AddRange((IEnumerable<List<IntPoint>>)lists);
                        }
                    }
                    double Area1 = GeometryUtils.CalculateIslandNetArea(shape5);
                    // Area1 is in square microns and is compared against a square of 0.5 mm side;
                    // smaller regions get no nodes.
                    if (!(Area1 < GeometryUtils.SQ(GeometryUtils.MMToMicrons(0.5))))
                    {
                        // A small sharp tail, under a 2 mm square, without a soluble interface
                        // gets plain tips instead of roof tips.
                        if (context.IsSharpTail && !context.InterfaceConfig.SolubleSupportInterface && Area1 < GeometryUtils.SQ(GeometryUtils.MMToMicrons(2.0)))
                            isRoof = false;
                        BoundingBox boundingBox = GeometryUtils.GetBoundingBox3(shape5);
                        // The radius is half the bounding box diagonal, clamped to the branch
                        // radius range. A 4 mm × 3 mm box gives sqrt(4 + 2.25) = 2.5 mm, which is
                        // then raised to MinBranchRadiusMM or lowered to BaseRadiusMM if it falls
                        // outside them.
                        double radius = System.Math.Clamp(GeometryUtils.MicronsToMM((long)System.Math.Sqrt(System.Math.Pow(boundingBox.Width / 2.0, 2.0) + System.Math.Pow(boundingBox.Height / 2.0, 2.0))), context.InterfaceConfig.MinBranchRadiusMM, context.InterfaceConfig.BaseRadiusMM);
                        SupportHelper.AddCornerNodes(overhangRegion1, shape5, createNode, radius, isRoof, 135.0);
                        SupportHelper.AddGridContactNodes(overhangRegion1, shape5, createNode, radius, context.InterfaceConfig, isRoof);
                        // A sharp tail gets one extra node at its centroid. Other regions go
                        // through CreateContactNodes with the caller's contactPoints instead.
                        if (context.IsSharpTail)
                        {
                            SupportHelper.Point2D centroid = GeometryUtils.CalculateCentroid(shape5);
                            IntPoint point = new IntPoint(centroid.X, centroid.Y, 0L);
                            createNode.Invoke(point, shape5, radius, false, isRoof);
                        }
                        else
                        {
                            SupportHelper.CreateContactNodes(overhangRegion1, shape5, contactPoints, createNode, radius, baseRadiusMicrons, isRoof);
                        }
                    }
                }
            }
            return context.CreatedNodes;
        }

        /// <summary>
        /// Only the outer paths in region.Shape are scanned, not the holes, and paths with fewer
        /// than three points are skipped. The corner counts returned per path are discarded here.
        /// </summary>
        private static void AddCornerNodes(
          OverhangRegion region,
          List<List<IntPoint>> contour,
          Func<IntPoint, List<List<IntPoint>>, double, bool, bool, SupportHelper.SupportNode> createNode,
          double radius,
          bool isRoof,
          double cornerAngle = 135.0)
        {
            if (region == null || region.Shape == null)
                return;
            // The threshold is the cosine of the turn angle: 135° gives cos 45° ≈ 0.707, so a
            // vertex counts when the edge direction turns by more than 45°.
            double maxProduct = System.Math.Cos((180.0 - cornerAngle) * System.Math.PI / 180.0);
            if (!region.Shape.Any<List<IntPoint>>())
                return;
            foreach (List<IntPoint> intPointList in region.Shape)
            {
                if (intPointList != null)
                {
                    if (intPointList.Count < 3)
                        continue;
                    SupportHelper.AddPolygonCornerNodes(intPointList, contour, createNode, radius, isRoof, maxProduct);
                }
            }
        }

        private static int AddPolygonCornerNodes(
          List<IntPoint> polygon,
          List<List<IntPoint>> contour,
          Func<IntPoint, List<List<IntPoint>>, double, bool, bool, SupportHelper.SupportNode> createNode,
          double radius,
          bool isRoof,
          double maxProduct)
        {
            if (polygon == null || polygon.Count < 3)
                return 0;
            int count = polygon.Count;
            int cornerCount = 0;
            for (int index = 0; index < count; ++index)
            {
                IntPoint current = polygon[index];
                // The index wraps around, so the first vertex pairs with the last and the path is
                // treated as closed.
                IntPoint previous = polygon[(index - 1 + count) % count];
                IntPoint next = polygon[(index + 1) % count];
                double inX = (double)(current.X - previous.X);
                double inY = (double)(current.Y - previous.Y);
                double inLength = System.Math.Sqrt(inX * inX + inY * inY);
                // Coincident consecutive points give a zero-length edge with no direction, so the
                // vertex is skipped rather than dividing by zero.
                if (inLength < 1E-06)
                    continue;
                inX /= inLength;
                inY /= inLength;
                double outX = (double)(next.X - current.X);
                double outY = (double)(next.Y - current.Y);
                double outLength = System.Math.Sqrt(outX * outX + outY * outY);
                if (outLength < 1E-06)
                    continue;
                outX /= outLength;
                outY /= outLength;
                // The dot of the unit edge vectors is the cosine of the turn. A square corner
                // gives 0, which is below 0.707, so it is kept; a straight run gives 1 and is
                // skipped. The turn's sign is not checked, so reflex vertices qualify as well.
                double dotProduct = inX * outX + inY * outY;
                if (!(dotProduct < maxProduct))
                    continue;
                SupportHelper.SupportNode supportNode = createNode.Invoke(current, contour, radius, false, isRoof);
                // createNode may return null; such vertices are neither flagged nor counted.
                if (supportNode == null)
                    continue;
                supportNode.IsCorner = true;
                ++cornerCount;
            }
            return cornerCount;
        }
    }
}
