/*
 * Builds the printed content of one support island and runs overhang detection over a stack of
 * support layers. For an island, the fill type and interface flag pick the path. The gcode fill
 * type turns the raw contour edges into perimeters. Other fill types can generate inset shells and
 * bound the infill by the polygons that step returns, with the pattern chosen by the two producer
 * lookups. Overhang detection first appends offset outlines to each layer's ExtrudableOutlines. It
 * then handles every layer in parallel through a shared context that writes into an OverhangLayer
 * array aligned by index, and finally packages those regions with the elapsed time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using InfillHelper = Cyrinia.Aura.Engine.Util.GeometryBasics.InfillHelper;
using MSClipperLib;
using Polygon = System.Collections.Generic.List<MSClipperLib.IntPoint>;
using PolygonContour = System.Collections.Generic.List<System.Collections.Generic.List<MSClipperLib.IntPoint>>;
using Polygons = System.Collections.Generic.List<System.Collections.Generic.List<System.Collections.Generic.List<MSClipperLib.IntPoint>>>;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        /// <summary>
        /// Turns a point ring into a closed chain of segments, one per point, where the last point
        /// links back to the first. A null list or one with fewer than two points gives an empty
        /// list. For points A, B, C the result is A→B, B→C, C→A. With exactly two points it gives
        /// A→B and B→A.
        /// </summary>
        public static List<Segment> GetSegmentPolygonFromPolygon(List<IntPoint> polygon)
        {
            IntPoint next;
            Segment nextSegment;
            List<Segment> segments = new List<Segment>();

            if (polygon != null && polygon.Count >= 2)
            {
                for (int i = 0; i < polygon.Count; i++)
                {
                    var current = polygon[i];
                    // The modulo wraps the final index to 0, which is what closes the ring without
                    // a separate step after the loop.
                    next = polygon[(i + 1) % polygon.Count];

                    nextSegment = new Segment
                    {
                        StartPoint = current,
                        EndPoint = next,
                    };
                    segments.Add(nextSegment);
                }
            }

            return segments;
        }

        /// <summary>
        /// Maps each polygon of the contour to its own segment chain, in the same order, so the
        /// outer list lines up index for index with the contour's polygons.
        /// </summary>
        public static List<List<Segment>> GeneratePerimetersFromContour(List<List<IntPoint>> contour)
        {
            List<List<Segment>> perimeters = new List<List<Segment>>();

            foreach (var area in contour)
            {
                var perimeter = GetSegmentPolygonFromPolygon(area);
                perimeters.Add(perimeter);
            }

            return perimeters;
        }


        /// <summary>
        /// Generates support island content including perimeters, infills, and contours
        /// </summary>
        /// <param name="sessionSet">Settings for support generation</param>
        /// <param name="supportIsland">Island contour polygons</param>
        /// <param name="isInterface">Whether this is an interface layer</param>
        /// <param name="insetPlasticHelper">Helper for generating insets</param>
        /// <param name="infillHelper">Helper for generating infills</param>
        /// <param name="layerIndex">Layer index for infill generation</param>
        /// <returns>Complete support island content</returns>
        public static SupportIslandContent GenerateSupportIslandContent(
            SessionSet sessionSet,
            PolygonContour supportIsland,
            bool isInterface,
            InsetPlasticHelper insetPlasticHelper,
            InfillHelper.InfillHelperPlastic infillHelper,
            int layerIndex)
        {
            //GCODE INFILL


            if (sessionSet.Profile.SupportFillType == SupportInfillType.gcode)
            {
                // Only non-interface layers get infill in the gcode path; interface layers fall
                // through to the else branch and get perimeters only.
                if (isInterface == false)
                {
                    // In this path the perimeters are the island's own edges, with no inset, so
                    // the infill below is bounded by the same outline the perimeters trace.
                    var supportIslandPerimeters = GeneratePerimetersFromContour(supportIsland);

                    var allPolygons = new Polygons();
                    var interface_type = sessionSet.Profile.SupportInterfaceFillType;
                    // Inside this branch isInterface is false, so these two choices always resolve
                    // to the regular fill density and the regular extrusion width.
                    var infillDensity = isInterface ? sessionSet.Profile.SupportInterfaceFillDensity : sessionSet.Profile.SupportFillDensity;
                    var extrusionWidth = isInterface ? sessionSet.Profile.SupportEWUMInterface : sessionSet.Profile.SupportEWUMRegular;

                    // The producer is looked up by the interface fill type even here, so the
                    // pattern follows SupportInterfaceFillType rather than SupportFillType.
                    Func<Polygons, long, int, double, long, int, double, long, List<List<Segment>>> func = GetInterfaceInfillProducer(interface_type, infillHelper);

                    allPolygons.Add(supportIsland);
                    var angle = sessionSet.Profile.SupportFillAngle;
                    // Alternates the pattern direction by layer parity. With SupportFillAngle 45,
                    // layer 2 uses 45 and layer 3 uses 135, so adjacent layers cross each other.
                    var leAngle = layerIndex % 2 == 0
                     ? 0
                     : 90;

                    var RotAngle = angle + leAngle;

                    var supportIslandInfill = func(
                        allPolygons,
                        extrusionWidth,
                        infillDensity,
                        RotAngle,
                        sessionSet.Profile.InfillExtensionIntoPerimeters.ToUM(),
                        layerIndex,
                        0,
                        0
                    );

                    // The infill is post-processed in place with ClearPolygons and the argument
                    // 100 before it is stored, as is done in every path that builds infill here.
                    supportIslandInfill.ClearPolygons(100);

                    return new SupportIslandContent
                    {
                        Perimeters = supportIslandPerimeters,
                        Infills = supportIslandInfill,
                        Contour = supportIsland
                    };
                }
                else
                {
                    // Interface islands in the gcode path get only their contour edges; Infills is
                    // left unassigned in the returned content.
                    var supportIslandPerimeters = GeneratePerimetersFromContour(supportIsland);

                    return new SupportIslandContent
                    {
                        Perimeters = supportIslandPerimeters,
                        Contour = supportIsland
                    };
                }
            }

            //NON GCODE INFILL

            var extrusionWidthType = isInterface ? sessionSet.Profile.SupportInterfaceFillDensity : sessionSet.Profile.SupportFillDensity;

            // The interface and regular profiles keep separate shell counts, so an island can have
            // shells on regular layers and none on interface layers.
            var supportShellLoopsCount = isInterface ? sessionSet.Profile.SupportInterfaceShellLoopsCount : sessionSet.Profile.SupportShellLoopsCount;

            // One width serves for both the shells and the infill lines below. The variable
            // extrusionWidthType holds the fill density and is passed in the density position.
            var extrusionWidthShell = isInterface
                        ? sessionSet.Profile.SupportEWUMInterface
                        : sessionSet.Profile.SupportEWUMRegular;

            var Shells = new List<List<Segment>>();

            var boundaryPolygons = new Polygons();

            // With a shell count of zero, no insets are generated: Shells stays empty and the
            // infill fills the whole island.
            if (supportShellLoopsCount > 0)
            {
                var (
                    perimeters,
                    extrusionOutlines,
                    partialOutlines,
                    partitionedPerimeterSpace
                ) = insetPlasticHelper.GenerateInsets(
                    extrusionWidthShell,
                    supportShellLoopsCount,
                    supportIsland,
                    false,
                    true,
                    false
                );

                // The infill is bounded by the polygons returned from the inset step and not by
                // the island itself, so the infill keeps clear of the shells.
                boundaryPolygons.AddRange(perimeters); // Offsetting generates new polygons, so we need to add them to take effect
                // Partial outlines are added before the full extrusion outlines, so Shells lists
                // them first.
                Shells.AddRange(partialOutlines.Flatten());
                Shells.AddRange(extrusionOutlines.Flatten());
            }
            else
            {
                boundaryPolygons.Add(supportIsland);
            }

            if (isInterface)
            {
                var interface_type = sessionSet.Profile.SupportInterfaceFillType;
                // Interface layers use a fixed 90-degree turn from the support angle on every
                // layer, unlike the per-layer alternation in the gcode path.
                var angle = sessionSet.Profile.SupportFillAngle + 90;

                var infill = GetInterfaceInfillProducer(interface_type, infillHelper)(
                    boundaryPolygons,
                    extrusionWidthShell,
                    extrusionWidthType,
                    angle,
                    sessionSet.Profile.InfillExtensionIntoPerimeters.ToUM(),
                    layerIndex,
                    0,
                    0
                );

                infill.ClearPolygons(100);

                return new SupportIslandContent
                {
                    Perimeters = Shells,
                    Infills = infill,
                    Contour = supportIsland
                };
            }
            else
            {
                // The gcode value never reaches this lookup, because that fill type returns
                // earlier. The other enum values go through GetInfillProducer.
                var material_support_infill_type = sessionSet.Profile.SupportFillType;
                var angle = sessionSet.Profile.SupportFillAngle;

                // Make support infill paths
                var infill = GetInfillProducer(material_support_infill_type, infillHelper)(
                    boundaryPolygons,
                    extrusionWidthShell,
                    extrusionWidthType,
                    angle,
                    sessionSet.Profile.InfillExtensionIntoPerimeters.ToUM(),
                    layerIndex,
                    0,
                    0
                );

                infill.ClearPolygons(100);

                return new SupportIslandContent
                {
                    Perimeters = Shells,
                    Infills = infill,
                    Contour = supportIsland
                };
            }
        }


        /// <summary>
        /// Maps a support fill type to a method of the given infill helper, bound as a delegate
        /// with the eight-parameter shape that every call site in this file fills. Tree maps to the
        /// same line producer as line. Any value without an arm, gcode included, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        static Func<Polygons, long, int, double, long, int, double, long, List<List<Segment>>> GetInfillProducer(SupportInfillType infillType, InfillHelper.InfillHelperPlastic infillHelper)
        {
            return infillType switch
            {
                SupportInfillType.zigZag => infillHelper.GetZigZagInfill,
                SupportInfillType.grid => infillHelper.GetGridInfill,
                SupportInfillType.line => infillHelper.GetLineInfill,
                // tree areas take the tree config's fill pattern, rectilinear
                SupportInfillType.Tree => infillHelper.GetLineInfill,
                _ => throw new ArgumentOutOfRangeException(nameof(infillType), infillType, null)
            };
        }


        /// <summary>
        /// Works the same as GetInfillProducer for interface fill types. It has no Tree arm, so
        /// only zigZag, grid and line resolve, and any other value throws.
        /// </summary>
        static Func<Polygons, long, int, double, long, int, double, long, List<List<Segment>>> GetInterfaceInfillProducer(InterfaceSupportInfillType infillType, InfillHelper.InfillHelperPlastic infillHelper)
        {
            return infillType switch
            {
                InterfaceSupportInfillType.zigZag => infillHelper.GetZigZagInfill,
                InterfaceSupportInfillType.grid => infillHelper.GetGridInfill,
                InterfaceSupportInfillType.line => infillHelper.GetLineInfill,
                _ => throw new ArgumentOutOfRangeException(nameof(infillType), infillType, null)
            };
        }

        /// <summary>
        /// Builds island content for the FL variant. It uses its own extrusion width and always
        /// lays line infill at density 100 at the support angle plus 90, passed through
        /// RecalculateAngle. The shells follow the same inset rules as regular layers and use the
        /// regular shell count.
        /// </summary>
        public static SupportIslandContent GenerateFLSupportIslandContent(
            SessionSet sessionSet,
            PolygonContour supportIsland,
            InsetPlasticHelper insetPlasticHelper,
            InfillHelper.InfillHelperPlastic infillHelper,
            int layerIndex)
        {
            var objectExtrusionWidth = sessionSet.Profile.SupportEWUMFL;
            var objectAngle = InfillHelper.InfillHelperUtil.RecalculateAngle(sessionSet.Profile.SupportFillAngle + 90);

            var supportShellLoopsCount = sessionSet.Profile.SupportShellLoopsCount;

            var objectPerimeters = new List<List<Segment>>();

            Polygons boundaryPolygons;

            if (supportShellLoopsCount > 0)
            {
                var (
                    perimeters,
                    extrusionOutlines,
                    partialOutlines,
                    partitionedPerimeterSpace
                ) = insetPlasticHelper.GenerateInsets(
                    objectExtrusionWidth,
                    supportShellLoopsCount,
                    supportIsland,
                    false,
                    true,
                    false
                );

                // The inset result is used directly as the infill boundary, so infill stays inside
                // the generated shells.
                boundaryPolygons = perimeters;

                objectPerimeters.AddRange(partialOutlines.Flatten());
                objectPerimeters.AddRange(extrusionOutlines.Flatten());
            }
            else
            {
                boundaryPolygons = new Polygons { supportIsland };
            }

            // The density argument is fixed at 100 here instead of coming from the profile, so
            // this path does not follow the configured support density.
            var flInfill = infillHelper.GetLineInfill(
                boundaryPolygons,
                objectExtrusionWidth,
                100,
                objectAngle,
                sessionSet.Profile.InfillExtensionIntoPerimeters.ToUM(),
                layerIndex,
                0, 
                0
            );

            flInfill.ClearPolygons(100);

            return new SupportIslandContent
            {
                Perimeters = objectPerimeters,
                Infills = flInfill,
                Contour = supportIsland
            };
        }


        /// <summary>
        /// Detects overhangs in support layers using a bottom-top overlap algorithm.
        /// This method processes layers in parallel for improved performance.
        /// </summary>
        /// <param name="layers">List of support layer data to process</param>
        /// <param name="sessionSet">Profile settings containing overhang detection configuration</param>
        /// <param name="token">Cancellation token for async operations</param>
        /// <param name="progressCallback">Optional callback for progress reporting</param>
        /// <returns>Result containing overhang detection statistics</returns>
        public static async Task<OverhangDetectionResult> DetectOverhangsAsync(
            List<SupportLayerData> layers,
            SessionSet sessionSet,
            CancellationToken token = default,
            Action<int> progressCallback = null)
        {
            // An empty list is rejected with ArgumentNullException as well, so callers must guard
            // against both null and empty.
            if (layers == null || layers.Count == 0)
            {
                throw new ArgumentNullException(nameof(layers), "Layers cannot be null or empty");
            }

            var config = sessionSet.Profile;

            // This checks the Profile and not the sessionSet itself, so a null sessionSet fails on
            // the preceding property access instead of here.
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config), "Configuration cannot be null");
            }

            // Create overhang detection configuration from session settings
            var overhangConfig = CreateOverhangDetectionConfigFromSessionSet(sessionSet);
            // The stopwatch starts before the offset pass, so the reported time covers both the
            // outline offsetting and the per-layer detection.
            var timer = System.Diagnostics.Stopwatch.StartNew();
            // One empty region per input layer, so regions[i] always belongs to layers[i]. The
            // parallel workers rely on this alignment to write results without a lookup.
            var regions = layers.Select(_ => new OverhangLayer()).ToArray();

            // the detection compares the extrudable outlines, which the offset fills
            OffsetAndPreserveDetails(
                layers,
                overhangConfig.ExtrusionWidth
            );

            // Perform overhang detection on all layers
            ProcessOverhangLayers(
                layers,
                sessionSet,
                regions,
                overhangConfig,
                token,
                progressCallback
            );

            // All the work above runs synchronously. Task.FromResult only wraps the finished
            // result, so the returned task is already complete when this method returns.
            return await Task.FromResult(result: BuildOverhangResult(regions, timer.Elapsed));
        }

        /// <summary>
        /// Creates overhang detection configuration from session settings
        /// </summary>
        public static OverhangDetectionConfig CreateOverhangDetectionConfigFromSessionSet(SessionSet sessionSet)
        {
            if (sessionSet == null)
                throw new ArgumentNullException(nameof(sessionSet));

            // Converts the profile's micron width to millimetres by dividing by 1000. For example,
            // 400 becomes 0.4. The threshold angle is taken from the tree support setting without
            // conversion.
            var extrusionWidth = sessionSet.Profile.SupportEWUMRegular / 1000.0; // Convert microns to mm
            var thresholdAngle = sessionSet.Profile.TreeSupportThresholdAngle;

            return new OverhangDetectionConfig
            {
                DetectSharpTails = true, // Always detect sharp tails for better support quality
                RemoveSmallOverhangs = false, // Preserve all overhangs including small details  
                ExtrusionWidth = extrusionWidth,
                SupportCriticalRegionsOnly = false, // Detect all support-critical areas
                SupportThresholdAngle = thresholdAngle
            };
        }

        /// <summary>
        /// Offsets support layers inward to preserve boundary details while filling gaps.
        /// This is particularly useful for bridging disconnected support islands.
        /// </summary>
        /// <param name="layers">Support layers to process</param>
        /// <param name="extrusionWidth">Width of extrusion for offset calculation (in mm)</param>
        public static void OffsetAndPreserveDetails(List<SupportLayerData> layers, double extrusionWidth)
        {
            // For each layer with a non-empty BorderInset0, offsets the islands by minus half the
            // extrusion width and then by plus half, each with square joins and the argument 2.
            // The result is converted back to islands and appended to ExtrudableOutlines.
            if (layers == null || layers.Count == 0)
                return;

            foreach (var layer in layers)
            {
                if (layer.BorderInset0 != null && layer.BorderInset0.Any())
                {
                    // The millimetre width is halved and divided by 1000 again before offsetting.
                    // For a width of 0.4 this gives -0.0002 for the inner call and +0.0002 for the
                    // outer call.
                    var difference = GeometryUtils.OffsetEx(
                        GeometryUtils.OffsetEx(
                            IslandsToExPolygons(layer.BorderInset0),
                            ((float)(-extrusionWidth / 2) / 1000f),
                            JoinType.jtSquare,
                            2
                        ),
                        ((float)(extrusionWidth / 2) / 1000f),
                        JoinType.jtSquare,
                        2
                    );

                    var islands = ExPolygonsToIslands(difference);

                    // The islands are appended, not replaced. Entries already in
                    // ExtrudableOutlines stay, and a second call on the same layers adds a second
                    // copy.
                    layer.ExtrudableOutlines.AddRange(islands);
                }
            }
        }

        /// <summary>
        /// Processes layers in parallel for overhang detection
        /// </summary>
        static void ProcessOverhangLayers(
            List<SupportLayerData> layers,
            SessionSet sessionSet,
            OverhangLayer[] regions,
            OverhangDetectionConfig config,
            CancellationToken token,
            Action<int> progressCallback)
        {
            // The context carries everything the parallel body needs: the layers, the config, the
            // shared regions array, the token and the callback. Every iteration reads the same
            // instance.
            var context = new OverhangDetectionContext();
            context.CancelToken = token;
            context.Layers = layers;
            context.Config = config;
            context.Regions = regions;
            context.ProgressCallback = progressCallback;

            if (context.Layers == null || context.Layers.Count == 0)
                return;

            // Runs ProcessOverhangLayer once for each index from 0 up to the layer count, with
            // iterations possibly running concurrently. The overload passes a ParallelLoopState
            // that the body can use to stop the loop.
            Parallel.For(0, context.Layers.Count, new Action<int, ParallelLoopState>(context.ProcessOverhangLayer));
        }

        /// <summary>
        /// Calculates the appropriate negative Z-bridge value for detected overhangs
        /// </summary>
        static long ComputeOverhangLength(
            SupportLayerData overhangLayer,
            SupportLayerData supportLayer,
            OverhangDetectionConfig config)
        {
            // Gives the horizontal reach an overhang can bridge over the Z gap at the threshold
            // angle, capped at one extrusion width in microns.
            var thresholdAngle = config.ThresholdRad;

            double tanThreshold = Math.Tan(thresholdAngle);

            // A tangent near zero would make the division below blow up. In that case the method
            // returns the full extrusion width instead.
            if (Math.Abs(tanThreshold) < 1e-10)
            {
                return config.ExtrusionWidthMicrons;
            }

            int overhangZ = overhangLayer.AbsoluteZUM;
            int supportZ = supportLayer.AbsoluteZUM;

            // The Z difference is computed in integer microns, divided by the tangent, and then
            // truncated toward zero. For a 200 µm gap at 45 degrees (tangent 1) this gives 200; at
            // 60 degrees (tangent about 1.732) it gives 115.
            var zBridge = (long)((overhangZ - supportZ) / tanThreshold);

            // With a 400 µm width the 200 result is kept and anything above 400 is cut to 400. A
            // support layer above the overhang layer gives a negative value, which Min passes
            // through unchanged.
            return Math.Min(zBridge, config.ExtrusionWidthMicrons);
        }
    }
}
