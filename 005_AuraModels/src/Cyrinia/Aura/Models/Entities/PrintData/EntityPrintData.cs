/*
 * Holds one entity's printing snapshot: the extruder slot and name, one material entry per
 * material used, the entity size and a time. Newtonsoft rebuilds it from JSON through the
 * constructor marked JsonConstructor. The other two constructors build it from an
 * EntityConsumption plus either a single plastic or a composite material. They read the entity's
 * amounts once as doubles, so later changes to the consumption object are not reflected here.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Cyrinia.Aura.Models.Entities.Total;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities.PrintData
{
    public class EntityPrintData
    {
        public ExtruderPrintData ExtruderData { get => extruderData; }

        public List<MaterialPrintData> MaterialDatas { get => materialDatas; }

        public EntityTypeSize EntitySize { get => entitySize; }

        public double Time { get => time; }

        private readonly ExtruderPrintData extruderData;

        private readonly List<MaterialPrintData> materialDatas = new();

        private readonly EntityTypeSize entitySize;

        private readonly double time;

        /// <summary>
        /// Parameter names match the field names so Newtonsoft can bind the JSON properties to
        /// them. The list passed in replaces the default empty one, so a null argument leaves
        /// MaterialDatas null.
        /// </summary>
        [JsonConstructor]
        public EntityPrintData(
            ExtruderPrintData extruderData,
            List<MaterialPrintData> materialDatas,
            EntityTypeSize entitySize,
            double time)
        {
            this.extruderData = extruderData;
            this.materialDatas = materialDatas;
            this.entitySize = entitySize;
            this.time = time;
        }

        public EntityPrintData(
            EntityType entityType,
            PlasticTotal plastic,
            EntityConsumption consumption,
            int slotIndex,
            string extruderName,
            EntityTypeSize entitySize,
            double time)
        {
            extruderData = new ExtruderPrintData(slotIndex, extruderName);

            // The amount is the single plastic bucket that EntityConsumption picks by first-match
            // flag order, not a total over every flag set in entityType.
            MaterialPrintData plasticData = new(
                    plastic.Name,
                    MaterialType.PLASTIC,
                    consumption.GetPlasticConsumptionByEntity(entityType),
                    plastic.FilamentDiameter,
                    plastic.Density,
                    plastic.SpoolWeight,
                    plastic.CostPerSpool);

            MaterialDatas.Add(plasticData);
            this.entitySize = entitySize;
            this.time = time;
        }

        public EntityPrintData(
            EntityType entityType,
            CompositeTotal composite,
            EntityConsumption consumption,
            int slotIndex,
            string extruderName,
            EntityTypeSize entitySize,
            double time)
        {
            extruderData = new ExtruderPrintData(slotIndex, extruderName);

            MaterialPrintData plasticData = new(
                    composite.PlasticName,
                    MaterialType.PLASTIC,
                    consumption.GetPlasticConsumptionByEntity(entityType),
                    composite.PlasticDiameter,
                    composite.PlasticDensity,
                    composite.PlasticSpoolWeight,
                    composite.PlasticCostPerSpool);

            // The fiber entry uses the same constructor, passing LinearDensity and
            // FiberSpoolLength in the positions where the plastic entry passes density and spool
            // weight.
            MaterialPrintData fiberData = new(
                    composite.FiberName,
                    MaterialType.FIBER,
                    consumption.GetFiberConsumptionByEntity(entityType),
                    composite.FiberDiameter,
                    composite.LinearDensity,
                    composite.FiberSpoolLength,
                    composite.CostPerSpool);

            // Plastic is added before fiber, so for entities built this way MaterialDatas[0] is
            // the plastic entry and MaterialDatas[1] is the fiber entry.
            MaterialDatas.Add(plasticData);
            MaterialDatas.Add(fiberData);
            this.entitySize = entitySize;
            this.time = time;
        }
    }
}
