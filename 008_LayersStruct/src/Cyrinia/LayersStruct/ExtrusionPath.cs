/*
 * ExtrusionPath holds one open polyline of integer points together with its print attributes:
 * role, flow per millimetre, width, height, layer indexes, absolute height, overhang and curve
 * degrees, and smooth speed. It presents itself to ExtrusionEntity callers as a single entity that
 * is neither a loop nor a collection. The copy constructor and Clone copy the attributes and build
 * a new point list, so the copy does not share the source's list. Length adds up segment lengths
 * in X and Y, and TotalVolume scales that sum by the flow. CanMerge compares attributes within
 * tolerances, and ClipEnd trims a distance off the tail.
 */
using MSClipperLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cyrinia.LayersStruct
{
    public class ExtrusionPath : ExtrusionEntity
    {
        private double _overhangDegree;
        private int _curveDegree;
        private double _smoothSpeed;
        private long _absoluteHeight;
        protected ExtrusionRole _role;
        protected bool _noExtrusion;
        public List<IntPoint> Polyline { get { return _polyline; } set { _polyline = value; } }
        public double OverhangDegree { get { return _overhangDegree; } set { _overhangDegree = value; } }
        public int CurveDegree { get { return _curveDegree; } set { _curveDegree = value; } }
        public double Mm3PerMm { get { return _mm3PerMm; } set { _mm3PerMm = value; } }
        public float Width { get { return _width; } set { _width = value; } }
        public float Height { get { return _height; } set { _height = value; } }
        public double SmoothSpeed { get { return _smoothSpeed; } set { _smoothSpeed = value; } }
        public int LayerIndex { get { return _layerIndex; } set { _layerIndex = value; } }
        public int MacroLayerIndex { get { return _macroLayerIndex; } set { _macroLayerIndex = value; } }
        public long AbsoluteHeight { get { return _absoluteHeight; } set { _absoluteHeight = value; } }
        /// <summary>
        /// These fields start at -1 and keep that value until a constructor or setter assigns them;
        /// the two-argument and role-only constructors leave several of them at -1.
        /// </summary>
        private List<IntPoint> _polyline = new List<IntPoint>();
        private double _mm3PerMm = -1.0;
        private float _width = -1f;
        private float _height = -1f;
        private int _layerIndex = -1;
        private int _macroLayerIndex = -1;
        protected bool _canReverse = true;
        public ExtrusionPath() {
            LayerIndex = MacroLayerIndex = -1;
        }
        public ExtrusionPath(ExtrusionRole role) : this() {
            _role = role;
        }
        public ExtrusionPath(ExtrusionRole role, double mm3PerMm, float width, float height, int layerIndex, int macroLayerIndex, long  absoluteHeight, bool noExtrusion = false) : this(role) {
            Mm3PerMm = mm3PerMm;
            Width = width;
            _noExtrusion = noExtrusion;
            LayerIndex = layerIndex;
            Height = height;
            MacroLayerIndex = macroLayerIndex;
            AbsoluteHeight = absoluteHeight;
        }
        public ExtrusionPath(double overhangDegree, int curveDegree, ExtrusionRole role, double mm3PerMm, float width, float height) : this(role) {
            OverhangDegree = overhangDegree;
            CurveDegree = curveDegree;
            Mm3PerMm = mm3PerMm;
            Width = width;
            Height = height;
        }
        /// <summary>
        /// This does not chain to this(), but the field initialisers still run. The points come
        /// from polyline and every other attribute comes from rhs. _coolingNode is not copied here,
        /// while Clone copies it.
        /// </summary>
        public ExtrusionPath(List<IntPoint> polyline, ExtrusionPath rhs)
        {
            Polyline = new List<IntPoint>(polyline);
            _canReverse = rhs._canReverse;
            CurveDegree = rhs.CurveDegree;
            Width = rhs.Width;
            LayerIndex = rhs.LayerIndex;
            _role = rhs._role;
            OverhangDegree = rhs.OverhangDegree;
            SmoothSpeed = rhs.SmoothSpeed;
            MacroLayerIndex = rhs.MacroLayerIndex;
            Mm3PerMm = rhs.Mm3PerMm;
            Height = rhs.Height;
            _noExtrusion= rhs._noExtrusion;
            AbsoluteHeight = rhs.AbsoluteHeight;
            _customizeFlag = rhs._customizeFlag;
        }
        public override ExtrusionRole Role { get { return _role; } }
        public override bool IsCollection { get { return false; } }
        public override bool IsLoop { get{return false;} }
        public override bool CanReverse { get { return _canReverse; } }
        /// <summary>
        /// An empty polyline returns a zero point instead of throwing, so callers cannot tell it
        /// apart from a real origin point without checking IsEmpty.
        /// </summary>
        public override IntPoint FirstPoint { get { 
            if (Polyline.Count > 0 ) return Polyline[0];
            else return new IntPoint(0L, 0L, 0L);
        } }
        public override IntPoint LastPoint { get { 
            if (Polyline.Count > 0) return Polyline[Polyline.Count - 1];
            else return new IntPoint(0L, 0L, 0L); 
        } }

        public bool IsForceNoExtrusion { get { return _noExtrusion; } }
        public override ExtrusionEntity Clone()
        {
            return new ExtrusionPath()
            {
                Polyline = new List<IntPoint>(Polyline),
                OverhangDegree = OverhangDegree,
                CurveDegree = CurveDegree,
                Mm3PerMm = Mm3PerMm,
                Width = Width,
                Height = Height,
                SmoothSpeed = SmoothSpeed,
                _canReverse = _canReverse,
                _role = _role,
                _noExtrusion = _noExtrusion,
                _customizeFlag = _customizeFlag,
                _coolingNode = _coolingNode,
                LayerIndex = LayerIndex,
                MacroLayerIndex = MacroLayerIndex,
                AbsoluteHeight = AbsoluteHeight,
            };
        }
        /// <summary>
        /// Reverses the points in place whatever CanReverse says; SetReverse only clears the flag
        /// that CanReverse reports.
        /// </summary>
        public override void Reverse() { Polyline.Reverse();}
        public override void SetReverse() { _canReverse = false; }
        public int Size { get { return Polyline.Count; } }
        public bool IsEmpty { get { return Polyline.Count == 0; } }
        /// <summary>
        /// A path with one point counts as closed, because its first and last points are the same
        /// element.
        /// </summary>
        public bool IsClosed() { return !IsEmpty && Polyline[0] == Polyline[Polyline.Count - 1]; }
        public override double Length {
            get
                {
                    // Only X and Y are measured and Z is ignored. For example, (0,0), (3,4),
                    // (3,10) gives 5 + 6 = 11.
                    if (Polyline.Count < 2) return 0;
                    double len = 0.0;
                    for (int i = 0; i < Polyline.Count - 1; ++i)
                    {
                        long dx = Polyline[i + 1].X - Polyline[i].X;
                        long dy = Polyline[i + 1].Y - Polyline[i].Y;
                        len += Math.Sqrt(dx * dx + dy * dy);
                    }
                    return len;
                }
        }
        
        public override double MinMm3PerMm { get { return Mm3PerMm; } }
        /// <summary>
        /// The length is scaled by 1e-6 before the multiply. For example, a length of 2,000,000
        /// with Mm3PerMm 0.05 gives 0.1.
        /// </summary>
        public override double TotalVolume { get { return Mm3PerMm * (Length * 1e-06); } }
        public override List<IntPoint> AsPolyline() { return new List<IntPoint>(Polyline); }
        /// <summary>
        /// An empty path gives an empty outer list rather than one empty polyline.
        /// </summary>
        public override List<List<IntPoint>> AsPolylines() {
            if (Polyline.Count > 0)
            {
                List<List<IntPoint>> rc = new List<List<IntPoint>>();
                rc.Add(new List<IntPoint>(Polyline));
                return rc;
            }
            return new List<List<IntPoint>>();
        }
        /// <summary>
        /// 0 is no overhang,10 is seriously overhang.
        /// </summary>
        public void SetOverhangDegree(int overhang)
        {
            // Only perimeter roles store the value, clamped to 0..10, so 15 becomes 10 and -3
            // becomes 0. Other roles keep their current OverhangDegree.
            if (_role.IsPerimeter())
            {
                overhang = Math.Max(0, Math.Min(10, overhang));
                OverhangDegree = overhang;
            }
        }
        public int GetOverhangDegree()
        {
            // Non-perimeter roles report 0 even if a constructor stored another degree. The cast
            // truncates a fractional degree.
            if (_role.IsPerimeter())
            {
                return (int)OverhangDegree;
            }
            return 0;
        }
        public void SetCurveDegree(int curve)
        {
            // Clamped to 0..10 like the overhang degree, but with no role check.
            curve = Math.Max(0, Math.Min(10, curve));
            CurveDegree = curve;
        }
        public int GetCurveDegree()
        {
            return CurveDegree;
        }
        public void SetForceNoExtrusion(bool noExtrusion)
        {
            _noExtrusion = noExtrusion;
        }
        public void SetExtrusionRole(ExtrusionRole extrusionRole)
        {
            _role = extrusionRole;
        }
        public bool CanMerge(ExtrusionPath other)
        {
            // Floating values are compared with small tolerances, while OverhangDegree, the
            // indexes and AbsoluteHeight must match exactly. Points, _customizeFlag and
            // _coolingNode are not compared.
            return  OverhangDegree == other.OverhangDegree && CurveDegree == other.CurveDegree && Math.Abs(Mm3PerMm - other.Mm3PerMm) < 1e-9 && Math.Abs(Width - other.Width) < 1e-6 && _noExtrusion == other._noExtrusion 
                 && Math.Abs(SmoothSpeed - other.SmoothSpeed) < 1e-9 && MacroLayerIndex == other.MacroLayerIndex && Math.Abs(Height - other.Height) < 1e-6
                 && _role == other._role  && _canReverse == other._canReverse && LayerIndex == other.LayerIndex && AbsoluteHeight == other.AbsoluteHeight; 
        }
        /// <summary>
        /// Trimming works from the end. A whole final segment is removed while the remaining
        /// distance covers it, and then the new last point is pulled back along the final segment.
        /// With (0,0), (10,0), (20,0) and a distance of 15, the last segment (length 10) is
        /// dropped, leaving 5. The ratio is then (10 - 5) / 10 = 0.5, which gives (0,0), (5,0).
        /// </summary>
        public void ClipEnd(double distance)
        {
            // At least one point always survives. A distance of zero or less, or fewer than two
            // points, leaves the path unchanged.
            if (Polyline.Count < 2) return;
            for (double remain = distance;
                     Polyline.Count>1 && remain >0 ;)
            {
                int last_idx = Polyline.Count - 1;
                double last_segment_len;
                {
                    long dx = Polyline[last_idx].X - Polyline[last_idx - 1].X;
                    long dy = Polyline[last_idx].Y - Polyline[last_idx - 1].Y;
                    last_segment_len = Math.Sqrt(dx * dx + dy * dy);
                }
                // When the remaining distance equals the segment length, the point is removed
                // rather than collapsed onto its neighbour.
                if (last_segment_len <= remain)
                {
                    Polyline.RemoveAt(last_idx);
                    remain -= last_segment_len;
                    continue;
                }
                {
                    IntPoint prev = Polyline[last_idx - 1];
                    IntPoint p = Polyline[last_idx];
                    // The ratio is the fraction of the last segment that is kept, measured from
                    // prev.
                    double ratio = (last_segment_len - remain) / last_segment_len;
                    p.X = prev.X + (long)Math.Round((p.X - prev.X) * ratio);
                    p.Y = prev.Y + (long)Math.Round((p.Y - prev.Y) * ratio);
                    // Stores the moved point back in the list. Only X and Y are rewritten, so Z
                    // keeps the old last point's value.
                    Polyline[last_idx] = p;
                }
                break;
            }
        }
    }
}
