/*
 * Describes a rotation as an axis vector and an angle in radians.
 */
namespace Cyrinia.Aura.Models.Entities;

public class Rotation
{
    public Point3D AxisVector { get; set; }
    public double AngleRadians { get; set; }
}
