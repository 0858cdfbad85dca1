// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Eyeshot.Control: the design (a model with entities and layers; nothing is drawn) and
// the object manipulator (plain: it holds a position, a transformation and a rotation step, and
// raises its mouse events only when something calls them).
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Control
{
    /// <summary>A model: its entities and its layers (one default layer to begin with).</summary>
    public class Design
    {
        public EntityList Entities { get; } = new EntityList();
        public LayerKeyedCollection Layers { get; } = new LayerKeyedCollection(new Layer("Default", System.Drawing.Color.Black));
    }

    /// <summary>The on-screen handle that moves, rotates and scales entities.</summary>
    public class ObjectManipulator
    {
        public enum actionType
        {
            Rotate,
        }

        public class ObjectManipulatorEventArgs : EventArgs
        {
            public actionType ActionMode { get; }
            public Vector3D Axis { get; }

            public ObjectManipulatorEventArgs(actionType actionMode, Vector3D axis)
            {
                ActionMode = actionMode;
                Axis = axis;
            }
        }

        public Point3D Position { get; set; } = new Point3D(0, 0, 0);
        public Transformation Transformation { get; set; } = Transformation.CreateIdentity();

        /// <summary>Rotation snap step, radians.</summary>
        public double RotationStep { get; set; }

        public event EventHandler<ObjectManipulatorEventArgs> MouseUp;
        public event EventHandler<ObjectManipulatorEventArgs> MouseDrag;
    }
}
