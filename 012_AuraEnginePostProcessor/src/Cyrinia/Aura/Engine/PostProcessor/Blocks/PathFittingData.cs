/*
 * Mutable record for one fitted path piece: a range of points given by start and end indices, a
 * path type and arc data.
 */
namespace Cyrinia.Aura.Engine.PostProcessor.Blocks
{
    public class PathFittingData
    {
        private int _startPointIndex;
        private int _endPointIndex;
        private EMovePathType _pathType;
        /// <summary>
        /// Arc geometry for the piece, stored as given and not checked against PathType.
        /// </summary>
        private ArcSegment _arcData;

        public int StartPointIndex 
        {
            get => _startPointIndex;
            set => _startPointIndex = value;
        }

        public int EndPointIndex 
        {
            get => _endPointIndex;
            set => _endPointIndex = value;
        }

        public EMovePathType PathType 
        {
            get => _pathType;
            set => _pathType = value;
        }

        public ArcSegment ArcData 
        {
            get => _arcData;
            set => _arcData = value;
        }

        /// <summary>
        /// Assigns through the plain setters, so nothing checks the order or range of the indices,
        /// and start may exceed end.
        /// </summary>
        public PathFittingData(int start, int end, EMovePathType type, ArcSegment arc)
        {
            StartPointIndex = start;
            EndPointIndex = end;
            PathType = type;
            ArcData = arc;
        }
    }
}
