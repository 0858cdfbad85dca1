// Stand-in for devDept Eyeshot (a CAD system and renderer that can't be had here).
// devDept.Graphics: RenderContextUtility.ConvertPoint, turning a mouse position into the
// integer screen point that picking takes.
using System.Drawing;

namespace devDept.Graphics
{
    public static class RenderContextUtility
    {
        public static Point ConvertPoint(PointF point) => new Point((int)Math.Round(point.X), (int)Math.Round(point.Y));

        public static Point ConvertPoint(Point point) => point;
    }
}
