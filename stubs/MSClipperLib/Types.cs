// Stand-in for MSClipperLib (the Clipper 6 API as used by MatterSlice), a facade over Clipper2.
// The Clipper 6 enums under their old names, the bounding rectangle, the exception,
// and the PolyTree/PolyNode result tree with the members the project reads.

namespace MSClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor }

    public enum PolyType { ptSubject, ptClip }

    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }

    public enum JoinType { jtSquare, jtRound, jtMiter }

    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound }

    /// <summary>Bounds of paths: left/top are the minimum X/Y, right/bottom the maximum.</summary>
    public struct IntRect
    {
        public long left;
        public long top;
        public long right;
        public long bottom;

        public IntRect(long l, long t, long r, long b)
        {
            left = l; top = t; right = r; bottom = b;
        }
    }

    public class ClipperException : Exception
    {
        public ClipperException(string description) : base(description)
        {
        }
    }

    /// <summary>
    /// A node of a clipping result: an outer contour's children are its holes, a hole's
    /// children are the islands inside it. Open paths are children of the tree itself.
    /// </summary>
    public class PolyNode
    {
        private readonly List<IntPoint> polygon = new List<IntPoint>();
        private readonly List<PolyNode> childs = new List<PolyNode>();

        internal bool IsOpenPath;

        public List<IntPoint> Contour => polygon;

        /// <summary>The contour, under the Clipper 6 field name one caller reads.</summary>
        public List<IntPoint> m_polygon => polygon;

        public List<PolyNode> Childs => childs;

        public int ChildCount => childs.Count;

        internal PolyNode AddChild(List<IntPoint> contour, bool isOpen)
        {
            var node = new PolyNode { IsOpenPath = isOpen };
            node.polygon.AddRange(contour);
            childs.Add(node);
            return node;
        }

        internal void ClearChilds() => childs.Clear();
    }

    /// <summary>The root of a clipping result; it has no contour of its own.</summary>
    public class PolyTree : PolyNode
    {
    }
}
