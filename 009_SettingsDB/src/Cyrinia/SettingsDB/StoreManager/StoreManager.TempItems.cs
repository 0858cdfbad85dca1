/*
 * Loads settings that were exported to a file at a path and brings them into the manager as
 * temporary items. SetSessionData rebuilds the session model from the stored session: it resolves
 * the printer and profile GUIDs against the setting stores and hands the slot GUIDs to the model.
 * LoadTempItems imports items of one type, and CheckTempItems merges their license check into a
 * running set of flags. AddTempItems marks the items temporary, points current session SEMs at the
 * imported materials and registers each item. GetEntityWithLayupDatas imports entities and their
 * rules and joins them by parent GUID.
 */
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Unity.Interception.Utilities;

namespace Cyrinia.SettingsDB.StoreManager;

public partial class StoreManager
{
    protected virtual void SetSessionData(string path, ISessionModel sessionModel)
    {
        // Only the first imported session is used; any further session entries in the file are
        // ignored.
        var session =
            _factory.ExportImportHelper.Import<SessionSettings>(path)
                .FirstOrDefault();
        // A session without a printer GUID leaves Printer null instead of reading from the store;
        // the profile below follows the same rule.
        sessionModel.Printer = session.PrinterGuid.HasValue
            ? _factory.GetSettingStore<PrinterSettings>().Read(session.PrinterGuid!.Value, true)
            : null;
        sessionModel.Profile = session.ProfileGuid.HasValue
            ? _factory.GetSettingStore<ProfileSettings>().Read(session.ProfileGuid!.Value, true)
            : null;
        // each entity's slot is the SEM the project's session names
        sessionModel.SetSEMs(session.Inset0SlotGuid, session.InsetPlasticSlotGuid, session.InfillSolidSlotGuid,
            session.InfillPlasticCellularSlotGuid, session.SupportSlotGuid, session.InterfaceSupportSlotGuid,
            session.BrimSlotGuid, session.SkirtSlotGuid, session.InsetFiberSlotGuid, session.InfillFiberSlotGuid);
    }

    protected virtual IList<T> LoadTempItems<T>(string path) where T : class, IBaseSettings =>
        _factory.ExportImportHelper.Import<T>(path);

    /// <summary>
    /// Flags combine by bitwise OR, so calling this once per item type builds one result, and a
    /// check that returns no flags leaves the result unchanged.
    /// </summary>
    protected virtual ProjectLicenseCheckResultFlags CheckTempItems<T>(
        IList<T> items, LM.Enums.EditionPackage editionPackage,
        ProjectLicenseCheckResultFlags result) where T : class, IBaseSettings =>
        result | CheckItemsLicense(items, editionPackage);

    protected virtual void AddTempItems<T>(IList<T> items) where T : class, IBaseSettings
    {
        foreach (var item in items)
        {
            // The item is flagged temporary before it is registered, so it is already marked when
            // it reaches AddExistItem.
            item.IsTemp = true;
            if (item is PlasticSettings ps)
            {
                // Session SEMs whose settings name this plastic by GUID are switched to the
                // imported object; SEMs with null SemSettings never match because of the ?. check.
                SessionModel.CurrentSessionSEMs.Where(sem => sem.SemSettings?.PlasticGuid == ps.GUID)
                    .ForEach(sem => sem.Material = ps);
            }
            else if (item is CompositeSettings cs)
            {
                SessionModel.CurrentSessionSEMs.Where(sem => sem.SemSettings?.CompositeGuid == cs.GUID).ForEach(
                    sem => sem.Material = cs
                );
            }

            AddExistItem(item);
            // Slot-extruder-material settings also get a SEM model for their slot, built only
            // after the setting itself has been registered.
            if (item is SlotExtruderMaterialSetting semSetting)
            {
                CreateAndAddSEMModel(semSetting, GetSlotBySEM(semSetting));
            }
        }
    }

    protected virtual IList<EntityWithLayupData> GetEntityWithLayupDatas(string path)
    {
        // Entities, layup rules and mask rules are imported separately from the same file and
        // joined in memory.
        var entitys = _factory.ExportImportHelper.Import<EntityWithLayupData>(path);
        var layupRules = _factory.ExportImportHelper.Import<LayupRule>(path);
        var maskRules = _factory.ExportImportHelper.Import<MaskRule>(path);
        foreach (var entity in entitys)
        {
            // Rules are attached by ParentGUID; for example, with entities A and B and three layup
            // rules, two with parent A and one with parent B, A gets two and B one, while a rule
            // whose parent matches no entity is dropped.
            entity.LayupRules.AddRange(layupRules.Where(r => r.ParentGUID == entity.GUID)
                .ToList());
            entity.MaskRules.AddRange(maskRules.Where(r => r.ParentGUID == entity.GUID)
                .ToList());
        }

        return entitys;
    }
}
