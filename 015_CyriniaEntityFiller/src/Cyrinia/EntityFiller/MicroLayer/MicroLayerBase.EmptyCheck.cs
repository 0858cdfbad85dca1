/*
 * Decides whether a micro layer holds any printable geometry by scanning its inset and infill
 * collections, and passes the layer's area resolution to an internal mask. The emptiness check
 * reads only fields of this partial class and changes nothing, so it can be called at any point
 * after those collections are set.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.EntityFiller;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.LayersStruct.PrintLayer;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using NLog;
using Clipper2Lib;
using MSClipperLib;
using System.Linq;
using System.Drawing;
using Unity;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using System.Collections.Concurrent;
using Point = System.Drawing.Point;

namespace Cyrinia.EntityFiller.MicroLayer
{
    public abstract partial class MicroLayerBase : IInfillAngles, ILayerEntity, Cyrinia.LayersStruct.IExtrusionPathProvider
    {
        /// <summary>
        /// Returns false at the first collection with any non-empty entry and true only if all
        /// eleven are null, empty or hold only empty entries. Order matters only for speed, because
        /// Any stops at the first match.
        /// </summary>
        private bool IsLayerEmpty()
        {
            // For the plastic insets, a region counts as content if it has either an outer or an
            // inner contour.
            if (_insets0Plastic is not null && _insets0Plastic.Any(i0rd=>i0rd.Outers.Count > 0 || i0rd.Inners.Count > 0))
            {
                return false;
            }


            if (_insetsXPlastic is not null && _insetsXPlastic.Any(ixrd => ixrd.Outers.Count > 0 || ixrd.Inners.Count > 0))
            {
                return false;
            }


            // Fiber insets and fiber infill are tested on Polygons, while the other infill kinds
            // are tested on SegmentPolygons.
            if (_insetsXFiber is not null && _insetsXFiber.Any(ixfd => ixfd.Polygons.Count > 0))
            {
                return false;
            }


            if (_solidInfills is not null && _solidInfills.Any(sird=>sird.SegmentPolygons.Count > 0))
            {
                return false;
            }


            if (_fiberInfill is not null && _fiberInfill.Any(fird=>fird.Polygons.Count > 0))
            {
                return false;
            }


            if (_microInfill is not null && _microInfill.Any(mird=>mird.SegmentPolygons.Count > 0))
            {
                return false;
            }


            if (_overhangMicroInfill is not null && _overhangMicroInfill.Any(oird => oird.SegmentPolygons.Count > 0))
            {
                return false;
            }


            if (_overhangSolidInfill is not null && _overhangSolidInfill.Any(oird => oird.SegmentPolygons.Count > 0))
            {
                return false;
            }


            if (_solidMicroInfills is not null && _solidMicroInfills.Any(smird => smird.SegmentPolygons.Count > 0))
            {
                return false;
            }


            if (_cellularInfills is not null && _cellularInfills.Any(cird => cird.SegmentPolygons.Count > 0))
            {
                return false;
            }


            if (_cellularInfillsInFiber is not null && _cellularInfillsInFiber.Any(cfird => cfird.SegmentPolygons.Count > 0))
            {
                return false;
            }


            // A layer whose collections are all null is reported empty, the same as one with empty
            // entries.
            return true;
        }

        /// <summary>
        /// Hands the layer's AreaRes value to the mask so that the mask's area correction uses this
        /// layer's resolution.
        /// </summary>
        private void CorrectMaskArea(InternalMask mask)
        {
            mask.CorrectAreaRes(AreaRes);
        }
    }
}
