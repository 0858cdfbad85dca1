/*
 * Overrides the base micro layer so that no step depends on the previous layer's border. When
 * bottom solid layers are configured, the solid area becomes the whole macro-layer area. Solid
 * infill and gap filling drop the border argument and delegate to shorter base overloads.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.Slicer;
using MSClipperLib;
using System.Collections.Generic;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.EntityFiller.MicroLayer;

public class MicroLayerFirst : MicroLayerMacro
{
    public override List<List<List<IntPoint>>> AreaForSolid
    {
        get
        {
            // A bottom layer count of zero or less keeps the base class's solid area. Any positive
            // count makes all of _areaMacroLayer solid.
            if (((ProfileTotal)SessionSet.Profile).InfillSBottomLayerCount <= 0)
                return base.AreaForSolid;
            return _areaMacroLayer;
        }
    }
    public MicroLayerFirst(int absoluteZUM, 
        int layerIndex, 
        int macroLayerIndex,
        LayerEntity layerEntity, 
        ILayerStructFactory geometryFact,
        SessionSet sessionSet, 
        UtilHelpers helpers,
        IEntityFillerHelperWrapper entityFillerHelper,
        IEntityFillerFactory eff)
        : base(absoluteZUM, layerIndex, macroLayerIndex, layerEntity, geometryFact, sessionSet, helpers, entityFillerHelper, eff)  
    {

    }
    protected override void GenerateSolidMicroInfill(List<List<List<IntPoint>>> area, IReadOnlyList<List<List<IntPoint>>> prevBorder, SessionSet sessionSet)
    {
        // prevBorder is ignored, and only the area and session settings are passed on.
        GenerateSolidMicroInfill(area, sessionSet);
    }
    protected override void GenerateFillGaps(List<List<List<IntPoint>>> areaDiff, IReadOnlyList<List<List<IntPoint>>> prevBorder, SessionSet sessionSet)
    {
        // prevBorder and sessionSet are both dropped, and the overload is called with a fixed
        // false flag.
        GenerateFillGaps(areaDiff, false);
    }
}
