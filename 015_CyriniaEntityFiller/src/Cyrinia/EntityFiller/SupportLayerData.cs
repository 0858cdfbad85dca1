/*
 * Holds the per-layer state that the support generation code reads and fills in. The constructor
 * fixes the layer's identity and model geometry (index, AbsoluteZUM, entity flags, model outline,
 * blockers and enforcers) and starts the island and region lists empty. The remaining lists and
 * scalars have public setters, so other code can replace them. Read-only properties flatten the
 * outline, mirror the index and classify the layer's support type from its entity flags.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;
using System.Collections.Generic;

namespace Cyrinia.EntityFiller
{
    public class SupportLayerData : ILayerEntity
    {
        /// <summary>
        /// Fixed after construction, like the other private-set properties; Index returns this same
        /// value.
        /// </summary>
        public int  LayerIndex { get; private set; }
        public int AbsoluteZUM { get; private set; }
        /// <summary>
        /// SupportLayerType tests MainBase before Model, so a layer flagged with both counts as
        /// SupportFull, and one flagged with neither counts as None.
        /// </summary>
        public LayerEntity LayerEntity { get; private set; }
        /// <summary>
        /// The nesting is islands, then contours, then points; Outline removes the island level.
        /// </summary>
        public List<List<List<IntPoint>>> BorderInset0 { get; private set; }
        public List<List<List<IntPoint>>> SupportBlocker { get; private set; }
        public List<List<List<IntPoint>>> SupportEnforcer { get; private set; }
        public List<ISupportIsland> SupportIslandThick { get; set; }
        public List<ISupportIsland> SupportIslandThin { get; set; }
        public List<ISupportIsland> SupportIslandInterface { get; set; }
        public List<List<List<IntPoint>>> ExtrudableOutlines { get; set; }
        public List<List<List<IntPoint>>> LayerOutlinesBelow { get; set; }
        public List<OverhangRegion> OverhangRegions { get; set; }
        public List<OverhangRegion> NormalRegions { get; set; }
        public List<OverhangRegion> CantileverRegions { get; set; }
        public List<OverhangRegion> SharpTailsRegions { get; set; }
        public List<List<List<IntPoint>>> CollisionAreas { get; set; }
        public List<List<List<IntPoint>>> SupportPlaceableAreas { get; set; }
        public List<List<List<IntPoint>>> SupportAvoidanceAreas { get; set; }
        public List<List<List<IntPoint>>> BridgeRegions { get; set; }
        public List<List<List<IntPoint>>> Enforcers { get; set; }
        public List<List<List<IntPoint>>> Blockers { get; set; }
        /// <summary>
        /// The constructor sets neither LayerHeight nor PrintZ, so both read 0 until they are
        /// assigned.
        /// </summary>
        public double LayerHeight { get; set; }
        public double PrintZ { get; set; }
        /// <summary>All contours of the layer's model outline (inset 0 borders), islands flattened.</summary>
        public List<List<IntPoint>> Outline => BorderInset0?.SelectMany(island => island).ToList() ?? new List<List<IntPoint>>();
        /// <summary>The layer's index (the ordering key of the support stages).</summary>
        public int Index => LayerIndex;
        /// <summary>Thick support on layers flagged for it, support points on the other model layers.</summary>
        public SupportHelper.SupportLayerType SupportLayerType =>
            LayerEntity.HasFlag(LayerEntity.MainBase) ? SupportHelper.SupportLayerType.SupportFull
            : LayerEntity.HasFlag(LayerEntity.Model) ? SupportHelper.SupportLayerType.SupportPoints
            : SupportHelper.SupportLayerType.None;
        public SupportLayerData(
            int layerIndex,
            int absoluteZUM,
            LayerEntity layerEntity,
            List<List<List<IntPoint>>> borderInset0,
            List<List<List<IntPoint>>> supportBlocker,
            List<List<List<IntPoint>>> supportEnforcer)
        {
            LayerIndex = layerIndex;
            AbsoluteZUM = absoluteZUM;
            LayerEntity = layerEntity;
            // The caller's lists are stored by reference, so any later changes to them also show
            // through this object.
            BorderInset0 = borderInset0;
            SupportBlocker = supportBlocker;
            SupportEnforcer = supportEnforcer;
            // The island and region lists start empty rather than null, so a layer that nothing
            // was added to reads as having none.
            SupportIslandThick = new List<ISupportIsland>();
            SupportIslandThin = new List<ISupportIsland>();
            SupportIslandInterface = new  List<ISupportIsland>();
            ExtrudableOutlines = new List<List<List<IntPoint>>>();
            LayerOutlinesBelow = new List<List<List<IntPoint>>>();
            OverhangRegions = new  List<OverhangRegion>();
            NormalRegions = new List<OverhangRegion>();
            CantileverRegions = new  List<OverhangRegion>();
            SharpTailsRegions = new  List<OverhangRegion>();
            CollisionAreas = new List<List<List<IntPoint>>>();
            SupportPlaceableAreas = new List<List<List<IntPoint>>>();
            SupportAvoidanceAreas = new List<List<List<IntPoint>>>();
            BridgeRegions = new List<List<List<IntPoint>>>();
        }
    }
}
