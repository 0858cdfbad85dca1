using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs
{
    /// <summary>
    /// The Voronoi cell of one input site: an input segment (its inside, without the end points)
    /// or a point (an end point of input segments). Its edges run counter-clockwise around it.
    /// </summary>
    public class Cell
    {
        internal Cell(Segment inputSegment, IntPoint? inputPoint, CellSourceCategory sourceCategory)
        {
            InputSegment = inputSegment;
            InputPoint = inputPoint;
            SourceCategory = sourceCategory;
        }

        /// <summary>The cell belongs to an input segment.</summary>
        public bool ContainsSegment => InputSegment != null;

        /// <summary>The input segment of the cell (the object given to <see cref="BoostVoronoi.AddSegment"/>), or null.</summary>
        public Segment InputSegment { get; }

        /// <summary>The input point of the cell, or null for a segment cell.</summary>
        public IntPoint? InputPoint { get; }

        internal CellSourceCategory SourceCategory { get; }

        /// <summary>The edge after the given one around this cell, or null where the diagram has none.</summary>
        public Edge GetNextEdge(Edge edge)
        {
            return edge?.Next;
        }

        public override string ToString() =>
            ContainsSegment ? $"Cell of segment {InputSegment}" : $"Cell of point {InputPoint}";
    }
}
