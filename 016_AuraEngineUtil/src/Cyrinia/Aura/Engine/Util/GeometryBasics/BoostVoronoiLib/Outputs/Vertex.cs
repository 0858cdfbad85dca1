using MSClipperLib;

namespace Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs
{
    /// <summary>A vertex of the Voronoi diagram: a point at equal distance from three (or more) input sites.</summary>
    public class Vertex
    {
        public IntPoint Point { get; }

        /// <summary>Position in <see cref="BoostVoronoi"/>'s vertex list.</summary>
        internal int Index { get; }

        internal Vertex(IntPoint point, int index)
        {
            Point = point;
            Index = index;
        }

        public override string ToString() => $"Vertex {Index} ({Point})";
    }
}
