namespace Cyrinia.Aura.Engine.Util.GeometryBasics.BoostVoronoiLib.Outputs
{
    /// <summary>
    /// Backed by short so Unknown can be -1; the other members count up from 0 in order, so
    /// SinglePoint is 0.
    /// </summary>
    public enum CellSourceCategory : short
    {
        Unknown = -1,   // Not known or not relevant.
        SinglePoint,    // Corresponds to 'PointSite'.
        SegmentStartPoint,  // The start point of 'SegmentSite'.
        SegmentEndPoint,    // The end point of 'SegmentSite'.
        InitialSegment, // The 'SegmentSite', which order is less than the number of the vertex  points in the input data.
        ReverseSegment, // The 'SegmentSite', which order is equal to or greater than the number of the vertex points in the input data.
        /// <summary>
        /// GeometryShift is 5 and BitMask 6 by implicit numbering; adding members above them
        /// changes these values.
        /// </summary>
        GeometryShift,
        BitMask
    };
}
