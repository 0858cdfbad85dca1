/*
 * Imports printer, slot, slot material and extruder settings from the file at the given path and
 * reconciles the stored settings against them. Imported child records are first grouped by the
 * imported printer that owns them. Each imported printer's imported children are then passed to
 * UpdateToNew together with that printer's stored children. Stored non-temporary printers missing
 * from the import are passed to LowAP. The printer-level UpdateToNew runs last, after all
 * children.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Stores;
using Unity.Interception.Utilities;
using Cyrinia.Aura.Util.Extensions;

namespace Cyrinia.SettingsDB.StoreManager
{
    public partial class StoreManager
    {
        protected virtual void UpdateToNewPrinters(string path)
        {
            var store = _factory.GetSettingStore<PrinterSettings>();

            var schemaPrinters = _factory.ExportImportHelper.Import<PrinterSettings>(path).ToList();
            // Runs on the imported printers before any child records are imported.
            this.SetAPForUnlistedSettings<PrinterSettings>(store, schemaPrinters);

            var slotSchema = _factory.ExportImportHelper.Import<SlotSettings>(path);
            // Printer is null when no imported printer has the group's ParentGUID, so such groups
            // never match the per-printer lookups below.
            var groupedSchemaSlots = slotSchema
                .GroupBy(x => x.ParentGUID, (k, v) => new { Printer = schemaPrinters.FirstOrDefault(p => p.GUID == k), Second = v })
                .ToList();

            var eqSchema = _factory.ExportImportHelper.Import<SlotExtruderMaterialSetting>(path);
            // Material settings hold only a slot GUID, so the owning printer is reached through
            // the imported slot's ParentGUID. Materials whose slot is not in the import are
            // dropped by the inner join.
            var groupedEzSchemaSlots = eqSchema.Join(slotSchema, x => x.PrinterSlotGuid, x => x.GUID, (x, z) => (x, z))
                .GroupBy(x => x.z.ParentGUID, (k, v) => new { Printer = schemaPrinters.FirstOrDefault(p => p.GUID == k), Second = v.Select(y => y.x) })
                .ToList();

            var pSettingsSchema = _factory.ExportImportHelper.Import<ExtruderPSettings>(path);
            var groupedPsSchemaSlots = pSettingsSchema
                .GroupBy(x => x.ParentGUID, (k, v) => new { Printer = schemaPrinters.FirstOrDefault(p => p.GUID == k), Second = v })
                .ToList();

            var cSettingsSchema = _factory.ExportImportHelper.Import<ExtruderCSettings>(path);
            var groupedCsSchemaSlots = cSettingsSchema
                .GroupBy(x => x.ParentGUID, (k, v) => new { Printer = schemaPrinters.FirstOrDefault(p => p.GUID == k), Second = v })
                .ToList();

            var printers = store.ReadAll().Where(x => !x.IsTemp).ToList();

            // Matches on GUID, so a stored printer whose GUID is absent from the import gets
            // LowAP.
            printers.Except(schemaPrinters, x => x.GUID, x => x.GUID).ForEach(x => this.LowAP(x));

            // Filtering comes after LowAP, so unapproved missing printers are still lowered, but
            // only approved ones reach the final printer update.
            printers = printers.Where(x => x.IsBelmetoApproved.Total).ToList();

            foreach (var p in schemaPrinters)
            {
                // Group keys are distinct and each group's Printer GUID equals its key, so at most
                // one group matches. A printer without imported slots gets an empty list.
                var srcSlots = groupedSchemaSlots.SingleOrDefault(x => x.Printer?.GUID == p.GUID)?.Second.ToList() ?? new List<SlotSettings>();
                var dstSlots = _factory.GetSettingStore<SlotSettings>().ReadByParent(p.GUID, false).ToList();

                this.UpdateToNew<SlotSettings>(srcSlots, dstSlots);

                var ssmgUpdate = groupedEzSchemaSlots.SingleOrDefault(x => x.Printer?.GUID == p.GUID)?.Second.ToList() ?? new List<SlotExtruderMaterialSetting>();
                // Stored materials are tied to this printer through its stored slots, matching the
                // import side's join through slots.
                var slotMaterials = _factory.GetSettingStore<SlotExtruderMaterialSetting>().ReadAll()
                    .Join(dstSlots, x => x.PrinterSlotGuid, x => x.GUID, (x, z) => (x, z)).Where(x => x.z.ParentGUID == p.GUID).Select(x => x.x)
                    .ToList();

                this.UpdateToNew<SlotExtruderMaterialSetting>(ssmgUpdate, slotMaterials);


                var schemaPsettings = groupedPsSchemaSlots.SingleOrDefault(x => x.Printer?.GUID == p.GUID)?.Second.ToList() ?? new List<ExtruderPSettings>();
                var psettings = _factory.GetSettingStore<ExtruderPSettings>().ReadByParent(p.GUID, false).ToList();
                this.UpdateToNew<ExtruderPSettings>(schemaPsettings, psettings);


                var schemaCsettings = groupedCsSchemaSlots.SingleOrDefault(x => x.Printer?.GUID == p.GUID)?.Second.ToList() ?? new List<ExtruderCSettings>();
                var csettings = _factory.GetSettingStore<ExtruderCSettings>().ReadByParent(p.GUID, false).ToList();
                this.UpdateToNew<ExtruderCSettings>(schemaCsettings, csettings);

            }
            this.UpdateToNew<PrinterSettings>(schemaPrinters, printers);
        }
    }
}
