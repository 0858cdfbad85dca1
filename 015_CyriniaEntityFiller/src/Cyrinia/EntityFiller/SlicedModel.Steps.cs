using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cyrinia.Aura.Engine.Util;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.EntityFiller.MicroLayer;
using Cyrinia.Slicer;
using MSClipperLib;

namespace Cyrinia.EntityFiller
{
    // The per-layer steps the pipeline of SlicedModel runs: each hands one layer (or macro layer) to MicroLayer*.
    public partial class SlicedModel
    {
        private void GenerateLayerInset0(MicroLayerBase layer, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            layer.GenerateInset0();
        }

        /// <summary>
        /// The macro layer's area is what all micro layers of its group leave inside their outer walls;
        /// every layer of the group learns it, and the internal masks are cut to it.
        /// </summary>
        private void PrepareMicroLayerGroup(List<MicroLayerBase> microLayGroup)
        {
            var macroLayer = microLayGroup.Last();
            var walled = microLayGroup
                .Where(x => x.LayerEntity.HasFlag(LayerEntity.Model))
                .Select(x => x.AreaAfterInsetP0)
                .ToList();

            var areaRes = walled.Any()
                ? _enFHelper.GenerateAreaRes(walled)
                : PolygonHelper.Clone(macroLayer.AllArea ?? new List<List<List<IntPoint>>>());

            macroLayer.ChangeAreaRes(areaRes);
            foreach (var layer in microLayGroup)
            {
                layer.SetAreaMacroLayer(areaRes);
                if (layer is MicroLayerRegular regular)
                    regular.SetAreaRes((MicroLayerMacro)macroLayer);
                layer.UpdateInternalMasksAreaRes();
            }
        }

        private void GenerateMicroInfillInLayer(MicroLayerBase layer, List<List<List<IntPoint>>> prevBorder, int layerIndex)
        {
            layer.GenerateMicroinfill(prevBorder ?? new List<List<List<IntPoint>>>(), layerIndex);
        }

        private void GenerateInsetXPFirstPart(MicroLayerMacro macroLayer) => macroLayer.GenerateInsetXPFirstPart();

        private void GenerateInsetXPSecondPart(MicroLayerMacro macroLayer) => macroLayer.GenerateInsetXPSecondPart();

        private void GenerateInsetXF(MicroLayerMacro macroLayer) => macroLayer.GenerateInsetXF();

        /// <summary>Adds the tops and bottoms of the neighbouring macro layers (within the solid layer counts) to this one's.</summary>
        private void AdjoinSIALayer(int index)
        {
            _enFHelper.SumSIA(index, SIA, _macroLayers, _profile.Profile.InfillSTopLayerCount, _profile.Profile.InfillSBottomLayerCount);
        }

        /// <summary>The thin top layers are filled on their own: they leave the solid infill areas.</summary>
        private void AdjoinSIASpecialLayer(int index)
        {
            _enFHelper.RemoveSpecialSIAFromSIA(index, SIASpecial, SIA);
        }

        /// <summary>
        /// Fibre needs a solid bed: where the macro layer above lays fibre insets, this one is filled solid.
        /// </summary>
        private void GenerateSolidInfillBelowFiber(int index, Dictionary<MicroLayerBase, List<List<List<IntPoint>>>> areaMap)
        {
            if (index + 1 >= _macroLayers.Count)
                return;

            if (!areaMap.TryGetValue(_macroLayers[index + 1], out var fiberAbove) || !fiberAbove.TrueAny())
                return;

            var macroLayer = _macroLayers[index];
            if (!macroLayer.AreaRes.TrueAny())
                return;

            var below = PolygonHelper.Intersect(macroLayer.AreaRes, fiberAbove);
            if (!below.TrueAny())
                return;

            macroLayer.SIA = macroLayer.SIA.TrueAny() ? PolygonHelper.UnionPoly(macroLayer.SIA, below, true) : below;
            macroLayer.ChangeAreaRes(PolygonHelper.Difference(macroLayer.AreaRes, below, 10, true, false));
        }

        private static bool BelongsToMacroLayer(List<MicroLayerBase> microLayGroup, MicroLayerMacro macroLayer)
        {
            return microLayGroup.Contains(macroLayer);
        }

        /// <summary>The micro layer takes the macro layer's remaining area; its internal masks are cut to it (solid infill left them).</summary>
        private static void ApplySolidInfillMask(MicroLayerRegular microLayer, MicroLayerMacro macroLayer)
        {
            microLayer.SetAreaRes(macroLayer);
            microLayer.UpdateInternalMasksAreaRes();
        }

        /// <summary>The micro layer takes the solid infill areas of its macro layer, as its flags allow.</summary>
        private static void ApplySolidInfillAreas(MicroLayerRegular microLayer, MicroLayerMacro macroLayer)
        {
            microLayer.SetSIAFromMacroIsland(macroLayer, microLayer.LayerEntity);
            microLayer.SetSIAForMicroFromMacroIsland(macroLayer, microLayer.LayerEntity);
        }

        private void GenerateSolidInfillInLayer(MicroLayerBase layer, List<List<List<IntPoint>>> prevBorder, int firstInset0Index, int firstInfillPIndex)
        {
            layer.GenerateSolidInfill(prevBorder ?? new List<List<List<IntPoint>>>(), firstInset0Index, firstInfillPIndex, layer.SessionSet, layer.LayerEntity);
        }

        /// <summary>The macro layer lays its fibre first; the micro layer then takes the area left for plastic infill.</summary>
        private static void ApplyInfillFromMacro(MicroLayerRegular microLayer, MicroLayerMacro macroLayer)
        {
            macroLayer.GenerateFiberInfill();
            microLayer.SetAreaRes(macroLayer);
            microLayer.UpdateInternalMasksAreaRes();
        }

        private static void GenerateLayerInfill(MicroLayerBase layer)
        {
            if (layer is MicroLayerMacro macroLayer)
                macroLayer.GenerateFiberInfill();

            layer.GenerateCellularInfill();
        }

        private static void MergeClosePlasticInsets(MicroLayerMacro macroLayer)
        {
            macroLayer.MergeCloseInsets(macroLayer.SessionSet);
        }

        private static void AddGapsToMacroLayer(MicroLayerMacro macroLayer)
        {
            macroLayer.SIA ??= new List<List<List<IntPoint>>>();
            macroLayer.AddGapsToSIA();
        }
    }
}
