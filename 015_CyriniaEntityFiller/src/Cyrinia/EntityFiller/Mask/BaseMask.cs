/*
 * Holds one mask region, a list of polygon sets of IntPoint, together with a priority, and clips
 * that region in place. TrimByLayerArea keeps only the part of the region inside the layer's area.
 * TrimByOtherMask removes the overlap between two masks from whichever one loses on priority.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller.Mask;

public abstract class BaseMask
{
    private readonly LayerEntity layerEntity;

    private readonly int priority;

    private List<List<List<IntPoint>>> allArea;
    private SessionSet sessionSet;

    public LayerEntity LayerEntity => layerEntity;
    public int Priority => priority;

    public List<List<List<IntPoint>>> AllArea
    {
        get => allArea;
        private set => allArea = value;
    }


    public SessionSet SessionSet
    {
        get => sessionSet;
        private set => sessionSet = value;
    }


    public BaseMask(int priority, List<List<List<IntPoint>>> allArea, SessionSet sessionSet, LayerEntity layerEntity)
    {
        this.layerEntity = layerEntity;
        SessionSet = sessionSet;
        this.priority = priority;
        AllArea = allArea;
    }




    public void TrimByLayerArea(List<List<List<IntPoint>>> layerAllArea)
    {
        AllArea = PolygonHelper.Intersect(AllArea, layerAllArea);
    }

    /// <summary>
    /// The mask with the lower Priority value keeps its area, and the other one loses the overlap.
    /// For example, with this at 2 and other at 1, this is trimmed. On equal priority the argument
    /// mask is trimmed.
    /// </summary>
    public virtual void TrimByOtherMask(BaseMask otherMask)
    {
        // Subtracting a mask's area from itself would leave it empty, so self-comparison is
        // skipped.
        if (ReferenceEquals(otherMask, this))
            return;

        if (otherMask.Priority < Priority)
        {
            AllArea = PolygonHelper.Difference(AllArea, otherMask.AllArea);
        }
        else
        {
            otherMask.AllArea = PolygonHelper.Difference(otherMask.AllArea, AllArea);
        }
    }





}
