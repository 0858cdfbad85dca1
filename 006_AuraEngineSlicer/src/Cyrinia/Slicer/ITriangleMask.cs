/*
 * Adds a settable priority and mask rule to a triangle mesh.
 */
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.Slicer
{
    public interface ITriangleMask: ITriangleEntity
    {
        int Priority { get; set; }
        MaskRule MaskRule { get; set; }
    }
}
