/*
 * Sets up a support island that takes its print slot and extrusion width from the session profile.
 * It picks the filament rate and speed from the layer index and the bottom-layer count. Cloning
 * goes through a private constructor that reruns this setup for the new layer, so those values are
 * recomputed rather than copied.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using System.Linq;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using MSClipperLib;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.SupportIsland;

public class SupportIslandThick : SupportIsland
{
    public SupportIslandThick(SessionSet sessionSet, PolygonOptimizer polygonOptimizerWrapper, long absoluteZUM, int layerIndex)
        : base(sessionSet, polygonOptimizerWrapper, absoluteZUM, layerIndex)
    {
        SlotP = SessionSet.SupportSlot;
        _extrusionWidthMicrons = SessionSet.Profile.SupportEWUMRegular;
        _entityType = EntityType.IslandSupport;
        // With no bottom layers, layer 0 uses the fiber first-layer filament rate. In both cases
        // every later layer uses the thick support rate and support speed.
        if (sessionSet.Profile.InfillSBottomLayerCount == 0)
        {
            if (layerIndex == 0)
            {
                _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentPerMMFiberFL;
                _speed = SessionSet.Profile.FLSpeed;
                return;
            }

            _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentThickPerMM;
            _speed = SessionSet.Profile.SupportSpeed;
            return;
        }

        // When there are bottom layers, layer 0 uses the plain first-layer filament rate at
        // first-layer speed.
        if (layerIndex == 0)
        {
            _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentPerMMFL;
            _speed = SessionSet.Profile.FLSpeed;
            return;
        }

        _filamentPerMM = SessionSet.Profile.SupportExtrusionFilamentThickPerMM;
        _speed = SessionSet.Profile.SupportSpeed;
    }

    [ExcludeFromCodeCoverage]
    public override ISupportIsland CloneWithAbsoluteZUM(long absoluteZUM, int layerIndex)
    {
        // Because the constructor runs again, a clone moved from layer 0 to layer 5 gets
        // SupportSpeed instead of FLSpeed.
        return new SupportIslandThick(this, absoluteZUM, layerIndex);
    }

    [ExcludeFromCodeCoverage]
    private SupportIslandThick(SupportIslandThick source, long absoluteZUM, int layerIndex)
        : this(source.SessionSet, source._polygonOptimizerWrapper, absoluteZUM, layerIndex)
    {
        // Only non-empty collections are copied. Empty ones keep the fresh lists from the base
        // constructor, and the prepared paths start unset.
        if (source.Perimeters.TrueAny())
        {
            Perimeters = source.Perimeters.Select(p => p.Clone()).ToList();
        }

        if (source.Infill.TrueAny())
        {
            Infill = source.Infill.Select(p => p.Clone()).ToList();
        }

        if (source.Contour.TrueAny())
        {
            Contour = source.Contour.Select(p => p.Clone()).ToList();
        }
    }
}
