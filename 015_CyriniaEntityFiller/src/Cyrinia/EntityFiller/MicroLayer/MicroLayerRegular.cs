/*
 * Copies results already computed for a macro layer into this micro layer. FillMicroFromMacro
 * appends clones of the macro's inset and infill collections, each re-stamped with this layer's
 * AbsoluteZUM and LayerIndex. A collection is copied only when this layer's entity or any internal
 * mask's entity has the matching flag. SetAreaRes, SetSIAFromMacroIsland and
 * SetSIAForMicroFromMacroIsland each replace their target collection with a clone of the macro's.
 */
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.LayersStruct;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Infill;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland.Inset;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Slicer;
using MSClipperLib;
using System.Linq;
using Cyrinia.EntityFiller.Mask;
using Cyrinia.Aura.Engine.Util;
using System.Collections.Generic;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
namespace Cyrinia.EntityFiller.MicroLayer;

public partial class MicroLayerRegular : MicroLayerBase
{

    public MicroLayerRegular(int absoluteZUM, int layerIndex, int macroLayerIndex, LayerEntity layerEntity, ILayerStructFactory geometryFact, SessionSet sessionSet, UtilHelpers helpers, IEntityFillerHelperWrapper entityFillerHelper, IEntityFillerFactory eff) : base(absoluteZUM, layerIndex, macroLayerIndex, layerEntity, geometryFact, sessionSet, helpers, entityFillerHelper, eff)
    {
    }

    public void FillMicroFromMacro(MicroLayerMacro macroLayer)
    {
        // This is a lazy query, so each Any call below enumerates InternalMasks again.
        var layerEntitiesMicroIslands = InternalMasks.Select(x => x.LayerEntity);

        if ((LayerEntity.HasFlag(LayerEntity.PlasticInset) || layerEntitiesMicroIslands.Any(x => x.HasFlag(LayerEntity.PlasticInset))) && macroLayer._insetsXPlastic != null)
        {
            // Select is deferred, so the clones are created only when AddRange enumerates them.
            var _insetsXPlastic_Clone = macroLayer._insetsXPlastic.Select(a => a.CloneWithAbsoluteZUM(AbsoluteZUM, LayerIndex));
            // Created only on first use. Existing entries are kept, so calling this method again
            // appends the macro's items a second time.
            _insetsXPlastic ??= new();
            _insetsXPlastic.AddRange(_insetsXPlastic_Clone);
        }

        // Both the fiber infill and the fiber inset copies are gated by the PlasticFillInfill
        // flag.
        if ((LayerEntity.HasFlag(LayerEntity.PlasticFillInfill) || layerEntitiesMicroIslands.Any(x => x.HasFlag(LayerEntity.PlasticFillInfill))) && macroLayer._fiberInfill != null)
        {
            var _fiberInfill_Clone = macroLayer._fiberInfill.Select(a => a.CloneWithAbsoluteZUM(AbsoluteZUM, LayerIndex));
            _fiberInfill ??= new();
            _fiberInfill.AddRange(_fiberInfill_Clone);
        }
        if ((LayerEntity.HasFlag(LayerEntity.PlasticFillInfill) || layerEntitiesMicroIslands.Any(x => x.HasFlag(LayerEntity.PlasticFillInfill))) && macroLayer._insetsXFiber != null)
        {
            var _insetsXFiber_Clone = macroLayer._insetsXFiber.Select(a => a.CloneWithAbsoluteZUM(AbsoluteZUM, LayerIndex));
            _insetsXFiber ??= new();
            _insetsXFiber.AddRange(_insetsXFiber_Clone);
        }

        if ((LayerEntity.HasFlag(LayerEntity.FiberFillInfill) || layerEntitiesMicroIslands.Any(x => x.HasFlag(LayerEntity.FiberFillInfill))) && macroLayer._cellularInfillsInFiber != null)
        {
            var _cellularInfillsInFiber_Clone = macroLayer._cellularInfillsInFiber.Select(a => a.CloneWithAbsoluteZUM(AbsoluteZUM, LayerIndex));
            _cellularInfillsInFiber ??= new();
            _cellularInfillsInFiber.AddRange(_cellularInfillsInFiber_Clone);
        }
    }


    public virtual void SetAreaRes(MicroLayerMacro macroLayer)
    {
        // Cleared first, so AreaRes ends up empty whenever TrueAny reports nothing to copy.
        AreaRes.Clear();
        if (macroLayer.AreaRes.TrueAny())
        {
            AreaRes.AddRange(macroLayer.AreaRes.Clone());
        }
    }


    public void SetSIAFromMacroIsland(MicroLayerMacro macroLayer, LayerEntity layerEntity)
    {
        // Reset before the checks, so SIA is empty rather than left over when the passed
        // layerEntity lacks FiberFillInfill or the macro has none.
        SIA = new();
        if (!layerEntity.HasFlag(LayerEntity.FiberFillInfill))
            return;

        if (macroLayer.SIA.Count == 0)
            return;

        SIA.AddRange(macroLayer.SIA.Clone());
    }

    public void SetSIAForMicroFromMacroIsland(MicroLayerMacro macroLayer, LayerEntity layerEntity)
    {
        // Reset before the checks. The macro's SIAForMicro may be null, and in that case it is
        // treated the same as empty.
        SIAForMicro = new();
        if (!layerEntity.HasFlag(LayerEntity.PlasticSIA))
            return;

        if (macroLayer.SIAForMicro is null || macroLayer.SIAForMicro.Count == 0)
            return;

        SIAForMicro.AddRange(macroLayer.SIAForMicro.Clone());
    }



}
