// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Eyeshot.Entities: Toolpath (a list of linear and circular motions: real data, with
// real start/end points and box) and PrintSimulationMesh, the print simulation the code viewer
// drives: it keeps the motions, their styled intervals, the style colours, the per-layer motion
// ranges and the extrusion position; nothing is drawn.
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public class Toolpath : Entity
    {
        public enum motionType
        {
            Auto,
            Travel,
            Print,
            ArcCW,
            ArcCCW,
        }

        /// <summary>One move of the tool.</summary>
        public abstract class Motion : ICloneable
        {
            public Point3D StartPoint { get; protected set; }
            public Point3D EndPoint { get; protected set; }
            public motionType MotionType { get; }
            public int Tool { get; }
            public double FeedRate { get; }

            /// <summary>The source line (e.g. of G-code) the motion came from.</summary>
            public string CodeLine { get; set; }

            /// <summary>Index (0-based) of the printed layer the motion belongs to.</summary>
            public int PrintLayer { get; set; }

            public float PrintExtrusionRadiusX { get; set; }
            public float PrintExtrusionRadiusY { get; set; }

            protected Motion(motionType type, int tool, double feedRate, string codeLine)
            {
                MotionType = type;
                Tool = tool;
                FeedRate = feedRate;
                CodeLine = codeLine;
            }

            public virtual object Clone() => MemberwiseClone();

            internal virtual void Transform(Transformation xform)
            {
                StartPoint = xform.Apply(StartPoint);
                EndPoint = xform.Apply(EndPoint);
            }
        }

        /// <summary>A straight move from start to end.</summary>
        public class LinearMotion : Motion
        {
            public LinearMotion(Point3D start, Point3D end, motionType type)
                : this(start, end, type, 0, 0, null)
            {
            }

            public LinearMotion(Point3D start, Point3D end, motionType type, int tool, double feedRate, string codeLine)
                : base(type, tool, feedRate, codeLine)
            {
                StartPoint = new Point3D(start.X, start.Y, start.Z);
                EndPoint = new Point3D(end.X, end.Y, end.Z);
            }
        }

        /// <summary>An arc of the circle of the given radius about the plane's origin, in the plane,
        /// over the angle domain (radians from the plane's X axis; Max below Min runs clockwise).</summary>
        public class CircularMotion : Motion
        {
            public Plane Plane { get; private set; }
            public double Radius { get; }
            public Interval Domain { get; }

            public CircularMotion(Plane plane, double radius, Interval domain, motionType type, int tool, double feedRate, string codeLine)
                : base(type, tool, feedRate, codeLine)
            {
                Plane = plane;
                Radius = radius;
                Domain = domain;
                StartPoint = plane.PointAt(radius * Math.Cos(domain.Min), radius * Math.Sin(domain.Min));
                EndPoint = plane.PointAt(radius * Math.Cos(domain.Max), radius * Math.Sin(domain.Max));
            }

            internal override void Transform(Transformation xform)
            {
                base.Transform(xform);
                Plane = new Plane(xform.Apply(Plane.Origin), xform.ApplyToVector(Plane.AxisZ));
            }
        }

        public List<Motion> MotionList { get; private set; }

        /// <summary>A toolpath over the motions (a List is kept as it is, so adding to it adds to the toolpath).</summary>
        public Toolpath(IEnumerable<Motion> motions, int tool)
        {
            MotionList = motions as List<Motion> ?? new List<Motion>(motions);
        }

        internal override IEnumerable<Point3D> BoxPoints() =>
            MotionList.SelectMany(m => new[] { m.StartPoint, m.EndPoint });

        internal override void TransformGeometry(Transformation xform)
        {
            foreach (Motion m in MotionList)
                m.Transform(xform);
        }

        internal override void CopyGeometryFrom(Entity source) =>
            MotionList = ((Toolpath)source).MotionList.Select(m => (Motion)m.Clone()).ToList();
    }

    /// <summary>The print simulation of a toolpath: styled motion intervals and extrusion progress.</summary>
    public class PrintSimulationMesh : Mesh
    {
        /// <summary>The motions Start..End (both included) drawn in the named style.</summary>
        public class MotionInterval
        {
            public IntInterval Motions { get; }
            public string StyleName { get; }

            public MotionInterval(int start, int end, string styleName)
            {
                Motions = new IntInterval(start, end);
                StyleName = styleName;
            }
        }

        private readonly Toolpath _toolpath;
        private readonly MotionInterval[] _intervals;
        private readonly Dictionary<string, Color> _styles;
        private readonly Plane _plane;
        private readonly float _layerHeight;

        /// <summary>For each print layer, the range of motion indices (both ends included) in it.</summary>
        public IntInterval[] MotionsByLayer { get; }

        public PrintSimulationMesh(Toolpath toolpath, MotionInterval[] intervals, Dictionary<string, Color> styles, Plane plane, float layerHeight)
            : base(0, 0, natureType.Smooth)
        {
            _toolpath = toolpath;
            _intervals = intervals;
            _styles = new Dictionary<string, Color>(styles ?? new Dictionary<string, Color>());
            _plane = plane;
            _layerHeight = layerHeight;
            MotionsByLayer = LayerRanges(toolpath.MotionList);
        }

        public Color GetStyleColor(string styleName) =>
            _styles.TryGetValue(styleName, out Color c) ? c : throw new KeyNotFoundException("no style named '" + styleName + "'");

        public void SetStyleColor(string styleName, Color color) => _styles[styleName] = color;

        /// <summary>Number of motions in the print layer (0-based).</summary>
        public int LayerStepsCount(int layer) =>
            layer < 0 || layer >= MotionsByLayer.Length ? 0 : MotionsByLayer[layer].End - MotionsByLayer[layer].Start + 1;

        /// <summary>Shows the print up to motion index motionIndex within layers minLayer..maxLayer.</summary>
        public void ExtrudeTo(int motionIndex, bool highlightMotion, int minLayer, int maxLayer)
        {
            if (motionIndex < 0 || motionIndex >= _toolpath.MotionList.Count)
                throw new ArgumentOutOfRangeException(nameof(motionIndex));
            _extrudedTo = motionIndex;
        }

        private int _extrudedTo = -1;

        private static IntInterval[] LayerRanges(List<Toolpath.Motion> motions)
        {
            if (motions.Count == 0)
                return Array.Empty<IntInterval>();
            int layers = motions.Max(m => m.PrintLayer) + 1;
            var first = Enumerable.Repeat(-1, layers).ToArray();
            var last = new int[layers];
            for (int i = 0; i < motions.Count; i++)
            {
                int l = motions[i].PrintLayer;
                if (l < 0)
                    continue;
                if (first[l] < 0)
                    first[l] = i;
                last[l] = i;
            }
            // a layer without motions gets an empty range (End = Start - 1)
            return Enumerable.Range(0, layers)
                .Select(l => first[l] < 0 ? new IntInterval(0, -1) : new IntInterval(first[l], last[l]))
                .ToArray();
        }
    }
}
