using System.Collections.Generic;
using MSClipperLib;

namespace Cyrinia.Slicer
{
    /// <summary>
    /// A Point3 with additional information about usedByFacesList
    /// </summary>
    public class OptimizedPoint3
    {
        //The position is stored in integer coordinates (needed for performance).
        public IntPoint position;
        /// <summary>
        /// Indices into Faces of every face that uses this vertex, in the order the faces were
        /// added.
        /// </summary>
        public List<int> usedByFacesList = new List<int>();

        public OptimizedPoint3(IntPoint position)
        {
            this.position = position;
        }
    }
}
