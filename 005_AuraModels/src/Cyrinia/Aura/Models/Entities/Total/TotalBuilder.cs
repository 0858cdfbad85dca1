/*
 * Resolves a settings set's id references against flat lists of printer records and wraps the
 * results in "total" objects. BuildSessionSetTotal follows each role id on the settings set to a
 * SlotExtruderMaterial, then to its Slot, extruder and material, and wraps each group in a
 * per-role total. ProfileTotal and SettingsSetTotal then receive the same per-role total
 * instances. TrySingle does the strict lookups for SEMs and slots, printing the candidates to the
 * console before rethrowing when a lookup does not find exactly one match.
 */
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
        /// <summary>
        /// Strict lookup that must find exactly one element; when it fails it logs diagnostics to
        /// the console and rethrows the original exception.
        /// </summary>
        public static TSource TrySingle<TSource>(IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            try
            {
                // Single throws InvalidOperationException when no element matches or more than one
                // does, which sends control to the diagnostic branch.
                return source.Single(predicate);
            }
            catch (Exception e)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("error getting ");
                // Append(object) writes the sequence's ToString(), which for many collection types
                // is only the type name; the per-element loop below carries the useful detail.
                sb.Append(source);
                sb.Append(' ');
                sb.Append(e.Message);
                Console.WriteLine(sb.ToString());
                // Enumerates the source a second time and re-runs the predicate, printing one
                // "element | True/False" line per candidate. For example, two True lines point to
                // a duplicate id, and no True lines point to a missing one.
                foreach (TSource t in source)
                {
                    // The same builder is reused for every line, so it must be cleared or each
                    // line would repeat all earlier text.
                    sb.Clear();
                    sb.Append(t);
                    sb.Append(" | ");
                    sb.Append(predicate(t));
                    sb.Append(" ; ");
                    Console.WriteLine(sb.ToString());
                }
                // A bare throw rethrows the original exception with its stack trace intact, so
                // callers see the real Single failure.
                throw;
            }
        }

        /// <summary>
        /// Builds the full total for one settings set: eight plastic roles, two composite roles,
        /// the printer and the profile.
        /// </summary>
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
            // Each SEM is resolved before its slot, because the slot predicate closes over the
            // SEM's SlotId. A settings-set id matching zero or several SEMs throws here through
            // TrySingle.
            SlotExtruderMaterial inset0Sem = TrySingle(sems, s => s.Id == settingsSet.Inset0SemId);
            Slot inset0Slot = TrySingle(slots, s => s.Id == inset0Sem.SlotId);
            SlotExtruderMaterial insetXPSem = TrySingle(sems, s => s.Id == settingsSet.InsetXpSemId);
            Slot insetXPSlot = TrySingle(slots, s => s.Id == insetXPSem.SlotId);
            SlotExtruderMaterial infillPSem = TrySingle(sems, s => s.Id == settingsSet.InfillPSemId);
            Slot infillPSlot = TrySingle(slots, s => s.Id == infillPSem.SlotId);
            SlotExtruderMaterial infillPCellularSem = TrySingle(sems, s => s.Id == settingsSet.InfillPCellularSemId);
            Slot infillPCellularSlot = TrySingle(slots, s => s.Id == infillPCellularSem.SlotId);
            SlotExtruderMaterial supportSem = TrySingle(sems, s => s.Id == settingsSet.SupportSemId);
            Slot supportSlot = TrySingle(slots, s => s.Id == supportSem.SlotId);
            SlotExtruderMaterial supportInterfaceSem = TrySingle(sems, s => s.Id == settingsSet.SupportInterfaceSemId);
            Slot supportInterfaceSlot = TrySingle(slots, s => s.Id == supportInterfaceSem.SlotId);
            SlotExtruderMaterial brimSem = TrySingle(sems, s => s.Id == settingsSet.BrimSemId);
            Slot brimSlot = TrySingle(slots, s => s.Id == brimSem.SlotId);
            SlotExtruderMaterial skirtSem = TrySingle(sems, s => s.Id == settingsSet.SkirtSemId);
            Slot skirtSlot = TrySingle(slots, s => s.Id == skirtSem.SlotId);
            // The two F roles use nullable slots, and each slot lookup runs only when the SEM
            // tested in its guard is non-null.
            SlotExtruderMaterial insetXFSem = TrySingle(sems, s => s.Id == settingsSet.InsetXfSemId);
            Slot? insetXFSlot = insetXFSem is not null ? TrySingle(slots, s => s.Id == insetXFSem.SlotId) : null;
            SlotExtruderMaterial infillFSem = TrySingle(sems, s => s.Id == settingsSet.InfillFSemId);
            Slot? infillFSlot = insetXFSem is not null ? TrySingle(slots, s => s.Id == infillFSem.SlotId) : null;
            // Extruder and plastic lookups use SingleOrDefault instead of TrySingle. A duplicate
            // id still throws, but a missing id yields null, which the null-forgiving operator
            // passes into the constructor unchecked.
            SEMPlasticTotal
                inset0SemTotal = new SEMPlasticTotal(
                    inset0Slot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == inset0Sem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == inset0Sem.PlasticId)!)
                ),
                insetXPSemTotal = new SEMPlasticTotal(
                    insetXPSlot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == insetXPSem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == insetXPSem.PlasticId)!)
                ),
                infillPSemTotal = new SEMPlasticTotal(
                    infillPSlot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == infillPSem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == infillPSem.PlasticId)!)
                ),
                infillPCellularSemTotal = new SEMPlasticTotal(
                    infillPCellularSlot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == infillPCellularSem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == infillPCellularSem.PlasticId)!)
                ),
                supportSemTotal = new SEMPlasticTotal(
                    supportSlot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == supportSem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == supportSem.PlasticId)!)
                ),
                supportInterfaceSemTotal = new SEMPlasticTotal(
                    supportInterfaceSlot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == supportInterfaceSem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == supportInterfaceSem.PlasticId)!)
                ),
                brimSemTotal = new SEMPlasticTotal(
                    brimSlot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == brimSem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == brimSem.PlasticId)!)
                ),
                skirtSemTotal = new SEMPlasticTotal(
                    skirtSlot,
                    new ExtruderPTotal(extruderPs.SingleOrDefault(ep => ep.Id == skirtSem.ExtruderPId)!),
                    new PlasticTotal(plastics.SingleOrDefault(p => p.Id == skirtSem.PlasticId)!)
                );
            // The composite total is built from extruderCs and composites only when both the slot
            // and the SEM are non-null, otherwise it stays null.
            SEMCompositeTotal? insetXFSemTotal = insetXFSlot is not null && insetXFSem is not null
                ? new SEMCompositeTotal(
                    insetXFSlot,
                    new ExtruderCTotal(extruderCs.SingleOrDefault(ep => ep.Id == insetXFSem.ExtruderCId)!),
                    new CompositeTotal(composites.SingleOrDefault(p => p.Id == insetXFSem.CompositeId)!)
                ) : null;
            // Same pattern as insetXF; a null infillF slot leaves infillFSemTotal null for both
            // the profile and the settings set.
            SEMCompositeTotal? infillFSemTotal = infillFSlot is not null && infillFSem is not null
                ? new SEMCompositeTotal(
                    infillFSlot,
                    new ExtruderCTotal(extruderCs.SingleOrDefault(ep => ep.Id == infillFSem.ExtruderCId)!),
                    new CompositeTotal(composites.SingleOrDefault(p => p.Id == infillFSem.CompositeId)!)
                ) : null;
            // The printer needs no id resolution and is wrapped directly.
            PrinterTotal printerTotal = new PrinterTotal(printer);
            // The profile gets the same ten role totals as the settings set below, passed as the
            // same object references rather than rebuilt.
            ProfileTotal profileTotal = new
            (
                profile,
                inset0SemTotal,
                insetXPSemTotal,
                infillPSemTotal,
                infillPCellularSemTotal,
                supportSemTotal,
                supportInterfaceSemTotal,
                brimSemTotal,
                skirtSemTotal,
                insetXFSemTotal,
                infillFSemTotal
            );
            // Argument order must match the constructor's parameter order: printer, profile, the
            // eight plastic roles, then the two nullable composite roles.
            SettingsSetTotal settingsSetTotal = new
            (
                printerTotal,
                profileTotal,
                inset0SemTotal,
                insetXPSemTotal,
                infillPSemTotal,
                infillPCellularSemTotal,
                supportSemTotal,
                supportInterfaceSemTotal,
                brimSemTotal,
                skirtSemTotal,
                insetXFSemTotal,
                infillFSemTotal
            );
            return settingsSetTotal;
        }
    }
}
