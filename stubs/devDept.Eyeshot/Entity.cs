// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Eyeshot.Entities: the Entity base (display attributes, selection, bounding box,
// transformations), block references and polylines. Geometry and boxes are real; display
// attributes are plain properties nothing draws.
using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>Where an entity takes its colour (or line type) from.</summary>
    public enum colorMethodType
    {
        byLayer = 0,
        byEntity = 1,
        byParent = 2,
    }

    /// <summary>A drawable object. The bounding box follows the geometry: it is recomputed when read
    /// after a transformation, and by Regen/UpdateBoundingBox (which also see direct edits of mesh arrays).</summary>
    public abstract class Entity : ICloneable
    {
        private Point3D _boxMin;
        private Point3D _boxMax;
        private bool _boxValid;

        public string LayerName { get; set; }
        public Color Color { get; set; }
        public colorMethodType ColorMethod { get; set; }
        public colorMethodType LineTypeMethod { get; set; }
        public float LineWeight { get; set; }
        public bool Visible { get; set; } = true;
        public bool Selectable { get; set; } = true;
        public bool Selected { get; private set; }

        public void SetSelection(bool value) => Selected = value;

        public bool GetSelection() => Selected;

        /// <summary>Lowest corner of the bounding box; null for an entity without geometry.</summary>
        public Point3D BoxMin
        {
            get
            {
                EnsureBox();
                return _boxMin == null ? null : new Point3D(_boxMin.X, _boxMin.Y, _boxMin.Z);
            }
        }

        /// <summary>Highest corner of the bounding box; null for an entity without geometry.</summary>
        public Point3D BoxMax
        {
            get
            {
                EnsureBox();
                return _boxMax == null ? null : new Point3D(_boxMax.X, _boxMax.Y, _boxMax.Z);
            }
        }

        /// <summary>BoxMax - BoxMin; null for an entity without geometry.</summary>
        public Vector3D BoxSize
        {
            get
            {
                EnsureBox();
                return _boxMin == null ? null : _boxMax - _boxMin;
            }
        }

        /// <summary>Rebuilds what is derived from the geometry (here: the bounding box).</summary>
        public virtual void Regen(double chordalErr)
        {
            ComputeBox(null);
        }

        public void Regen() => Regen(0.1);

        /// <summary>Recomputes the bounding box; with a transformation in data, the box of the transformed geometry.</summary>
        public virtual void UpdateBoundingBox(TraversalParams data)
        {
            ComputeBox(data?.Transformation);
        }

        /// <summary>Applies the transformation to the geometry.</summary>
        public void TransformBy(Transformation xform)
        {
            TransformGeometry(xform);
            _boxValid = false;
        }

        /// <summary>Rotates by angle (radians) about an axis through the origin.</summary>
        public void Rotate(double angleInRadians, Vector3D axis) => TransformBy(Transformation.CreateRotation(angleInRadians, axis));

        /// <summary>Scales about the origin.</summary>
        public void Scale(double scaleX, double scaleY, double scaleZ) => TransformBy(Transformation.CreateScaling(scaleX, scaleY, scaleZ));

        /// <summary>Scales uniformly about the origin.</summary>
        public void Scale(double factor) => Scale(factor, factor, factor);

        public void Translate(Vector3D delta) => TransformBy(Transformation.CreateTranslation(delta));

        /// <summary>A deep copy (geometry included).</summary>
        public virtual object Clone()
        {
            var copy = (Entity)MemberwiseClone();
            copy.CopyGeometryFrom(this);
            return copy;
        }

        /// <summary>The points the bounding box is taken over.</summary>
        internal abstract IEnumerable<Point3D> BoxPoints();

        /// <summary>Transforms the geometry in place (new point objects).</summary>
        internal abstract void TransformGeometry(Transformation xform);

        /// <summary>Called on a MemberwiseClone: replace shared geometry with copies of source's.</summary>
        internal abstract void CopyGeometryFrom(Entity source);

        private void EnsureBox()
        {
            if (!_boxValid)
                ComputeBox(null);
        }

        private void ComputeBox(Transformation xform)
        {
            double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
            bool any = false;
            foreach (Point3D q in BoxPoints())
            {
                if (q is null)
                    continue;
                Point3D p = xform == null ? q : xform.Apply(q);
                any = true;
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                minZ = Math.Min(minZ, p.Z);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
                maxZ = Math.Max(maxZ, p.Z);
            }
            _boxMin = any ? new Point3D(minX, minY, minZ) : null;
            _boxMax = any ? new Point3D(maxX, maxY, maxZ) : null;
            _boxValid = true;
        }
    }

    /// <summary>An insertion of a named block at a point. Its box is the insertion point
    /// (the block's own entities live in the viewport's block collection).</summary>
    public class BlockReference : Entity
    {
        public Point3D InsertionPoint { get; private set; }
        public string BlockName { get; }
        public double Rotation { get; }

        public BlockReference(Point3D insPoint, string blockName, double rotationInRadians)
        {
            InsertionPoint = new Point3D(insPoint.X, insPoint.Y, insPoint.Z);
            BlockName = blockName;
            Rotation = rotationInRadians;
        }

        internal override IEnumerable<Point3D> BoxPoints()
        {
            yield return InsertionPoint;
        }

        internal override void TransformGeometry(Transformation xform) => InsertionPoint = xform.Apply(InsertionPoint);

        internal override void CopyGeometryFrom(Entity source)
        {
            Point3D p = ((BlockReference)source).InsertionPoint;
            InsertionPoint = new Point3D(p.X, p.Y, p.Z);
        }
    }

    /// <summary>A polyline (what Mesh.Section returns).</summary>
    public class LinearPath : Entity, ICurve
    {
        public Point3D[] Vertices { get; private set; }

        public LinearPath(IList<Point3D> vertices)
        {
            Vertices = vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
        }

        internal override IEnumerable<Point3D> BoxPoints() => Vertices;

        internal override void TransformGeometry(Transformation xform) => Vertices = Vertices.Select(xform.Apply).ToArray();

        internal override void CopyGeometryFrom(Entity source) =>
            Vertices = ((LinearPath)source).Vertices.Select(p => new Point3D(p.X, p.Y, p.Z)).ToArray();
    }
}
