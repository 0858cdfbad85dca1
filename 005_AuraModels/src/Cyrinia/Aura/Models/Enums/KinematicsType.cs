/*
 * Printer motion layouts, CoreXY = 0 and Cartesian = 1.
 */
namespace Cyrinia.Aura.Models.Enums
{
    public enum KinematicsType
    {
        CoreXY,
        Cartesian
    }
}
