/*
 * Holds the outcomes of two support steps: smoothing support nodes, grouped by layer with counts,
 * average movement and time, and drawing circles, which reports success or an error message,
 * per-layer support and interface polygon sets, summed areas and time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ExPolygon = Cyrinia.Aura.Engine.Util.GeometryBasics.ExPolygon;
using ExPolygons = System.Collections.Generic.List<Cyrinia.Aura.Engine.Util.GeometryBasics.ExPolygon>;
using Polygon = System.Collections.Generic.List<MSClipperLib.IntPoint>;
using P = MSClipperLib.IntPoint;
using Polygons = System.Collections.Generic.List<System.Collections.Generic.List<MSClipperLib.IntPoint>>;
using Polyline = System.Collections.Generic.List<MSClipperLib.IntPoint>;
using System.Drawing;

namespace Cyrinia.EntityFiller
{
    public static partial class SupportHelper
    {
        // Result of smoothing support nodes
        public partial class SmoothNodesResult
        {
            /// <summary>
            /// The getter and setter pass straight to the nodesByLayer field, so setting this
            /// property replaces the whole dictionary rather than merging into it.
            /// </summary>
            public Dictionary<int, List<SupportNode>> SmoothedNodesByLayer { get => nodesByLayer; set => nodesByLayer = value; }
            public int OriginalNodeCount { get => originalNodeCount; set => originalNodeCount = value; }
            public int SmoothedNodeCount { get => smoothedNodeCount; set => smoothedNodeCount = value; }
            public int NodesWithExtraWall { get => nodesWithExtraWall; set => nodesWithExtraWall = value; }
            public int TotalBranchesProcessed { get => totalBranchesProcessed; set => totalBranchesProcessed = value; }
            public double AverageMovementDistance { get => averageMovementDistance; set => averageMovementDistance = value; }
            /// <summary>
            /// Like the other properties of this class, this forwards to a backing field, here
            /// elapsed.
            /// </summary>
            public TimeSpan ProcessingTime { get => elapsed; set => elapsed = value; }
        }

        // Result of drawing support circles
        public partial class DrawCirclesResult
        {
            public bool Success { get; set; }
            public string ErrorMessage { get; set; }
            /// <summary>
            /// Each layer maps to a pair of polygon sets; each set is a list of polygons, and each
            /// polygon is a list of integer Clipper points.
            /// </summary>
            public Dictionary<SupportLayerData, (List<List<List<P>>> supportAreas, List<List<List<P>>> interfaceAreas)> SupportAreas { get; set; }
            public int TotalLayers { get; set; }
            public double TotalSupportArea { get; set; }
            public double TotalInterfaceArea { get; set; }
            public TimeSpan ProcessingTime { get; set; }
        }
    }
}
