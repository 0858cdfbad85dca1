/*
 * Holds the data types that support generation and overhang detection pass between steps, as
 * nested types of the static partial SupportHelper. AvoidanceLayer stores one model's contours
 * twice: as flat polygon lists by kind (outer, hole, island, bridge) and as nested group lists of
 * outer, hole and island contours. Its derived properties answer different questions from
 * different halves of that store, so a caller must fill both halves. OverhangDetectionResult
 * carries classified regions plus success, timing and error state. ContactPointsResult carries
 * support nodes keyed by layer index with summary counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// Support structure generation and overhang detection helpers
    /// </summary>
    public static partial class SupportHelper
    {
        #region Contour Classes

        /// <summary>
        /// Point data used for support avoidance
        /// </summary>
        private partial class AvoidanceData
        {
            /// <summary>
            /// Starts empty rather than null, so code that adds to it needs no null check.
            /// </summary>
            private List<Point2D> points = new List<Point2D>();
        }

        /// <summary>
        /// Contour model containing all layers
        /// </summary>
        private partial class AvoidanceLayer
        {
            /// <summary>
            /// The flat lists hold one polygon per entry. Each polygon is a list of Clipper integer
            /// points.
            /// </summary>
            private List<List<IntPoint>> outerContours = new List<List<IntPoint>>();
            /// <summary>
            /// Group lists add one level of nesting: each entry is a list of polygons. IsEmpty and
            /// GroupLayerCount count these entries.
            /// </summary>
            private List<List<List<IntPoint>>> outerGroups = new List<List<List<IntPoint>>>();
            private List<List<IntPoint>> holeContours = new List<List<IntPoint>>();
            private List<List<List<IntPoint>>> holeGroups = new List<List<List<IntPoint>>>();
            private List<List<IntPoint>> islandContours = new List<List<IntPoint>>();
            private List<List<List<IntPoint>>> islandGroups = new List<List<List<IntPoint>>>();
            /// <summary>
            /// Bridge contours have no group list, so IsEmpty and GroupLayerCount never see them.
            /// </summary>
            private List<List<IntPoint>> bridgeContours = new List<List<IntPoint>>();
            private int layerCount;
            private double extrusionWidth;
            private double layerHeight;

            public List<List<IntPoint>> OuterContours
            {
                get => outerContours;
                set => outerContours = value;
            }

            public List<List<List<IntPoint>>> OuterGroups
            {
                get => outerGroups;
                set => outerGroups = value;
            }

            public List<List<IntPoint>> HoleContours
            {
                get => holeContours;
                set => holeContours = value;
            }

            public List<List<List<IntPoint>>> HoleGroups
            {
                get => holeGroups;
                set => holeGroups = value;
            }

            public List<List<IntPoint>> IslandContours
            {
                get => islandContours;
                set => islandContours = value;
            }

            public List<List<List<IntPoint>>> IslandGroups
            {
                get => islandGroups;
                set => islandGroups = value;
            }

            public List<List<IntPoint>> BridgeContours
            {
                get => bridgeContours;
                set => bridgeContours = value;
            }

            public int LayerCount
            {
                get => layerCount;
                set => layerCount = value;
            }

            /// <summary>
            /// Reads and writes the extrusionWidth field under this name.
            /// </summary>
            public double ExtrusionWidth2
            {
                get => extrusionWidth;
                set => extrusionWidth = value;
            }

            public double LayerHeight
            {
                get => layerHeight;
                set => layerHeight = value;
            }

            /// <summary>
            /// All contour polygons combined; setting replaces the outer contours
            /// </summary>
            public Polygons AllPolygons
            {
                // Concatenates the four flat lists in a fixed order: outer, hole, island, bridge.
                // Null lists are skipped. AddRange copies references to the inner polygon lists,
                // not their points, so editing a point list through the result also edits this
                // layer.
                get
                {
                    var result = new Polygons();
                    if (OuterContours != null)
                        result.AddRange(OuterContours);
                    if (HoleContours != null)
                        result.AddRange(HoleContours);
                    if (IslandContours != null)
                        result.AddRange(IslandContours);
                    if (BridgeContours != null)
                        result.AddRange(BridgeContours);
                    return result;
                }
                // Assigning replaces only OuterContours. Hole, island and bridge lists keep their
                // old contents, so reading AllPolygons right after setting it can return more
                // polygons than were assigned. A null value leaves an empty outer list rather than
                // null.
                set
                {
                    if (value != null)
                        this.OuterContours = value.ToList();
                    else
                        this.OuterContours = new List<List<IntPoint>>();
                }
            }

            /// <summary>
            /// Compute the area of the outer, hole and bridge contours
            /// </summary>
            public double AreaSquareMM
            {
                // Islands are not counted here, unlike in AllPolygons and ContourCount.
                // SumOfAbsoluteAreas is called once for each of the other three lists.
                get
                {
                    var totalArea = 0.0;
                    totalArea += SumOfAbsoluteAreas(OuterContours);
                    totalArea += SumOfAbsoluteAreas(HoleContours);
                    totalArea += SumOfAbsoluteAreas(BridgeContours);
                    // Squared integer coordinate units are divided by 1,000,000. For example, a
                    // raw total of 2,500,000 becomes 2.5.
                    return totalArea / 1000000.0; // Convert to mm²
                }
            }

            /// <summary>
            /// Compute the total number of contour polygons
            /// </summary>
            public int ContourCount
            {
                // Counts polygons, not points, across all four flat lists and tolerates null
                // lists. For example, 2 outer, 1 hole, 0 island and 3 bridge polygons give 6.
                get
                {
                    var total = 0;
                    if (OuterContours != null) total += OuterContours.Count;
                    if (HoleContours != null) total += HoleContours.Count;
                    if (IslandContours != null) total += IslandContours.Count;
                    if (BridgeContours != null) total += BridgeContours.Count;
                    return total;
                }
            }

            /// <summary>
            /// Returns True if the contour model is empty
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    // Reads only the three group lists. Flat contours and bridges are ignored, so
                    // a layer whose flat lists are full but whose groups are empty still reports
                    // true. A group list counts as empty when it is null, has no entries, or has
                    // only null or empty entries.
                    return (OuterGroups == null || OuterGroups.Count == 0 || OuterGroups.All(layer => layer == null || layer.Count == 0)) &&
                           (HoleGroups == null || HoleGroups.Count == 0 || HoleGroups.All(layer => layer == null || layer.Count == 0)) &&
                           (IslandGroups == null || IslandGroups.Count == 0 || IslandGroups.All(layer => layer == null || layer.Count == 0));
                }
            }

            /// <summary>
            /// Number of non-empty contour groups
            /// </summary>
            public int GroupLayerCount
            {
                get
                {
                    // Counts group entries that are non-null and hold at least one polygon, summed
                    // over outer, hole and island groups. For example, OuterGroups of [g1, empty,
                    // null] and HoleGroups of [g2] give 2.
                    var total = 0;
                    // Sum all contour counts from layers
                    if (OuterGroups != null)
                        total += OuterGroups.Count(layer => layer != null && layer.Any());
                    if (HoleGroups != null)
                        total += HoleGroups.Count(layer => layer != null && layer.Any());
                    if (IslandGroups != null)
                        total += IslandGroups.Count(layer => layer != null && layer.Any());
                    return total;
                }
            }
        }

        #endregion

        #region Result Classes

        /// <summary>
        /// Result of overhang detection
        /// </summary>
        public class OverhangDetectionResult
        {
            /// <summary>
            /// Every list and the dictionary start empty, so a fresh result reports no overhangs
            /// and needs no support.
            /// </summary>
            private bool success;
            private string errorMessage;
            private TimeSpan processingTime;
            private List<OverhangRegion> overhangRegions = new List<OverhangRegion>();
            /// <summary>
            /// Only OverhangRegions feeds the derived members below. Normal, sharp-tail and
            /// cantilever lists are plain storage filled by whoever produces the result.
            /// </summary>
            private List<OverhangRegion> normalRegions = new List<OverhangRegion>();
            private List<OverhangRegion> sharpTailsRegions = new List<OverhangRegion>();
            private List<OverhangRegion> cantileverRegions = new List<OverhangRegion>();
            /// <summary>
            /// Free-form key/value bag. Values are stored as object, so readers must cast them to
            /// the type the writer used.
            /// </summary>
            private Dictionary<string, object> properties = new Dictionary<string, object>();

            /// <summary>
            /// Whether detection was successful
            /// </summary>
            public bool Success
            {
                get => success;
                set => success = value;
            }

            /// <summary>
            /// Error message if detection failed
            /// </summary>
            public string ErrorMessage
            {
                get => errorMessage;
                set => errorMessage = value;
            }

            /// <summary>
            /// Time taken for detection
            /// </summary>
            public TimeSpan ProcessingTime
            {
                get => processingTime;
                set => processingTime = value;
            }

            /// <summary>
            /// Detected overhang regions
            /// </summary>
            public List<OverhangRegion> OverhangRegions
            {
                get => overhangRegions;
                set => overhangRegions = value;
            }

            /// <summary>
            /// Normal regions (no supports needed)
            /// </summary>
            public List<OverhangRegion> NormalRegions
            {
                get => normalRegions;
                set => normalRegions = value;
            }

            /// <summary>
            /// Regions that should get sharp support tails
            /// </summary>
            public List<OverhangRegion> SharpTailsRegions
            {
                get => sharpTailsRegions;
                set => sharpTailsRegions = value;
            }

            /// <summary>
            /// Regions that should get cantilever supports
            /// </summary>
            public List<OverhangRegion> CantileverRegions
            {
                get => cantileverRegions;
                set => cantileverRegions = value;
            }

            /// <summary>
            /// Additional detection properties
            /// </summary>
            public Dictionary<string, object> Properties
            {
                // The setter accepts any dictionary, including null, and replaces the default
                // instance.
                get => properties;
                set => properties = value;
            }

            /// <summary>
            /// Check if any overhangs require support
            /// </summary>
            public bool RequiresSupport
            {
                get
                {
                    // False when OverhangRegions is empty. Like the other derived members, this
                    // assumes the list has not been set to null, because LINQ throws on a null
                    // source.
                    return OverhangRegions.Any(r => r.RequiresSupport);
                }
            }

            /// <summary>
            /// Check if any critical overhangs were found
            /// </summary>
            public bool CriticalOverhangsFound
            {
                get
                {
                    // A region counts when its own IsCritical flag is set. This is separate from
                    // RequiresSupport, so a result can report critical overhangs that need no
                    // support, or the reverse.
                    return OverhangRegions.Any(r => r.IsCritical);
                }
            }

            /// <summary>
            /// Total area of overhang regions
            /// </summary>
            public double TotalOverhangAreaMM
            {
                get
                {
                    // Adds each region's AreaMM. An empty list gives 0.
                    return OverhangRegions.Sum(r => r.AreaMM);
                }
            }

            /// <summary>
            /// Get overhangs for specific layer
            /// </summary>
            public List<OverhangRegion> GetOverhangsForLayer(int layerIndex)
            {
                // Filters by exact layer index and returns a new list. An unknown index gives an
                // empty list, not null, and changing the returned list does not change
                // OverhangRegions.
                return OverhangRegions.Where(r => r.LayerIndex == layerIndex).ToList();
            }

            /// <summary>
            /// Get regions that need support
            /// </summary>
            public List<OverhangRegion> GetSupportRequiredOverhangs()
            {
                // Same filter as RequiresSupport, but returns the matching regions in their
                // original order as a new list.
                return OverhangRegions.Where(r => r.RequiresSupport).ToList();
            }

            public override string ToString()
            {
                // For 3 regions totalling 12.345 mm² found in 8.04 ms, this gives "OverhangResult:
                // 3 overhangs, Support Required: True, Total Area: 12.35mm², Processing Time:
                // 8.0ms, Success: True". Area is rounded to two decimals and time to one.
                return $"OverhangResult: {OverhangRegions.Count} overhangs, " +
                       $"Support Required: {RequiresSupport}, " +
                       $"Total Area: {TotalOverhangAreaMM:F2}mm², " +
                       $"Processing Time: {ProcessingTime.TotalMilliseconds:F1}ms, " +
                       $"Success: {Success}";
            }
        }

        /// <summary>
        /// Contact point detection result
        /// </summary>
        public partial class ContactPointsResult
        {
            /// <summary>
            /// TotalNodes and AverageNodesPerLayer are stored values, not derived from
            /// NodesByLayer. Whoever fills the result must keep them consistent.
            /// </summary>
            private int totalNodes;
            private double averageNodesPerLayer;
            private double nodesAngle;
            private string errorMessage;

            /// <summary>
            /// All support nodes organized by layer
            /// </summary>
            public Dictionary<int, List<SupportNode>> NodesByLayer
            {
                // Keys are layer indices. Each value lists that layer's support nodes.
                get => nodesByLayer;
                set => nodesByLayer = value;
            }

            /// <summary>
            /// Total number of support nodes
            /// </summary>
            public int TotalNodes
            {
                // Nothing here checks this count against the nodes actually held in NodesByLayer.
                get => totalNodes;
                set => totalNodes = value;
            }

            /// <summary>
            /// Average nodes per layer
            /// </summary>
            public double AverageNodesPerLayer
            {
                // The setter accepts any value. No division or rounding happens here.
                get => averageNodesPerLayer;
                set => averageNodesPerLayer = value;
            }
        }

        #endregion
    }
}
