/*
 * Sets up a support island for interface regions. The base SupportIsland constructor runs first,
 * then this one sets the interface slot, the interface extrusion width and the entity type. It
 * then picks filament per mm and speed by layer. Layer 0 uses FLSpeed, with the Fiber first-layer
 * filament rate when InfillSBottomLayerCount is zero and SupportExtrusionFilamentPerMMFL
 * otherwise. All later layers use the interface filament rate and SupportInterfaceSpeed.
 */
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;

public class SupportIslandInterface : SupportIsland
{
    public SupportIslandInterface(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
        : base(sessionSet, polygonOptimizerWrapper, absoluteZUM, layerIndex)
    {
        SlotP = SessionSet.InterfaceSupportSlot;
        _extrusionWidthMicrons = SessionSet.Profile.SupportEWUMInterface;
        _entityType = EntityType.IslandSupportInterface;
        // InfillSBottomLayerCount only changes which filament rate layer 0 gets. For every other
        // layer, both branches end with the same interface rate and speed.
        if (sessionSet.Profile.InfillSBottomLayerCount == 0)
        {
            if (layerIndex == 0)
            {
                _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentPerMMFiberFL;
                _speed = SessionSet.Profile.FLSpeed;
                return;
            }

            _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentInterfacePerMM;
            _speed = SessionSet.Profile.SupportInterfaceSpeed;
            return;
        }

        if (layerIndex == 0)
        {
            _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentPerMMFL;
            _speed = SessionSet.Profile.FLSpeed;
            return;
        }

        _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentInterfacePerMM;
        _speed = SessionSet.Profile.SupportInterfaceSpeed;
    }
}
