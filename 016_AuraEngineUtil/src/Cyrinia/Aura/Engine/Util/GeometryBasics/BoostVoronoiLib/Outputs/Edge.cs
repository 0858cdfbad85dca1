namespace Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs
{
    /// <summary>
    /// A half-edge of the Voronoi diagram: it bounds <see cref="Cell"/> (the cell lies on its left) and runs
    /// from <see cref="StartVertex"/> to <see cref="EndVertex"/>; <see cref="TwinEdge"/> runs the other way
    /// along the neighbouring cell. An infinite edge has no vertex at its open end (index -1).
    /// A curved edge (between a point and a segment) is given by its two end vertices only.
    /// </summary>
    public class Edge
    {
        public Cell Cell { get; internal set; }

        public Edge TwinEdge { get; internal set; }

        public Vertex StartVertex { get; internal set; }

        public Vertex EndVertex { get; internal set; }

        public int StartVertexIndex => StartVertex?.Index ?? -1;

        public int EndVertexIndex => EndVertex?.Index ?? -1;

        /// <summary>Both ends are vertices of the diagram.</summary>
        public bool IsFinite { get; internal set; }

        /// <summary>
        /// False for the edges between a segment and one of its own end points (they carry no width);
        /// true for all others.
        /// </summary>
        public bool IsPrimary { get; internal set; }

        /// <summary>Width of the shape at the start vertex, set by the caller.</summary>
        public double StartWidth { get; set; }

        /// <summary>Width of the shape at the end vertex, set by the caller.</summary>
        public double EndWidth { get; set; }

        /// <summary>The next edge around <see cref="Cell"/> (counter-clockwise), null where unknown.</summary>
        internal Edge Next { get; set; }

        internal Edge Previous { get; set; }

        public override string ToString() =>
            $"Edge {StartVertexIndex}->{EndVertexIndex} ({StartVertex?.Point}) -> ({EndVertex?.Point})" +
            (IsFinite ? string.Empty : " infinite") + (IsPrimary ? string.Empty : " secondary");
    }
}
