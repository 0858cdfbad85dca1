/*
 * Manages the links between printer slots, extruders and materials (SEM records), printer slots
 * themselves, and the outer sizes of the brim, skirt and wipe tower for the current session. Each
 * SEM record stores extruder and material GUIDs in separate fields chosen by concrete type.
 * Removing an extruder or material clears those fields in the stored records and in the session
 * models. New slots get the next index and an empty SEM, and deleted slots close their index gap.
 * UpdateToNewAP migrates an older database file into the stores, sets session defaults and then
 * deletes that file.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Interception.Utilities;
using System;
using static Cyrinia.Aura.Util.Extensions.ListExtension;
using Cyrinia.Aura.Util.Extensions;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Properties;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Stores;
using Microsoft.Extensions.Logging;
using Unity.Resolution;
using Global = Cyrinia.SettingsDB.Global;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyrinia.SettingsDB.StoreManager;

public partial class StoreManager
{
    /// <summary>
    /// The record is created under the slot's GUID and temp flag. A null extruder or material, or
    /// any other type, leaves both of its fields unset.
    /// </summary>
    protected virtual void CreateAndAddSEMWithModel(SlotSettings slot, IExtruder extruder, IMaterial material)
    {
        var sem = _factory.GetSettingStore<SlotExtruderMaterialSetting>()
            .CreateAndAdd(slot.GUID, slot.IsTemp);

        if (extruder is ExtruderPSettings)
        {
            sem.ExtruderPGuid = extruder.GUID;
        }
        else if (extruder is ExtruderCSettings)
        {
            sem.ExtruderCGuid = extruder.GUID;
        }

        if (material is PlasticSettings)
        {
            sem.PlasticGuid = material.GUID;
        }
        else if (material is CompositeSettings)
        {
            sem.CompositeGuid = material.GUID;
        }

        // GetSlotsByPrinter yields an empty list when no printer is selected, so a session model
        // is only built for slots of the current session printer.
        if (GetSlotsByPrinter(SessionModel.Printer).Contains(slot))
        {
            CreateAndAddSEMModel(sem, slot);
        }
    }

    protected virtual void RemoveOldExtruderFromSEMs(IExtruder oldExtruder)
    {
        // ToList fixes the matched set before any field is nulled. A lazy query re-run by the
        // second ForEach would miss records whose P GUID the first pass had already cleared.
        var affectSEMS = _factory.GetSettingStore<SlotExtruderMaterialSetting>()
            .Settings.Where(x => x.IsTemp == oldExtruder.IsTemp && (x.ExtruderPGuid == oldExtruder.GUID
                                                                    || x.ExtruderCGuid == oldExtruder.GUID))
            .ToList();

        // Both fields are cleared on every match, whichever one held the GUID.
        affectSEMS.ForEach(slotextruderSetting => slotextruderSetting.ExtruderPGuid = null);
        affectSEMS.ForEach(slotextruderSetting => slotextruderSetting.ExtruderCGuid = null);

        // Session models are matched by reference to the extruder object, not by GUID.
        SessionModel.CurrentSessionSEMs.Where(x => x.Extruder == oldExtruder).ForEach(x => x.Extruder = null);
    }

    protected virtual void RemoveMaterialFromSEMs(IMaterial oldMaterial)
    {
        var affectSEMS = _factory.GetSettingStore<SlotExtruderMaterialSetting>()
            .Settings.Where(x => x.IsTemp == oldMaterial.IsTemp && (x.PlasticGuid == oldMaterial.GUID
                                                                    || x.CompositeGuid == oldMaterial.GUID))
            .ToList();

        affectSEMS.ForEach(slotextruderSetting => slotextruderSetting.PlasticGuid = null);
        affectSEMS.ForEach(slotextruderSetting => slotextruderSetting.CompositeGuid = null);

        SessionModel.CurrentSessionSEMs.Where(x => x.Material == oldMaterial).ForEach(x => x.Material = null);
    }

    /// <summary>
    /// Deferred query: the filter on slot GUID and temp flag runs only when the caller enumerates
    /// it.
    /// </summary>
    protected virtual IEnumerable<SlotExtruderMaterialSetting> GetSEMsForSlot(SlotSettings slot)
    {
        return _factory.GetSettingStore<SlotExtruderMaterialSetting>().ReadAll()
            .Where(x => x.PrinterSlotGuid == slot.GUID && x.IsTemp == slot.IsTemp);
    }

    protected virtual ISEMModel CreateSEMModel(SlotExtruderMaterialSetting sem, SlotSettings slot)
    {
        var extruder = GetExtruderBySEM(sem);
        var material = GetMaterialBySEM(sem);

        return new SEMModel(sem, slot, extruder, material);
    }

    /// <summary>
    /// Each listed material is detached from all SEM records and session models. No new material is
    /// assigned here.
    /// </summary>
    protected virtual void ReplaceSEMMaterial(IList<IMaterial> materials)
    {
        materials.ForEach(RemoveMaterialFromSEMs);
    }


    /// <summary>
    /// Brim width equals loops times line width plus the gap to the part. The line width is the
    /// result of GetEWPlasticUM divided by 1000 and rounded to three decimals. Example: a result of
    /// 480 gives 0.48, so 5 loops with a gap of 1 return 3.4.
    /// </summary>
    public virtual double GetBrimDistance()
    {
        //если не включено создание brim
        if (SessionModel.Profile?.GenerateBrim.Total != true)
            return 0;
        // если нет SEM
        if (SessionModel.BrimSlot == null)
            return 0;

        // The cast requires the brim slot's extruder to be an ExtruderPSettings.
        var nozzleDiam = ((ExtruderPSettings)SessionModel.BrimSlot?.Extruder)!.NozzleDiameter.Total.ToUM();

        var lineWidth = Math.Round(ExtrusionUtil.GetEWPlasticUM(SessionModel.Profile.BrimEWCoeff.Total, nozzleDiam) / 1000d, 3);

        return SessionModel.Profile.BrimLoops.Total * lineWidth + SessionModel.Profile.BrimDistanceToPart.Total;
    }

    /// <summary>
    /// Returns 0 when the skirt is off, when the brim is on but has no slot, or when there is no
    /// skirt slot. Without a brim, the result is the skirt distance plus skirt loops times a line
    /// width. That width comes from the skirt nozzle and the brim coefficient.
    /// </summary>
    public virtual double GetSkirtDistance()
    {
        //если не включено создание skirt
        if (SessionModel.Profile?.GenerateSkirt.Total != true)
            return 0;

        if (SessionModel.Profile.GenerateBrim.Total && SessionModel.BrimSlot == null)
            return 0;

        if (SessionModel.SkirtSlot == null)
            return 0;

        var nozzleDiam = ((ExtruderPSettings)SessionModel.SkirtSlot.Extruder)!.NozzleDiameter.Total.ToUM();

        var lineWidth = Math.Round(ExtrusionUtil.GetEWPlasticUM(SessionModel.Profile.BrimEWCoeff.Total, nozzleDiam) / 1000d, 3);

        if (!SessionModel.Profile.GenerateBrim.Total)
            return SessionModel.Profile.SkirtDistance.Total + SessionModel.Profile.SkirtLoops.Total * lineWidth;
        // With a brim enabled, the skirt-nozzle line width is not used. The result is 6 plus brim
        // loops times the brim-slot line width. Example: 4 loops of 0.45 give 6 + 1.8 = 7.8.
        var extruderDiam = ((ExtruderPSettings)SessionModel.BrimSlot.Extruder)!.NozzleDiameter.Total.ToUM();

        var extrFirstAreaWidth = Math.Round(ExtrusionUtil.GetEWPlasticUM(SessionModel.Profile.BrimEWCoeff.Total, extruderDiam) / 1000d, 3);

        return 6 + extrFirstAreaWidth * SessionModel.Profile.BrimLoops.Total;
    }

    /// <summary>
    /// Wipe is the tower rectangle expanded on every side by brim loops times the Inset0 line
    /// width, and Material is the bare rectangle. Example: position (10,20), width 30, length 40, 2
    /// loops of 0.5 give a radius of 1. That yields Wipe ((9,19),(41,61)) and Material
    /// ((10,20),(40,60)).
    /// </summary>
    public virtual (((double, double), (double, double)) Wipe, ((double, double), (double, double)) Material) GetWTBox()
    {
        //если не включено создание WT
        if (SessionModel.Profile?.GenerateWipeTower.Total != true)
            return (((0, 0), (0, 0)), ((0, 0), (0, 0)));

        var wtBoxMin = (x: SessionModel.Profile.WipeTowerPosX.Total, y: SessionModel.Profile.WipeTowerPosY.Total);
        var wtBoxMax = (x: SessionModel.Profile.WipeTowerPosX.Total + SessionModel.Profile.WipeTowerWidth.Total,
            y: SessionModel.Profile.WipeTowerPosY.Total + SessionModel.Profile.WipeTowerLength.Total);

        var nozzleDiam = ((ExtruderPSettings)SessionModel.Inset0Slot.Extruder)!.NozzleDiameter.Total.ToUM();

        var lineWidth = Math.Round(ExtrusionUtil.GetEWPlasticUM(SessionModel.Profile.Inset0EWCoeff.Total, nozzleDiam) / 1000d, 3);
        var radius = SessionModel.Profile.WipeTowerBrimLoopsCount.Total * lineWidth;
        return (((wtBoxMin.x - radius, wtBoxMin.y - radius), (wtBoxMax.x + radius, wtBoxMax.y + radius)), ((wtBoxMin.x, wtBoxMin.y), (wtBoxMax.x, wtBoxMax.y)));
    }

    protected virtual SlotSettings GetSlotBySEM(SlotExtruderMaterialSetting sem)
    {
        return _factory.GetSettingStore<SlotSettings>().Read(sem.PrinterSlotGuid, sem.IsTemp);
    }

    /// <summary>
    /// ToList returns a snapshot, so later store changes do not alter the returned sequence.
    /// </summary>
    public virtual IEnumerable<SlotSettings> GetSlotsByPrinter(PrinterSettings printer)
    {
        return printer != null
            ? _factory.GetSettingStore<SlotSettings>().ReadByParent(printer.GUID, printer.IsTemp).ToList()
            : new List<SlotSettings>();
    }


    public virtual void CreateAndAddNewSlot(PrinterSettings printer)
    {
        // The snapshot is taken before the new slot is added, so its count is the new slot's
        // index. Example: slots 0, 1 and 2 existing give the new slot index 3.
        var printerSlots = GetSlotsByPrinter(printer).ToList();
        var slot = _factory.GetSettingStore<SlotSettings>().CreateAndAdd(printer.GUID, printer.IsTemp);

        // получение индекса слота
        slot.SlotIndex.Total = printerSlots.TrueAny() ? printerSlots.Count : 0;
        // создание SEM
        CreateAndAddSEMWithModel(slot, null, null);
        slot.SlotIndex.FixChanges();
    }

    /// <summary>
    /// Every slot above the deleted index moves down by one. Example: indices 0 to 3 with 1 deleted
    /// become 0, 1, 2. Slots at or below that index, including the deleted one if present, stay
    /// unchanged.
    /// </summary>
    protected virtual void RecalculateSlotsIndices(SlotSettings deletedSlot, IEnumerable<SlotSettings> slots)
    {
        foreach (var slot in slots)
        {
            if (slot.SlotIndex.Total <= deletedSlot.SlotIndex.Total) continue;
            slot.SlotIndex.Total--;
            slot.SlotIndex.FixChanges();
        }
    }

    [ExcludeFromCodeCoverage]
    public void UpdateToNewAP()
    {
        var dbpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            Global.BelmetoFolder, Global.AuraFolder, Global.DefaultDatabaseBelmeto);

        // A missing or empty old database means there is nothing to migrate.
        if (!File.Exists(dbpath) || new FileInfo(dbpath).Length == 0)
        {
            return;
        }

        if (!_initialDataBaseWrapper.CheckMigration(dbpath)) return;

        UpdateToNewPrinters(dbpath);

        UpdateToNewProfiles(dbpath);

        UpdateToNewNoChildren<PlasticSettings>(dbpath);

        UpdateToNewNoChildren<CompositeSettings>(dbpath);

        // Session data is migrated only when no printer is already selected, so an existing
        // session selection is kept.
        if (SessionModel.Printer == null)
            UpdateToNewSessionAP(dbpath);

        SetDefaults();
        // The file is deleted only after every step has completed. An exception earlier leaves it
        // in place for the next call.
        File.Delete(dbpath);
    }

    /// <summary>
    /// SetAP is applied to every stored setting whose GUID is absent from the given list. An empty
    /// list affects all stored settings.
    /// </summary>
    private void SetAPForUnlistedSettings<T>(ISettingsStore<T> store, List<T> settings) where T : class, IBaseSettings
    {
        var allSettings = store.ReadAll().ToList();
        var excludedGuids = settings.Select(x => x.GUID).ToList();
        var unlistedSettings = allSettings.Where(x => !excludedGuids.Contains(x.GUID)).ToList();
        if (unlistedSettings.Count == 0) return;
        unlistedSettings.ForEach(SetAP<T>);
    }

    protected virtual void SetDefaults()
    {
        //если принтер не задан, берем последний из бд, если там не последнего нет то дефолтный
        if (SessionModel.Printer == null)
        {
            // The printer saved in the session is preferred; otherwise the first approved printer
            // in the store is used. Both can be missing, leaving Printer null.
            var printer = GetPrinterBySession(_factory.SessionStore.Session) ??
                          _factory.GetSettingStore<PrinterSettings>().Settings
                              .FirstOrDefault(x => x.IsBelmetoApproved.Total);

            SessionModel.Printer = printer;
        }

        // Берем профиль с сессии

        if (SessionModel.Profile == null)
        {
            // The profile is taken from the session only when none is set. A null result leaves
            // Profile unchanged.
            var profile = GetProfileBySession(_factory.SessionStore.Session);
            if (profile != null)
            {
                SessionModel.Profile = profile;
                return;
            }
        }
    }
}
