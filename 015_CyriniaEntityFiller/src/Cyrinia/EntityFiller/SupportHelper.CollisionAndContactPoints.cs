/*
 * Builds support geometry for one slicing pass, working in integer microns, with millimetre
 * settings converted through GeometryUtils.MMToMicrons. Collision regions come from growing a
 * layer's extrudable outlines outward by the XY clearance. Contact point generation runs on a
 * worker task: it first marks point roles on every layer, then hands the layers, overhang regions
 * and session to a ContactPointsBuilder. Most failure paths return an empty list or the caller's
 * unchanged input rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MSClipperLib;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// ساختن پایه‌های پشتیبانی و نقاط تماس
    /// </summary>
    public static partial class SupportHelper
    {
        #region قاب های holester
        #endregion

        #region قاب های holester
        /// <summary>
        /// An out-of-range layerIndex, a layer with no extrudable outlines, or a failed offset all
        /// give an empty list, so callers cannot tell an error from a layer with nothing to avoid.
        /// </summary>
        private static List<List<List<IntPoint>>> GetCollisionIslands(List<SupportLayerData> layers, long xyDistance, int layerIndex, TreeSupportConfig setting)
        {
            if (layerIndex < 0 || layerIndex >= layers.Count)
            {
                return new List<List<List<IntPoint>>>();
            }

            var modelOutlines = GetExtrudableOutlines(layers[layerIndex]);
            if (modelOutlines == null || !modelOutlines.Any())
            {
                return new List<List<List<IntPoint>>>();
            }

            long radiusMicrons = GeometryUtils.MMToMicrons(setting.BaseRadiusMM);
            // The grow distance is the configured XY clearance in microns plus the caller's extra
            // xyDistance, which is already in microns.
            long offsetXY = GeometryUtils.MMToMicrons(setting.SupportXYDistanceMM) + xyDistance;

            var collisionIslands = new List<List<List<IntPoint>>>();

            try
            {
                const int jt = 10;
                collisionIslands = PolygonHelper.Offset(modelOutlines, offsetXY, jt, false);

                if (collisionIslands == null || !collisionIslands.Any())
                {
                    return new List<List<List<IntPoint>>>();
                }
            }
            catch (Exception)
            {
                // Any exception from the offset is swallowed and treated as "no collision
                // islands".
                return new List<List<List<IntPoint>>>();
            }

            return collisionIslands;
        }

        /// <summary>
        /// A non-empty list is returned as the layer's own object, so callers that change it change
        /// the layer's data; null and empty both give a fresh empty list.
        /// </summary>
        private static List<List<List<IntPoint>>> GetExtrudableOutlines(SupportLayerData layerData)
        {
            if (layerData.ExtrudableOutlines != null && layerData.ExtrudableOutlines.Any())
            {
                return layerData.ExtrudableOutlines;
            }

            return new List<List<List<IntPoint>>>();
        }

        /// <summary>
        /// Reports how many entries the class-wide CollisionCache holds at the moment of the call.
        /// </summary>
        public static int GetCollisionCacheSize()
        {
            return CollisionCache.Count;
        }
        #endregion

        #region GenerateContactPointsAsync
        /// <summary>
        /// The token is checked once before the role loop and again through Task.Run, not inside
        /// the loop. Roles are marked for each layer in ascending order before the builder runs, so
        /// the builder sees every layer already marked.
        /// </summary>
        public static Task<ContactPointsResult> GenerateContactPointsAsync(List<SupportLayerData> layers, List<OverhangRegion> overhangRegions, SessionSet sessionSet, CancellationToken token)
        {
            return Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();

                for (int layerIndex = 0; layerIndex < layers.Count; layerIndex++)
                {
                    var layer = layers[layerIndex];

                    MarkPointRolesForLayer(layer, layers, sessionSet);
                }

                return new ContactPointsBuilder { Session = sessionSet, Layers = layers, CancelToken = token, OverhangRegions = overhangRegions }.BuildContactPoints();
            }, token);
        }

        #endregion

        #region شبکه نقاط تماس
        /// <summary>
        /// Gathers every point of every layer's BorderInset0 to find one bounding box, then lays a
        /// square grid rotated 22 degrees about the box centre. The grid keeps only points inside
        /// the box, not inside the outlines, and each point has Z = 0.
        /// </summary>
        private static List<IntPoint> SampleInteriorPoints(List<SupportLayerData> layers, TreeSupportConfig setting)
        {
            var contactPoints = new List<IntPoint>();

            // 1. تدارک داده‌های لایه‌ها
            foreach (var layer in layers)
            {
                foreach (var region in layer.BorderInset0)
                    foreach (var outline in region)
                        contactPoints.AddRange(outline);
            }

            if (!contactPoints.Any()) return new List<IntPoint>();

            
            long minX = contactPoints.Min(p => p.X);
            long maxX = contactPoints.Max(p => p.X);
            long minY = contactPoints.Min(p => p.Y);
            long maxY = contactPoints.Max(p => p.Y);

            var bbox = BoundingBox2D.FromMicrons(minX, minY, maxX, maxY);

            double angle = 22 * Math.PI / 180.0;
            
            // The spacing is the larger of the point spread and half the max bridge length; for
            // example, 2 mm spread and 10 mm bridge give a 5 mm step.
            long step = Math.Max(GeometryUtils.MMToMicrons(setting.PointSpreadMM), GeometryUtils.MMToMicrons(setting.MaxBridgeLengthMM / 2d));

            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            var center = bbox.Center;
            var wh = new Point2D(bbox.WidthMicrons, bbox.HeightMicrons);
            // These are the half-extents needed to cover the box after rotation; for example, a
            // 100 by 0 box with cos ≈ 0.927 and sin ≈ 0.375 gives 46 by 18.
            var hw = new Point2D((long)((wh.X * Math.Abs(cos) + wh.Y * Math.Abs(sin)) / 2), (long)((wh.X * Math.Abs(sin) + wh.Y * Math.Abs(cos)) / 2));

            var temp = new List<IntPoint>();

            for (long bx = -hw.X; bx < hw.X; bx += step)
            {
                for (long by = -hw.Y; by < hw.Y; by += step)
                {
                    long x = (long)(bx * cos - by * sin);
                    long y = (long)(bx * sin + by * cos);
                    var pt = new IntPoint(x + center.X, y + center.Y, 0L);
                    var cand = new Point2D(x + center.X, y + center.Y);
                    // The corners of the rotated scan area stick out of the box, and candidates
                    // there are dropped.
                    if (!bbox.Contains(cand)) continue;
                    temp.Add(pt);
                }
            }
            return temp;
        }
        #endregion

        #region تحقق امکان پشتیبانی برای نقطه
        public static List<List<IntPoint>> SafeOffsetInc1(List<List<IntPoint>> shape, long offsetMicrons, List<List<List<IntPoint>>> forbiddenIslands, long minFeatureSize, int layerIndex)
        {
            // A null or empty shape is returned as it is.
            if (shape == null || !shape.Any()) return shape;
            if (forbiddenIslands == null || !forbiddenIslands.Any())
            {
                var fallback = GeometryUtils.OffsetIsland(shape, offsetMicrons, true);
                if (fallback == null) fallback = shape;
                return fallback;
            }
            var offsetShape = GeometryUtils.OffsetIsland(shape, offsetMicrons, true);
            if (offsetShape == null || !offsetShape.Any())
                return shape; // Fallback if offset fails

            var differenceResult = GeometryUtils.DifferenceIslands(offsetShape, forbiddenIslands);
            if (differenceResult == null || !differenceResult.Any())
                return shape; // Fallback if difference fails

            double differenceArea = GeometryUtils.CalculateIslandNetArea(differenceResult);
            double originalArea = GeometryUtils.CalculateIslandNetArea(shape);
            // The clipped result is kept only if it retains at least half the original shape's net
            // area; for example, an original of 100 and a difference of 40 returns the unoffset
            // original.
            if (differenceArea < originalArea * 0.5)
            {
                return shape;
            }
            
            return differenceResult;
        }
        #endregion
    }
}
