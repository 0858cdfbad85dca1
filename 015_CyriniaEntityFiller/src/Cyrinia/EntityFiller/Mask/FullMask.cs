/*
 * A bare BaseMask subclass with no fields or overrides; the constructor passes every argument
 * through to the base.
 */
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller.Mask;

public class FullMask : BaseMask
{
    public FullMask(int priority, List<List<List<IntPoint>>> allArea, SessionSet sessionSet, LayerEntity layerEntity) : base(priority, allArea, sessionSet, layerEntity)
    {
    }
}
