namespace Cyrinia.Slicer
{
    /// <summary>
    /// A face given by the indices of its three vertices
    /// </summary>
    public class OptimizedFace
    {
        /// <summary>
        /// Indices into the owning entity's Vertices list; SetTriangles keeps all three distinct.
        /// </summary>
        public int[] vertexIndex = new int[3];
    }
}
