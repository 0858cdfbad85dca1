using System;
using devDept.Geometry;

namespace Aura.ViewModels.GUI
{
    /// <summary>
    /// Rotation arithmetic of the rotate-model tools, on 4x4 transformation matrices (row, column; column vectors).
    /// </summary>
    public static class GUIGeometryHelper
    {
        private const double Tolerance = 1e-9;

        /// <summary>
        /// The angle (degrees) the manipulator has turned about <paramref name="axis"/> since the drag began.
        /// On the first call of a drag (<paramref name="startVector"/> null) the start is taken from the matrix.
        /// </summary>
        public static double AnlgleBetweenTwoVectors(Vector3D axis, ref Vector3D startVector, double[,] matrix)
        {
            Vector3D u = Normalize(axis);
            Vector3D reference = Math.Abs(u.X) < 0.9 ? Vector3D.AxisX : Vector3D.AxisY;
            Vector3D current = ProjectOnPlane(Rotate(matrix, reference), u);
            if (startVector == null)
            {
                startVector = current;
                return 0;
            }

            double sin = Dot(u, Cross(startVector, current));
            double cos = Dot(startVector, current);
            return Math.Atan2(sin, cos) * 180 / Math.PI;
        }

        /// <summary>
        /// The rotation about <paramref name="position"/> that turns the face (its plane's normal points out of the model)
        /// to face down, so that the model can stand on it.
        /// </summary>
        public static Transformation GetRotationToPlaceFaceOnTable(Plane plane, Point3D position)
        {
            Vector3D normal = Normalize(plane.AxisZ);
            Vector3D down = Vector3D.AxisMinusZ;
            double cos = Math.Clamp(Dot(normal, down), -1, 1);
            Vector3D axis = Cross(normal, down);
            if (Length(axis) < Tolerance)
            {
                // the face already faces down, or faces straight up: turn it over about X
                return cos > 0
                    ? Transformation.CreateIdentity()
                    : Transformation.CreateRotation(Math.PI, Vector3D.AxisX, position);
            }

            return Transformation.CreateRotation(Math.Acos(cos), Normalize(axis), position);
        }

        /// <summary>
        /// The axis and angle (radians) of the rotation in the matrix; a zero axis for no rotation.
        /// </summary>
        public static (Vector3D axis, double angle) CalculateVectorAndAngle(double[,] matrix)
        {
            double trace = matrix[0, 0] + matrix[1, 1] + matrix[2, 2];
            double angle = Math.Acos(Math.Clamp((trace - 1) / 2, -1, 1));
            if (angle < Tolerance)
            {
                return (new Vector3D(0, 0, 0), 0);
            }

            Vector3D axis;
            if (Math.PI - angle > 1e-6)
            {
                axis = new Vector3D(matrix[2, 1] - matrix[1, 2], matrix[0, 2] - matrix[2, 0], matrix[1, 0] - matrix[0, 1]);
            }
            else
            {
                // a half turn: the axis comes from the diagonal (R = 2uu^T - I)
                double x = Math.Sqrt(Math.Max(0, (matrix[0, 0] + 1) / 2));
                double y = Math.Sqrt(Math.Max(0, (matrix[1, 1] + 1) / 2));
                double z = Math.Sqrt(Math.Max(0, (matrix[2, 2] + 1) / 2));
                if (x >= y && x >= z)
                {
                    y = CopySign(y, matrix[0, 1]);
                    z = CopySign(z, matrix[0, 2]);
                }
                else if (y >= z)
                {
                    x = CopySign(x, matrix[0, 1]);
                    z = CopySign(z, matrix[1, 2]);
                }
                else
                {
                    x = CopySign(x, matrix[0, 2]);
                    y = CopySign(y, matrix[1, 2]);
                }

                axis = new Vector3D(x, y, z);
            }

            return (Normalize(axis), angle);
        }

        private static double CopySign(double value, double sign) => sign < 0 ? -value : value;

        private static Vector3D Rotate(double[,] m, Vector3D v) =>
            new Vector3D(m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
                         m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
                         m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);

        private static Vector3D ProjectOnPlane(Vector3D v, Vector3D unitNormal)
        {
            double d = Dot(v, unitNormal);
            return Normalize(new Vector3D(v.X - d * unitNormal.X, v.Y - d * unitNormal.Y, v.Z - d * unitNormal.Z));
        }

        private static double Dot(Point3D a, Point3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        private static Vector3D Cross(Point3D a, Point3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        private static double Length(Point3D v) => Math.Sqrt(Dot(v, v));

        private static Vector3D Normalize(Point3D v)
        {
            double length = Length(v);
            return length < Tolerance ? new Vector3D(0, 0, 0) : new Vector3D(v.X / length, v.Y / length, v.Z / length);
        }
    }
}
