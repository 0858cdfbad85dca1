/*
 * Sets up a regular support island, with the same constructor layout as the interface variant. It
 * sets SupportSlot, the regular extrusion width and IslandSupport, then picks filament per mm and
 * speed by layer. Layer 0 uses FLSpeed, with the Fiber first-layer rate only when
 * InfillSBottomLayerCount is zero. All later layers use SupportExtrusionFilamentThinPerMM and
 * SupportSpeed.
 */
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;

public class SupportIslandThin : SupportIsland
{
    public SupportIslandThin(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
        : base(sessionSet, polygonOptimizerWrapper, absoluteZUM, layerIndex)
    {
        SlotP = SessionSet.SupportSlot;
        _entityType = EntityType.IslandSupport;
        _extrusionWidthMicrons = SessionSet.Profile.SupportEWUMRegular;
        // As in the interface variant, this check only matters for layer 0. For example, a layer
        // index of 3 gets the thin rate and SupportSpeed whatever the count is.
        if (sessionSet.Profile.InfillSBottomLayerCount == 0)
        {
            if (layerIndex == 0)
            {
                _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentPerMMFiberFL;
                _speed = SessionSet.Profile.FLSpeed;
                return;
            }

            _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentThinPerMM;
            _speed = SessionSet.Profile.SupportSpeed;
            return;
        }

        if (layerIndex == 0)
        {
            _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentPerMMFL;
            _speed = SessionSet.Profile.FLSpeed;
            return;
        }

        _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentThinPerMM;
        _speed = SessionSet.Profile.SupportSpeed;
    }
}
