// Stand-in for geometry3Sharp: axis-aligned boxes with only the members the repo calls.
namespace g3
{
    /// <summary>3D axis-aligned box: corners Min and Max.</summary>
    public struct AxisAlignedBox3d
    {
        public Vector3d Min;
        public Vector3d Max;

        internal AxisAlignedBox3d(Vector3d min, Vector3d max)
        {
            Min = min;
            Max = max;
        }

        internal static AxisAlignedBox3d Empty => new AxisAlignedBox3d(
            new Vector3d(double.MaxValue, double.MaxValue, double.MaxValue),
            new Vector3d(-double.MaxValue, -double.MaxValue, -double.MaxValue));

        internal void Contain(Vector3d v)
        {
            Min.x = Math.Min(Min.x, v.x); Min.y = Math.Min(Min.y, v.y); Min.z = Math.Min(Min.z, v.z);
            Max.x = Math.Max(Max.x, v.x); Max.y = Math.Max(Max.y, v.y); Max.z = Math.Max(Max.z, v.z);
        }
    }

    /// <summary>2D axis-aligned box that grows to contain points.</summary>
    public struct AxisAlignedBox2d
    {
        internal Vector2d Min;
        internal Vector2d Max;

        /// <summary>An empty box (Min = +max, Max = -max) that Contain grows. The flag is not used:
        /// the repo passes false and then Contains points into the box.</summary>
        public AxisAlignedBox2d(bool unused)
        {
            Min = new Vector2d(double.MaxValue, double.MaxValue);
            Max = new Vector2d(-double.MaxValue, -double.MaxValue);
        }

        public void Contain(Vector2d v)
        {
            Min.x = Math.Min(Min.x, v.x); Min.y = Math.Min(Min.y, v.y);
            Max.x = Math.Max(Max.x, v.x); Max.y = Math.Max(Max.y, v.y);
        }
    }
}
