using System.Collections.Generic;
using System.Linq;
using Cyrinia.LayersStruct.PPBlocksCollection;
using Cyrinia.LayersStruct.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Settings.PrintSettings;
using MSClipperLib;

namespace Cyrinia.LayersStruct.PrintLayer
{
    public partial class PrintLayer
    {
        // the builder Prepare works with: the block handlers order the entities against it
        private IPPBlocksCollectionBuilder preparingBuilder;

        /// <summary>
        /// Orders the plastic entities of the islands, slot by slot, from the last point and adds them to
        /// <see cref="ExtrudersEntities"/>; returns their print time
        /// </summary>
        private double HandlePlasticBlock(bool needLookForRein, List<ISEMPPPlastic> plasticSlots, EntityType requireEntities,
            List<IPrintIsland> islands, ref IntPoint lastPointRef)
        {
            double time = 0;

            foreach (var slotP in plasticSlots)
            {
                if (slotP is null)
                    continue;

                var printIslands = blocksBuilderHelper.GetEntitiesByExtruderP(requireEntities, slotP, islands, sessionSet);
                if (!printIslands.Any())
                    continue;

                var prepared = blocksBuilderHelper.PreparePrintIslands(preparingBuilder, printIslands, ref lastPointRef);
                if (!prepared.parts.Any())
                    continue;

                ExtrudersEntities.Add(new ExtruderEntities { Extruder = slotP, Entities = prepared.parts });
                time += prepared.time;
            }

            return time;
        }

        /// <summary>
        /// Orders the fibre entities (reinforced insets and infills) of the islands, slot by slot, from the last point and adds
        /// them to <see cref="ExtrudersEntities"/>; returns their print time
        /// </summary>
        private double HandleFiberBlock(bool needLookForRein, List<IPrintIsland> islands, ref IntPoint lastPointRef)
        {
            if (!needLookForRein || sessionSet.CurrentSessionCSEMs is null)
                return 0;

            double time = 0;
            var compositeSlots = sessionSet.CurrentSessionCSEMs.Where(x => x is not null).Distinct().ToList();

            foreach (var slotC in compositeSlots)
            {
                var printIslands = blocksBuilderHelper.GetEntitiesByExtruderPF(EntityType.InsetFiber | EntityType.InfillFiber, slotC, islands, sessionSet);
                if (!printIslands.Any())
                    continue;

                var prepared = blocksBuilderHelper.PreparePrintIslands(preparingBuilder, printIslands, ref lastPointRef);
                if (!prepared.parts.Any())
                    continue;

                ExtrudersEntities.Add(new ExtruderEntities { Extruder = slotC, Entities = prepared.parts });
                time += prepared.time;
            }

            return time;
        }
    }
}
