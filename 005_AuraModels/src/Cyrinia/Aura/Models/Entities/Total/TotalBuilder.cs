using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Entities.Project;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cyrinia.Aura.Models.Entities.Total
{
    public class TotalBuilder
    {
        public static TSource TrySingle<TSource>(IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            try
            {
                return source.Single(predicate);
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("error getting ");
                sb.Append(source);
                sb.Append(' ');
                sb.Append(e.Message);
                Console.WriteLine(sb.ToString());
                foreach (TSource t in source)
                {
                    sb.Clear();
                    sb.Append(t);
                    sb.Append(" | ");
                    sb.Append(predicate(t));
                    sb.Append(" ; ");
                    Console.WriteLine(sb.ToString());
                }
                throw;
            }
        }

        public static SettingsSetTotal BuildSessionSetTotal(
            Printer printer,
            Profile profile,
            SettingsSet settingsSet,
            IEnumerable<Slot> slots,
            IEnumerable<SlotExtruderMaterial> sems,
            IEnumerable<Plastic> plastics,
            IEnumerable<Composite> composites,
            IEnumerable<ExtruderP> extruderPs,
            IEnumerable<ExtruderC> extruderCs)
        {
            SlotExtruderMaterial sem0 = TrySingle(sems, s => s.Id == settingsSet.Inset0SemId);
            Slot slot0 = TrySingle(slots, s => s.Id == sem0.SlotId);
            SlotExtruderMaterial sem1 = TrySingle(sems, s => s.Id == settingsSet.InsetXpSemId);
            Slot slot1 = TrySingle(slots, s => s.Id == sem1.SlotId);
            SlotExtruderMaterial sem2 = TrySingle(sems, s => s.Id == settingsSet.InfillPSemId);
            Slot slot2 = TrySingle(slots, s => s.Id == sem2.SlotId);
            SlotExtruderMaterial sem3 = TrySingle(sems, s => s.Id == settingsSet.InfillPCellularSemId);
            Slot slot3 = TrySingle(slots, s => s.Id == sem3.SlotId);
            SlotExtruderMaterial sem4 = TrySingle(sems, s => s.Id == settingsSet.SupportSemId);
            Slot slot4 = TrySingle(slots, s => s.Id == sem4.SlotId);
            SlotExtruderMaterial sem5 = TrySingle(sems, s => s.Id == settingsSet.SupportInterfaceSemId);
            Slot slot5 = TrySingle(slots, s => s.Id == sem5.SlotId);
            SlotExtruderMaterial sem6 = TrySingle(sems, s => s.Id == settingsSet.BrimSemId);
            Slot slot6 = TrySingle(slots, s => s.Id == sem6.SlotId);
            SlotExtruderMaterial sem7 = TrySingle(sems, s => s.Id == settingsSet.SkirtSemId);
            Slot slot7 = TrySingle(slots, s => s.Id == sem7.SlotId);
            SlotExtruderMaterial compositeSemW = TrySingle(sems, s => s.Id == settingsSet.InsetXfSemId);
            Slot? slotW = compositeSemW is not null ? TrySingle(slots, s => s.Id == compositeSemW.SlotId) : null;
            SlotExtruderMaterial compositeSemP = TrySingle(sems, s => s.Id == settingsSet.InfillFSemId);
            Slot? slotP = compositeSemW is not null ? TrySingle(slots, s => s.Id == compositeSemP.SlotId) : null;
            SEMPlasticTotal
                plasticSEM0 = new SEMPlasticTotal(
                    slot0,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem0.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem0.PlasticId)!)
                ),
                plasticSEM1 = new SEMPlasticTotal(
                    slot1,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem1.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem1.PlasticId)!)
                ),
                plasticSEM2 = new SEMPlasticTotal(
                    slot2,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem2.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem2.PlasticId)!)
                ),
                plasticSEM3 = new SEMPlasticTotal(
                    slot3,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem3.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem3.PlasticId)!)
                ),
                plasticSEM4 = new SEMPlasticTotal(
                    slot4,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem4.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem4.PlasticId)!)
                ),
                plasticSEM5 = new SEMPlasticTotal(
                    slot5,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem5.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem5.PlasticId)!)
                ),
                plasticSEM6 = new SEMPlasticTotal(
                    slot6,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem6.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem6.PlasticId)!)
                ),
                plasticSEM7 = new SEMPlasticTotal(
                    slot7,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == sem7.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == sem7.PlasticId)!)
                );
            SEMCompositeTotal? compositeSEMW = slotW is not null && compositeSemW is not null
                ? new SEMCompositeTotal(
                    slotW,
                    new ExtruderCTotal(extruderCs.SingleOrDefault(ep => ep.Id == compositeSemW.ExtruderCId)!),
                    new CompositeTotal(composites.SingleOrDefault(p => p.Id == compositeSemW.CompositeId)!)
                ) : null;
            SEMCompositeTotal? compositeSEMP = slotP is not null && compositeSemP is not null
                ? new SEMCompositeTotal(
                    slotP,
                    new ExtruderCTotal(extruderCs.SingleOrDefault(ep => ep.Id == compositeSemP.ExtruderCId)!),
                    new CompositeTotal(composites.SingleOrDefault(p => p.Id == compositeSemP.CompositeId)!)
                ) : null;
            PrinterTotal printerTotal = new PrinterTotal(printer);
            ProfileTotal profileTotal = new
            (
                profile,
                plasticSEM0,
                plasticSEM1,
                plasticSEM2,
                plasticSEM3,
                plasticSEM4,
                plasticSEM5,
                plasticSEM6,
                plasticSEM7,
                compositeSEMW,
                compositeSEMP
            );
            SettingsSetTotal settingsSetTotal = new
            (
                printerTotal,
                profileTotal,
                plasticSEM0,
                plasticSEM1,
                plasticSEM2,
                plasticSEM3,
                plasticSEM4,
                plasticSEM5,
                plasticSEM6,
                plasticSEM7,
                compositeSEMW,
                compositeSEMP
            );
            return settingsSetTotal;
        }
    }
}
