/*
 * Adds no state or overrides to BaseMask; the constructor forwards priority, area polygons,
 * settings and layer entity unchanged.
 */
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller.Mask;

public class EnforceSupportMask : BaseMask
{
    public EnforceSupportMask(int priority, List<List<List<IntPoint>>> allArea, SessionSet sessionSet, LayerEntity layerEntity) : base(priority, allArea, sessionSet, layerEntity)
    {
    }
}
