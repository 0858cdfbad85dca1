/*
 * Grows tree-support branches down one layer at a time, with positions in microns and most
 * distance tests done in millimetres. ConnectBranchUntilBuildplate moves a circle node by
 * combining a push out of avoidance or obstacle areas with a pull toward valid spanning-tree
 * neighbours, clamps the move to one layer's step, and appends a child node.
 * ConnectBranchToAbstractCircle appends a fading circle at the same position, and
 * ConnectBranchToPolygon carries a polygon node down, nudging it out of the model when needed.
 * Each connector appends to the shared per-layer lists and bumps the node counter inside the
 * caller's lock, so they can run from parallel loops. SetupProcessingContext wraps its inputs in a
 * SupportBuildState and runs ProcessNode on every node in parallel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Produces the child of a circle node on layerIndex, or marks the node invalid and adds
        /// nothing. The child's offset is a step-limited sum of an avoidance push (moveDir) and a
        /// neighbour pull (smoothShiftDir), weighted differently by the strong, slim and
        /// buildplate-only settings.
        /// </summary>
        private static void ConnectBranchUntilBuildplate(
            SupportNode node,
            MinimumSpanningTree mst,
            Dictionary<Point2D, SupportNode> allSupportNodes,
            List<List<SupportNode>> supportNodes,
            int printZ,
            int layerIndex,
            List<SupportLayerData> layersData,
            TreeSupportConfig settings,
            int iter,
            object lockObject,
            ref int nodeCount,
            List<List<IntPoint>> bufferedBoundary,
            ConcurrentDictionary<(Point2D, Point2D), bool> cachedCanConnect,
            AvoidanceCache avoidanceCache)
        {
            // From the second iteration on, a node inside the zero-radius collision at printZ is
            // dropped when it sits at least its own radius from the boundary, or when its link to
            // the parent crosses the buffered boundary.
            if (iter > 0)
            {
                var layerBoundarys = GeometryUtils.IslandsToPolygons(
                    GetCollision2(layersData, 0, printZ, settings));
                if (GeometryUtils.IsPointInPolygons(node.Position, layerBoundarys))
                {
                    var boundaryPoint = GeometryUtils.ProjectionOnto(layerBoundarys, node.Position);
                    if (GeometryUtils.DistanceMicronsMM(node.Position, boundaryPoint) >= node.Radius)
                    {
                        node.Valid = false;
                        return;
                    }
                    if (node.Parent != null &&
                        GeometryUtils.LineIntersectsPolygons(node.Position, node.Parent.Position, bufferedBoundary))
                    {
                        node.Valid = false;
                        return;
                    }
                }
            }

            bool isStrong = settings.IsStrong;
            bool isSlim = settings.IsSlim;
            bool buildplateOnly = settings.IsBuildOnBuildplateOnly;
            var adjacentNodes = mst.GetAdjacentNodes(node.Position);
            double layerHeightMM = GetLayerHeightMm(layersData, layerIndex);
            // startDist is the one-layer move limit in microns, and maxDist is its square in mm²
            // so later checks can compare squared lengths without a square root; for a 0.8 mm
            // step, startDist is 800 and maxDist is 0.64.
            long startDist = GeometryUtils.MMToMicrons(node.GetMaxMoveDistance(settings, layerHeightMM, 1));
            double startDistMM = startDist / 1000.0;
            double maxDist = startDistMM * startDistMM;
            double branchRadius = GetBranchRadius(node.DistanceToTopMM + GetLayerHeightMm(layersData, printZ), settings, layersData);
            // One step plus 0.5 mm plus one micron, so 800 becomes 1301; used both to inflate
            // obstacles and to cap the escape move.
            long safeDist = startDist + GeometryUtils.MMToMicrons(0.5) + 1L;
            Point2D moveDir = Point2D.Zero;
            double moveMag = 0;
            double movePower = 0;
            Point2D origin = node.Position;
            var avoidance = avoidanceCache.GetAvoidance(layerIndex, branchRadius);

            if (avoidance.Count > 0)
            {
                var closest = GeometryUtils.ProjectionOnto(avoidance, node.Position);
                var toClosest = new Point2D(closest.X - node.Position.X, closest.Y - node.Position.Y);
                double closestDistSqr = (double)toClosest.X * toClosest.X + (double)toClosest.Y * toClosest.Y;
                double closestDistSqrMM = closestDistSqr / 1e6;
                bool crossesBoundary = GeometryUtils.LineIntersectsPolygons(node.Position, closest, bufferedBoundary);
                bool insideAvoidance = GeometryUtils.IsPointInPolygons(node.Position, avoidance);

                // The direct move to the nearest avoidance point is taken only if the node lies
                // inside the avoidance area, the segment does not cross the buffered boundary, and
                // the squared distance is within maxDist times printZ squared; with maxDist 0.64
                // and printZ 3, that is 5.76 mm², or 2.4 mm.
                if (!crossesBoundary && closestDistSqrMM <= maxDist * (printZ * printZ) && insideAvoidance)
                {
                    moveDir = toClosest;
                    moveMag = closestDistSqr;
                    movePower = closestDistSqrMM;
                }
                else
                {
                    // Fallback: inflate the branch-radius collision by safeDist and try to move
                    // the node out of it; a zero-length result counts as no move.
                    var obstacles = GeometryUtils.IslandsToPolygons(
                        GetCollision(layersData, branchRadius, layerIndex, settings));
                    var inflatedObs = GeometryUtils.OffsetPolygons(obstacles, safeDist);
                    var safePosition = node.Position;
                    bool moveSuccess = GeometryUtils.MoveOutPolygons(inflatedObs, ref safePosition, safeDist, safeDist);

                    if (moveSuccess && (safePosition.X != node.Position.X || safePosition.Y != node.Position.Y))
                    {
                        double dx = safePosition.X - node.Position.X;
                        double dy = safePosition.Y - node.Position.Y;
                        double distToSafePositionSqr = dx * dx + dy * dy;
                        double maxDistToSafePositionSqr = (double)safeDist * safeDist;

                        // An escape longer than safeDist is shortened to exactly safeDist and then
                        // rejected if that shortened point still falls inside the uninflated
                        // obstacles; shorter escapes are kept as they are.
                        if (distToSafePositionSqr > maxDistToSafePositionSqr)
                        {
                            double len = Math.Sqrt(distToSafePositionSqr);
                            dx = dx / len * safeDist;
                            dy = dy / len * safeDist;
                            if (GeometryUtils.IsPointInPolygons(new Point2D(node.Position.X + (long)Math.Round(dx), node.Position.Y + (long)Math.Round(dy)), obstacles))
                            {
                                moveSuccess = false;
                            }
                        }

                        if (moveSuccess)
                        {
                            moveDir = new Point2D((long)Math.Round(dx), (long)Math.Round(dy));
                            moveMag = dx * dx + dy * dy;
                            movePower = moveMag / 1e6;
                        }
                    }
                }
            }

            Point2D smoothShiftDir = Point2D.Zero;
            // The neighbour pull needs the node to be above 0.5 mm and to have spanning-tree
            // neighbours; neighbours missing from allSupportNodes or invalid are skipped.
            if (node.PrintZ > 0.5 && adjacentNodes.Count > 0)
            {
                double sumGX = 0, sumGY = 0;
                int neighborCount = 0;
                double tanTarget = Math.Tan(settings.SupportAngleDegree * Math.PI / 180.0);

                foreach (var adjPos in adjacentNodes)
                {
                    if (!allSupportNodes.TryGetValue(adjPos, out var adjNode)) continue;
                    if (!adjNode.Valid) continue;

                    Point2D gradient;
                    // Polygon neighbours pull toward the nearest point of their overhang rather
                    // than toward their own position.
                    if (adjNode.Type == TreeNodeType.ePolygon && adjNode.Overhang != null)
                    {
                        var projOverhang = GeometryUtils.ProjectionOnto(adjNode.Overhang, origin);
                        gradient = new Point2D(projOverhang.X - origin.X, projOverhang.Y - origin.Y);
                    }
                    else
                    {
                        gradient = new Point2D(adjPos.X - origin.X, adjPos.Y - origin.Y);
                    }

                    double gradX = gradient.X;
                    double gradY = gradient.Y;
                    double d2 = gradX * gradX + gradY * gradY;
                    double dist = Math.Sqrt(d2) / 1000.0;

                    double aR = GetBranchRadius(node.DistanceToTopMM + node.PrintZ, settings, layersData);
                    double rR = GetBranchRadius(adjNode.DistanceToTopMM + adjNode.PrintZ, settings, layersData);
                    // A neighbour is reachable only within the support-angle spread over the
                    // height above 0.5 mm, plus the larger of the two branch radii.
                    double maxMoveDistMM = tanTarget * (node.PrintZ - 0.5) + Math.Max(aR, rR);

                    if (dist > maxMoveDistMM) continue;
                    if (LineIntersectsCached(node.Position, adjPos, bufferedBoundary, cachedCanConnect)) continue;

                    double d2MM = d2 / 1000000.0;
                    // Dividing a micron vector by its squared length in mm² gives a term of length
                    // 1000 divided by the distance in mm: a neighbour 2 mm away adds 500, one 1 mm
                    // away adds 1000.
                    double invLen2 = 1.0 / d2MM;

                    if (!isStrong)
                    {
                        sumGX += gradX * invLen2;
                        sumGY += gradY * invLen2;
                    }

                    if (!isSlim)
                    {
                        // Neighbours closer than 0.4 times PointSpread get a weaker weight of
                        // 0.1·tan, farther ones 0.5·tan.
                        double prefCoeff = (dist < 0.4 * settings.PointSpread) ? (0.1 * tanTarget) : (0.5 * tanTarget);
                        double invLenPref = prefCoeff / d2MM;
                        sumGX += gradX * invLenPref;
                        sumGY += gradY * invLenPref;
                    }

                    neighborCount++;
                }

                if (neighborCount > 0)
                {
                    if (!isStrong)
                    {
                        smoothShiftDir = new Point2D((long)Math.Round(sumGX), (long)Math.Round(sumGY));
                    }

                    // When the node is neither strong nor slim, this result replaces the one set
                    // just above.
                    if (!isSlim)
                    {
                        double magSq = sumGX * sumGX + sumGY * sumGY;
                        double mag = Math.Sqrt(magSq);

                        if (magSq <= startDist * startDist)
                        {
                            smoothShiftDir = new Point2D((long)Math.Round(sumGX), (long)Math.Round(sumGY));
                        }
                        else
                        {
                            // An oversized pull is rescaled to half of startDist; with startDist
                            // 800 and a magnitude of 2000, nF is 0.4 and the result is 400 microns
                            // long.
                            double nF = startDist / mag;
                            smoothShiftDir = new Point2D((long)Math.Round(sumGX * nF * 0.5), (long)Math.Round(sumGY * nF * 0.5));
                        }
                    }
                }
            }

            Point2D movement;
            // Buildplate-only mode adds a doubled avoidance push; non-strong mode doubles the pull
            // instead and adds the push divided by its squared length in mm².
            if (buildplateOnly)
            {
                movement = new Point2D(smoothShiftDir.X + moveDir.X * 2, smoothShiftDir.Y + moveDir.Y * 2);
            }
            else if (!isStrong)
            {
                // A 1 mm push (1000 microns, movePower 1) is added unchanged, while a 2 mm push
                // (movePower 4) adds only 500 microns, so nearer avoidance pushes harder.
                if (movePower > 1e-9)
                {
                    double invMP = 1.0 / movePower;
                    movement = new Point2D(
                        smoothShiftDir.X * 2 + (long)Math.Round(moveDir.X * invMP),
                        smoothShiftDir.Y * 2 + (long)Math.Round(moveDir.Y * invMP));
                }
                else
                {
                    movement = new Point2D(smoothShiftDir.X * 2, smoothShiftDir.Y * 2);
                }
            }
            else if (moveMag > 1e-9)
            {
                // In strong mode the push is added only when its cosine with the pull is at least
                // 0.2, or when there is no pull; otherwise the pull alone is used.
                double mSmoothMag = Math.Sqrt(
                    (double)smoothShiftDir.X * smoothShiftDir.X +
                    (double)smoothShiftDir.Y * smoothShiftDir.Y);
                double mMoveMag = Math.Sqrt(moveMag);

                double alignCos =
                    (mSmoothMag > 1e-9 && mMoveMag > 1e-9)
                    ? ((double)smoothShiftDir.X * moveDir.X
                       + (double)smoothShiftDir.Y * moveDir.Y) / (mSmoothMag * mMoveMag)
                    : 0;

                movement = (alignCos >= 0.2 || (smoothShiftDir.X == 0 && smoothShiftDir.Y == 0))
                    ? new Point2D(moveDir.X + smoothShiftDir.X, moveDir.Y + smoothShiftDir.Y)
                    : smoothShiftDir;
            }
            else
            {
                movement = smoothShiftDir;
            }

            // A move longer than one step is scaled back to startDistMM; with maxDist 1, a (3000,
            // 4000) move of 25 mm² is scaled by 0.2 to (600, 800).
            double movementMag = ((double)movement.X * movement.X + (double)movement.Y * movement.Y) / 1000000.0; // Adjusted to MM^2
            if (movementMag > maxDist)
            {
                double scale = Math.Sqrt(maxDist / movementMag);
                movement = new Point2D((long)Math.Round(movement.X * scale), (long)Math.Round(movement.Y * scale));
            }

            var position = new Point2D(origin.X + movement.X, origin.Y + movement.Y);
            double heightMM = node.DistanceToTopMM + GetLayerHeightMm(layersData, node.LayerIndex);
            double radiusByHeight = GetBranchRadius(heightMM, settings, layersData);
            var layerBoundary = GeometryUtils.IslandsToPolygons(GetCollision(layersData, 0, layerIndex, settings));
            // The child counts as going to the buildplate when its new position lies outside the
            // zero-radius collision of this layer.
            var outsideOfBoundary = !GeometryUtils.IsPointInPolygons(position, layerBoundary);
            var boundaryPointVal = GeometryUtils.ProjectionOnto(layerBoundary, position);
            var distToBoundary = GeometryUtils.DistanceMicronsMM(position, boundaryPointVal);
            // The radius never shrinks: it grows toward the height-based radius, but no further
            // than the distance to the layer boundary.
            var newRadius = Math.Max(node.Radius, Math.Min(radiusByHeight, distToBoundary));

            // The overhang is carried down only while roof layers remain and the list is
            // non-empty; the new list copies the outer list, but the inner point lists are the
            // same objects.
            var newNode = new SupportNode
            {
                Position = position,
                LayerIndex = layerIndex,
                PrintZ = GetLayerZMm(layersData, layerIndex),
                Height = node.Height + GetLayerHeightMm(layersData, node.LayerIndex),
                Radius = newRadius,
                DistanceToTop = node.DistanceToTop + 1,
                DistanceToTopMM = heightMM,
                SupportRoofLayersBelow = node.SupportRoofLayersBelow - 1,
                Overhang = (node.SupportRoofLayersBelow - 1 > 0 ? node.Overhang?.Count > 0 : false)
                    ? new List<List<IntPoint>>(node.Overhang)
                    : null,
                ToBuildplate = outsideOfBoundary,
                Parent = node,
                Valid = true,
                Type = TreeNodeType.eCircle,
                Movement = movement
            };

            // supportNodes and nodeCount are shared across threads, so the append and the
            // increment happen together under the caller's lock.
            lock (lockObject)
            {
                supportNodes[layerIndex].Add(newNode);
                nodeCount++;
            }
        }

        /// <summary>
        /// Adds a fading circle directly below the node, keeping its position and its ToBuildplate
        /// flag.
        /// </summary>
        private static void ConnectBranchToAbstractCircle(
            SupportNode node,
            List<List<SupportNode>> supportNodes,
            int nextLayerIndex,
            List<SupportLayerData> layersData,
            TreeSupportConfig settings,
            object lockObject,
            ref int nodeCount)
        {
            double heightMM = node.DistanceToTopMM + GetLayerHeightMm(layersData, node.LayerIndex);
            double newRadius = GetBranchRadius(heightMM, settings, layersData);
            double nextLayerHeightMM = GetLayerHeightMm(layersData, nextLayerIndex);
            double stepDist = node.GetMaxMoveDistance(settings, nextLayerHeightMM, 1);
            // The height-based radius is reduced by one step's move distance and floored at
            // MinBranchRadiusMM; for example, 2.0 minus 0.3 with a 0.5 floor gives 1.7.
            newRadius = Math.Max(newRadius - stepDist, settings.MinBranchRadiusMM);

            // This can only trigger when MinBranchRadiusMM itself is below 0.001, and then no node
            // is added.
            if (newRadius < 0.001)
            {
                return;
            }

            // Height here adds the next layer's thickness, while DistanceToTopMM adds the node's
            // own layer thickness.
            var newNode = new SupportNode
            {
                Position = node.Position,
                LayerIndex = nextLayerIndex,
                PrintZ = GetLayerZMm(layersData, nextLayerIndex),
                Height = node.Height + GetLayerHeightMm(layersData, nextLayerIndex),
                Radius = newRadius,
                DistanceToTop = node.DistanceToTop + 1,
                DistanceToTopMM = heightMM,
                SupportRoofLayersBelow = node.SupportRoofLayersBelow - 1,
                Overhang = (node.SupportRoofLayersBelow - 1 > 0 ? (node.Overhang != null && node.Overhang.Count > 0) : false)
                    ? new List<List<IntPoint>>(node.Overhang)
                    : null,
                ToBuildplate = node.ToBuildplate,
                Parent = node,
                Valid = true,
                Fading = true,
                Type = TreeNodeType.eCircle
            };

            lock (lockObject)
            {
                supportNodes[nextLayerIndex].Add(newNode);
                nodeCount++;
            }
        }

        /// <summary>
        /// Carries a polygon node down to layerIndex and, when it is not headed for the buildplate,
        /// pushes it out of the model footprint.
        /// </summary>
        private static void ConnectBranchToPolygon(
            SupportNode node,
            List<List<SupportNode>> supportNodes,
            int nextLayerIndex,
            int layerIndex,
            List<SupportLayerData> layersData,
            TreeSupportConfig settings,
            object lockObject,
            ref int nodeCount,
            AvoidanceCache avoidanceCache)
        {
            // Overhang and OriginArea are assigned by reference, so parent and child share the
            // same lists.
            var newNode = new SupportNode
            {
                Position = node.Position,
                LayerIndex = layerIndex,
                PrintZ = GetLayerZMm(layersData, layerIndex),
                Height = node.Height + GetLayerHeightMm(layersData, node.LayerIndex),
                Overhang = node.Overhang,
                OriginArea = node.OriginArea,
                DistanceToTop = node.DistanceToTop + 1,
                DistanceToTopMM = node.DistanceToTopMM + GetLayerHeightMm(layersData, node.LayerIndex),
                SupportRoofLayersBelow = node.SupportRoofLayersBelow - 1,
                ToBuildplate = node.ToBuildplate,
                Parent = node,
                Valid = true,
                Type = TreeNodeType.ePolygon
            };

            // The push-out applies only when the new position lies inside the zero-radius
            // collision for layerIndex; if MoveOutPolygons fails, the node stays where it is.
            if (!node.ToBuildplate)
            {
                var retrievedLayerBoundary = GeometryUtils.IslandsToPolygons(
                    GetCollision2(layersData, 0, layerIndex, settings));
                if (GeometryUtils.IsPointInPolygons(newNode.Position, retrievedLayerBoundary))
                {
                    var originalPosition = newNode.Position;
                    var startPosition = newNode.Position;
                    double heightMM = GetLayerHeightMm(layersData, layerIndex);
                    // The two distance arguments are 0.5 mm plus one micron and one step's move
                    // distance plus that same margin.
                    long moveDist = GeometryUtils.MMToMicrons(node.GetMaxMoveDistance(settings, heightMM, 1))
                                  + GeometryUtils.MMToMicrons(0.5) + 1L;
                    if (GeometryUtils.MoveOutPolygons(
                        retrievedLayerBoundary,
                        ref originalPosition,
                        GeometryUtils.MMToMicrons(0.5) + 1L,
                        moveDist))
                    {
                        long offsetX = originalPosition.X - startPosition.X;
                        long offsetY = originalPosition.Y - startPosition.Y;
                        double currLen = Math.Sqrt((double)offsetX * offsetX + (double)offsetY * offsetY);
                        // A displacement over one micron is extended by another 0.5 mm in the same
                        // direction; a (300, 400) move of length 500 becomes (600, 800).
                        if (currLen > 1)
                        {
                            long extraDist = GeometryUtils.MMToMicrons(0.5);
                            originalPosition = new Point2D(
                                originalPosition.X + (long)(offsetX / currLen * extraDist),
                                originalPosition.Y + (long)(offsetY / currLen * extraDist));
                        }

                        newNode.Position = originalPosition;
                    }
                }
            }

            lock (lockObject)
            {
                supportNodes[layerIndex].Add(newNode);
                nodeCount++;
            }
        }

        /// <summary>
        /// Bundles the inputs into a SupportBuildState with a fresh lock object, processes every
        /// node in parallel, and returns the IndexPair plan held in the state afterwards.
        /// </summary>
        private static IndexPair SetupProcessingContext(
            Dictionary<Point2D, SupportNode> allSupportNodes,
            MinimumSpanningTree mst,
            ConcurrentDictionary<(Point2D, Point2D), bool> cachedCanConnect,
            List<List<IntPoint>> bufferedBoundary,
            List<List<SupportNode>> supportNodes,
            int layerIndex,
            int nextLayerIndex,
            List<SupportLayerData> layersData,
            TreeSupportConfig settings,
            int iterations,
            AvoidanceCache avoidanceCache)
        {
            var state = new SupportBuildState
            {
                Spanning = mst,
                NodeByPoint = allSupportNodes,
                NodeGroups = supportNodes,
                LayerCount = nextLayerIndex,
                Layers = layersData,
                Config = settings,
                StartIndex = layerIndex,
                EndIndex = iterations,
                Avoidance = avoidanceCache,
                Plan = default(IndexPair),
                LockObject = new object()
            };

            // ToList takes a snapshot of the nodes before the parallel loop, so enumeration does
            // not run over the live dictionary while the work proceeds.
            Parallel.ForEach(state.NodeByPoint.Values.ToList(), (node) => state.ProcessNode(node));

            // Plan starts as default(IndexPair), so that is what is returned unless ProcessNode
            // sets it.
            return state.Plan;
        }
    }
}
