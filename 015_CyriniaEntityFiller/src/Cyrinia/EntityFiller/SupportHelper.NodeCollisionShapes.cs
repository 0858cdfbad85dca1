/*
 * Builds the obstacle polygons a tree-support node must keep clear of on its layer, in integer
 * IntPoint coordinates. GetCollisionAreas and GetNotPolygonType both branch on the node type.
 * Polygon nodes grow their overhang by the XY support distance. Line nodes use either the
 * overhang, for roof interfaces, or a chord from GetChordShape, which scales the shared avoidance
 * outline to the node radius and can stretch it into a teardrop along the node's movement.
 * GetCollisionAreas then subtracts the avoidance area of the node's layer, and on the first layer
 * without a raft it grows the chord through ExpandPolygon instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;

namespace Cyrinia.EntityFiller {
    public static partial class SupportHelper {
        /// <summary>
        /// Generates collision areas for a support node based on its type.
        /// </summary>
        /// <param name="node">The support node (tree node)</param>
        /// <param name="avoidance">The avoidance data</param>
        /// <param name="cfg">The support configuration</param>
        /// <param name="currentLayerData">The current support layer data</param>
        /// <param name="allLayerData">All support layer data</param>
        /// <param name="layerIndex">The current layer index</param>
        /// <returns>List of collision polygons representing the obstacles for the support node</returns>
        private static List<List<IntPoint>> GetCollisionAreas(
            SupportNode node,
            AvoidanceData avoidance,
            TreeSupportConfig cfg,
            SupportLayerData currentLayerData,
            List<SupportLayerData> allLayerData,
            int layerIndex)
        {
            // Stays empty on every early exit, so invalid nodes, out-of-range layers or an
            // avoidance outline under three vertices give an empty list rather than null.
            var collisions = new List<List<IntPoint>>();

            try
            {
                if (node == null || !node.Valid)
                {
                    return collisions;
                }

                // Both the requested layer and the node's own layer must index allLayerData; the
                // node's layer is the one that picks the avoidance area below.
                if (layerIndex < 0 || layerIndex >= allLayerData.Count)
                {
                    return collisions;
                }

                if (node.LayerIndex < 0 || node.LayerIndex >= allLayerData.Count)
                {
                    return collisions;
                }

                // An outline with fewer than three vertices cannot produce a chord polygon.
                if (avoidance == null || avoidance.Vertices == null || avoidance.Vertices.Count < 3)
                {
                    return collisions;
                }

                // Avoidance area for the node's layer; shapes added below are clipped against it,
                // so collisions cover only what lies outside it.
                var supportLayers = GetAvoidanceForCollision(node.LayerIndex);

                switch (node.Type)
                {
                    case TreeNodeType.ePolygon:
                        if (node.Overhang != null && node.Overhang.Any())
                        {
                            // SupportXYDistance is in millimetres and is converted to microns to
                            // match IntPoint coordinates, e.g. 0.8 mm becomes 800.
                            long inflation = GeometryUtils.MMToMicrons(cfg.SupportXYDistance);
                            int clipperArcTolerance = 10;
                            // The overhang grows outward by the XY gap with arc tolerance 10, and
                            // the avoidance area is then removed from the grown shape.
                            var inflatedBounds = PolygonHelper.Offset(node.Overhang, inflation, clipperArcTolerance, false);
                            collisions.AddRange(FlattenValidPolygons(PolygonHelper.Difference(inflatedBounds, supportLayers, 10)));
                        }
                        break;

                    case TreeNodeType.eLine:
                        // Roof-interface test, e.g. SupportRoofLayersBelow 2 always passes, 1
                        // passes only when the node is not a sharp tail, and -1 never passes.
                        bool isSupportRoofInterface =
                            cfg.GenerateSupportTopInterface &&
                            cfg.InterfaceTopLayers > 0 &&
                            (node.SupportRoofLayersBelow > 1 ||
                             (node.SupportRoofLayersBelow >= 0 && !node.IsSharpTail)); // is top interface below middle section

                        // Unlike polygon nodes, the interface overhang is not inflated before the
                        // avoidance area is taken out.
                        if (isSupportRoofInterface && node.Overhang != null && node.Overhang.Any())
                        {
                            var diffPolygon = FlattenValidPolygons(PolygonHelper.Difference(node.Overhang, supportLayers, 10));
                            collisions.AddRange(diffPolygon);
                        }
                        else if (isSupportRoofInterface && (node.Overhang == null || node.Overhang.Any() == false))
                        {
                            // Roof interface without overhang: the chord minus the avoidance area,
                            // with no first-layer expansion even on layer 0.
                            double radius = GetRadius(node, cfg);
                            // The temporary node carries only position, radius and movement, so
                            // GetChordShape sees nothing else of the original node.
                            var chord = GetChordShape(new SupportNode
                            {
                                Position = node.Position,
                                Radius = radius,
                                Movement = node.Movement
                            }, avoidance);

                            // Leaving the switch still runs the final filter below.
                            if (chord == null || chord.Count < 3) break;

                            var collisionChords = FlattenValidPolygons(PolygonHelper.Difference(
                                new List<List<IntPoint>> { chord },
                                supportLayers, 10));

                            collisions.AddRange(collisionChords);
                        }
                        else
                        {
                            double radius = GetRadius(node, cfg);
                            var chord = GetChordShape(new SupportNode
                            {
                                Position = node.Position,
                                Radius = radius,
                                Movement = node.Movement
                            }, avoidance);

                            if (chord == null || chord.Count < 3) break;

                            // First layer without raft: the chord is grown by the node radius in
                            // millimetres, clipped against the avoidance area, and pieces smaller
                            // than a circle of half the minimum branch radius are dropped.
                            if (node.LayerIndex == 0 && !cfg.HasRaft)
                            {
                                double radiusToUse = node.Radius;
                                var chordExPolygons = new ExPolygons { new ExPolygon(chord) };
                                // ExpandPolygon uses only the outer contours of the converted
                                // avoidance area, and returns the bare chord if nothing survives.
                                var collisionChords = GeometryUtils.ConvertExPolygonsToIsland(ExpandPolygon(chordExPolygons, radiusToUse, GeometryUtils.ConvertIslandsToExPolygons(supportLayers), cfg.MinBranchRadiusMM * 0.5));
                                collisions.AddRange(collisionChords);
                            }
                            else
                            {
                                var collisionChords = FlattenValidPolygons(PolygonHelper.Difference(
                                    new List<List<IntPoint>> { chord },
                                    supportLayers, 10));
                                collisions.AddRange(collisionChords);
                            }
                        }
                        break;
                }

                // Drops polygons under three points, which ExpandPolygon's output does not filter.
                collisions = collisions.Where(poly => poly != null && poly.Count >= 3).ToList();
                collisions = collisions.Where(poly => poly != null && poly.Count >= 3).ToList();
            }
            catch (Exception)
            {
            }

            // After an exception, returns whatever had been collected when it was thrown.
            return collisions;
        }

        /// <summary>
        /// Same branching as GetCollisionAreas but with no layer checks and no avoidance
        /// subtraction: offset shapes are kept only where CheckInterfaceRegionsOpenP accepts them,
        /// and the list passes through FilterValidPolygons2. Nothing here catches exceptions.
        /// </summary>
        private static List<List<IntPoint>> GetNotPolygonType(
            SupportNode node,
            AvoidanceData avoidance,
            TreeSupportConfig cfg, SupportLayerData layerData, List<SupportLayerData> dataStorage, int layerIndex)
        {
            long tmpSafety = default; int tmpSafetyOffsetArc = default;
            var collisions = new List<List<IntPoint>>();
            if (node == null || !node.Valid) return collisions;

            switch (node.Type)
            {
                case TreeNodeType.ePolygon:
                    if (node.Overhang != null && node.Overhang.Any())
                    {
                        tmpSafety = GeometryUtils.MMToMicrons(cfg.SupportXYDistance);
                        tmpSafetyOffsetArc = 10;

                        collisions.AddRange(PolygonHelper.Offset(node.Overhang, tmpSafety, tmpSafetyOffsetArc, false).Where(CheckInterfaceRegionsOpenP));
                    }
                    break;

                case TreeNodeType.eLine:
                    // A roof interface without overhang falls into the chord branch, as in
                    // GetCollisionAreas.
                    if (cfg.GenerateSupportTopInterface &&
                            cfg.InterfaceTopLayers > 0 &&
                            (node.SupportRoofLayersBelow > 1 ||
                             (node.SupportRoofLayersBelow >= 0 && !node.IsSharpTail)) &&
                            node.Overhang != null &&
                            node.Overhang.Any())
                    {
                        collisions.AddRange(node.Overhang.Where(CheckInterfaceRegionsOpenP));
                    }
                    else
                    {
                        double radius = GetRadius(node, cfg);
                        var chordShape = GetChordShape(new SupportNode
                        {
                            Position = node.Position,
                            Radius = radius,
                            Movement = node.Movement
                        }, avoidance);

                        if (chordShape != null && chordShape.Count >= 3)
                        {
                            if (node.LayerIndex == 0 && !cfg.HasRaft)
                            {
                                // Node radius in millimetres, turned into microns; the chord grows
                                // by the whole radius, with no minimum-area filter.
                                long safety = GeometryUtils.MMToMicrons(node.Radius);
                                int arc = 10;

                                var expanded = PolygonHelper.Offset(new List<List<IntPoint>> { chordShape }, safety, arc, false);
                                collisions.AddRange(expanded.Where(CheckInterfaceRegionsOpenP));
                            }
                            else
                            {
                                // The bare chord goes in without the CheckInterfaceRegionsOpenP
                                // check.
                                collisions.Add(chordShape);
                            }
                        }
                    }
                    break;
            }

            return FilterValidPolygons2(collisions);
        }

        /// <summary>
        /// Generates a support chord that fits the structural requirements of the node.
        /// </summary>
        /// <param name="node">The tree node</param>
        /// <param name="avoidance">The avoidance data</param>
        /// <returns>List of points representing the chord</returns>
        private static List<IntPoint> GetChordShape(SupportNode node, AvoidanceData avoidance)
        {
            List<IntPoint> result = new List<IntPoint>();

            try
            {
                // Ratio that scales the avoidance outline to this node, e.g. node radius 2 over
                // avoidance radius 1 doubles it; a zero, negative, NaN or infinite ratio falls
                // back to 1.0.
                double radiusCorrection = node.Radius / avoidance.Radius;
                if (double.IsNaN(radiusCorrection) || double.IsInfinity(radiusCorrection) || radiusCorrection <= 0)
                {
                    radiusCorrection = 1.0;
                }

                // Movement divided by ticks and the radius ratio, e.g. Movement.X 300 with ratio 1
                // and 100 ticks gives 3.
                double horizontalOffsetCorrection = node.Movement.X / (radiusCorrection * avoidance.Ticks);
                double verticalOffsetCorrection = node.Movement.Y / (radiusCorrection * avoidance.Ticks);

                // The teardrop needs a non-solid outline and both components above 0.001, so a
                // move along one axis only keeps the plain scaled outline.
                if (!avoidance.IsSolid && Math.Abs(horizontalOffsetCorrection) > 0.001 && Math.Abs(verticalOffsetCorrection) > 0.001)
                {
                    // Apply teardrop transformation
                    const double teardropPower = 0.5;
                    // The 0.01 keeps the divisor positive; the scale is 0.5 over the movement
                    // length plus 0.01.
                    double teardropDivisor = 0.01 + Math.Sqrt(horizontalOffsetCorrection * horizontalOffsetCorrection + verticalOffsetCorrection * verticalOffsetCorrection);
                    double teardropScaling = teardropPower / teardropDivisor;

                    // Stretch the ellipse into a crude tear drop
                    double squeezeScalingX = 1.0 + horizontalOffsetCorrection * horizontalOffsetCorrection * teardropScaling;
                    double squeezeScalingY = 1.0 + verticalOffsetCorrection * verticalOffsetCorrection * teardropScaling;
                    // Worked case h = v = 1: length 1.414, scale 0.5 / 1.424 ≈ 0.351, so X and Y
                    // stretch to 1.351 and the shear term is 0.351.
                    double squeezeScalingZ = horizontalOffsetCorrection * verticalOffsetCorrection * teardropScaling;

                    double maxRadius = Math.Max(squeezeScalingX, squeezeScalingY);

                    // Cap the max radius
                    if (maxRadius > 1.6)
                    {
                        // The cap scales all three terms alike, e.g. h = v = 2 gives 1.705, 1.705
                        // and 0.705, and the factor 1.6 / 1.705 ≈ 0.938 brings them to 1.6, 1.6
                        // and about 0.662.
                        double teardropMaxRadius = 1.6 / maxRadius;
                        squeezeScalingX *= teardropMaxRadius;
                        squeezeScalingZ *= teardropMaxRadius;
                        squeezeScalingY *= teardropMaxRadius;
                    }

                    // Apply teardrop scaling to projection matrix
                    double[] projection = new double[] {
                        radiusCorrection * squeezeScalingX, radiusCorrection * squeezeScalingZ,
                        radiusCorrection * squeezeScalingZ, radiusCorrection * squeezeScalingY
                    };

                    // Generate chord points using the projection matrix
                    for (int tmp = 0; tmp < avoidance.Vertices.Count; tmp++)
                    {
                        var dat = avoidance.Vertices[tmp];
                        // A symmetric 2x2 matrix applied to each outline vertex; the cast to long
                        // truncates toward zero.
                        long newX = (long)(projection[0] * dat.X + projection[1] * dat.Y);
                        long newY = (long)(projection[2] * dat.X + projection[3] * dat.Y);

                        // Check for overflow before adding
                        if (Math.Abs(node.Position.X + newX) >= 9223372036854775L ||
                            Math.Abs(node.Position.Y + newY) >= 9223372036854775L)
                            continue;

                        // Points whose absolute coordinate would reach 9223372036854775 are
                        // skipped rather than clamped, so the chord can lose vertices; Z is always
                        // 0.
                        result.Add(new IntPoint(node.Position.X + newX, node.Position.Y + newY, 0));
                    }
                }
                else if (avoidance.Vertices != null && avoidance.Vertices.Count > 0)
                {
                    // Apply standard scaling without teardrop
                    foreach (var point in avoidance.Vertices)
                    {
                        // Apply standard scaling and check for overflow
                        long scaledX = (long)(point.X * radiusCorrection);
                        // Solid outline or small movement: uniform scaling, e.g. vertex (1000, 0)
                        // with ratio 2 at position (5000, 5000) lands at (7000, 5000).
                        long scaledY = (long)(point.Y * radiusCorrection);

                        if (Math.Abs(node.Position.X + scaledX) >= 9223372036854775L ||
                            Math.Abs(node.Position.Y + scaledY) >= 9223372036854775L)
                            continue;

                        result.Add(new IntPoint(
                            node.Position.X + scaledX,
                            node.Position.Y + scaledY,
                            0));
                    }
                }
            }
            catch (Exception)
            {
            }

            // Empty when avoidance is null, because reading its radius throws before any point is
            // added; otherwise holds the points added before any exception.
            return result;
        }

        /// <summary>
        /// Collects all polygons with at least three points from the given groups.
        /// </summary>
        /// <param name="groups">Groups of polygons</param>
        /// <returns>Flat list of valid polygons</returns>
        private static List<List<IntPoint>> FlattenValidPolygons(List<List<List<IntPoint>>> groups)
        {
            // Keeps input order and the same polygon list instances; null groups, null polygons
            // and polygons under three points are skipped.
            var result = new List<List<IntPoint>>();
            if (groups == null) return result;

            foreach (var group in groups)
            {
                if (group == null) continue;

                foreach (var poly in group)
                {
                    if (poly != null && poly.Count >= 3)
                    {
                        result.Add(poly);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Expands a polygon with a given offset.
        /// </summary>
        /// <param name="extents">Initial polygon to expand</param>
        /// <param name="offset">Distance to expand</param>
        /// <param name="clipper">Clipper with support layer data</param>
        /// <param name="minRadius">If above 0, parts smaller than a circle of this radius are dropped</param>
        /// <returns>Expanded polygon</returns>
        private static ExPolygons ExpandPolygon(ExPolygons extents, double offset, ExPolygons clipper, double minRadius)
        {
            // The offset is in millimetres; an empty input or a non-positive offset returns the
            // same instance unchanged.
            if (extents.Count == 0 || offset <= 0.0)
                return extents;

            try
            {
                long amount = GeometryUtils.MMToMicrons(offset);

                var expanded = new List<List<IntPoint>>();
                // Miter limit 2 and arc tolerance 0.25; with round joins only the arc tolerance
                // shapes the result.
                ClipperOffset co = new ClipperOffset(2.0, 0.25);

                foreach (ExPolygon extent in extents)
                {
                    // Only outer contours are offset, so holes in the extents are dropped from the
                    // expanded shape.
                    if (extent.contour.Count < 3) continue;
                    co.AddPath(extent.contour, JoinType.jtRound, EndType.etClosedPolygon);
                }

                co.Execute(ref expanded, amount);

                // If the offset yields nothing, the input is returned unexpanded.
                if (expanded.Count == 0)
                {
                    return extents;
                }

                ExPolygons out1 = GeometryUtils.ConvertIslandToExPolygons(expanded);
                ExPolygons expandedFaild = new ExPolygons();

                foreach (ExPolygon path in out1)
                {
                    // Each expanded piece loses the clipper's outer contours, with a safety
                    // offset; holes in the clipper are ignored.
                    ExPolygons tmp = Diff(path, clipper.Select(poly => poly.contour).ToList(), GeometryUtils.ApplySafetyOffset.Yes);
                    expandedFaild.AddRange(tmp);
                }

                if (minRadius > 0)
                {
                    // minRadius is in millimetres, so the area is multiplied by 1000000 to reach
                    // square microns, e.g. 0.5 mm gives about 785398.
                    double minArea = Math.PI * minRadius * minRadius * 1000000.0;
                    var expandedFaildFilter =
                        new Func<ExPolygon, bool>(p => Area(p.contour) >= minArea);

                    var expandedFaild2 = expandedFaild.Where(expandedFaildFilter).ToList();

                    expandedFaild = new ExPolygons();
                    expandedFaild.AddRange(expandedFaild2);
                }

                // If clipping or the area filter removed every piece, the original extents come
                // back, neither expanded nor clipped.
                return expandedFaild.Count > 0 ? expandedFaild : extents;
            }
            catch (Exception)
            {
                return extents; // Return original extents on error
            }
        }

        private static double GetRadius(SupportNode node, TreeSupportConfig config)
        {
            // The config is ignored, so chord scaling depends only on node.Radius.
            return node.Radius;
        }
    }
}
