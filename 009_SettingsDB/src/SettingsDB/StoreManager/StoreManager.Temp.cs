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
        var session =
            _factory.ExportImportHelper.Import<SessionSettings>(path)
                .FirstOrDefault();
        SessionModel.Printer = session.PrinterGuid.HasValue
            ? _factory.GetSettingStore<PrinterSettings>().Read(session.PrinterGuid!.Value, true)
            : null;
        sessionModel.Profile = session.ProfileGuid.HasValue
            ? _factory.GetSettingStore<ProfileSettings>().Read(session.ProfileGuid!.Value, true)
            : null;
        sessionModel.Inset0Slot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.Inset0);
        sessionModel.BrimSlot = sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.Skirt);
        sessionModel.InfillPlasticCellularSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(
                sem => sem.Type == SEMType.InfillPlasticCellular
            );
        sessionModel.InsetPlasticSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.InsetPlastic);
        sessionModel.InterfaceSupportSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(
                sem => sem.Type == SEMType.InterfaceSupport
            );
        sessionModel.SkirtSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.Brim);
        sessionModel.SupportSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.Support);
        sessionModel.InfillSolidSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.InfillPlasticSolid);
        sessionModel.InfillFiberSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.InfillFiber);
        sessionModel.InsetFiberSlot =
            sessionModel.CurrentSessionSEMs.SingleOrDefault(sem => sem.Type == SEMType.InsetFiber);
    }

    protected virtual IList<T> LoadTempItems<T>(string path) where T : class, IBaseSettings =>
        _factory.ExportImportHelper.Import<T>(path);

    protected virtual ProjectLicenseCheckResultFlags CheckTempItems<T>(
        IList<T> items, LM.Enums.EditionPackage editionPackage,
        ProjectLicenseCheckResultFlags result) where T : class, IBaseSettings =>
        result | CheckItemsLicense(items, editionPackage);

    protected virtual void AddTempItems<T>(IList<T> items) where T : class, IBaseSettings
    {
        foreach (var item in items)
        {
            item.IsTemp = true;
            if (item is PlasticSettings ps)
            {
                SessionModel.CurrentSessionSEMs.Where(sdk => sdk.Type == SEMType.Infill)
                    .ForEach(sem => sem.ExtruderMaterials.Add(ps));
            }
            else if (item is CompositeSettings cs)
            {
                SessionModel.CurrentSessionSEMs.Where(sem => sem.Type == SEMType.Infill).ForEach(
                    sem => sem.Modifiers.Add(cs)
                );
            }

            AddExistItem(item);
            if (item is SlotExtruderMaterialSetting semSetting)
            {
                CreateAndAddSEMModel(semSetting, GetSlotBySEM(semSetting));
            }
        }
    }

    protected virtual IList<EntityWithLayupData> GetEntityWithLayupDatas(string path)
    {
        var entitys = _factory.ExportImportHelper.Import<EntityWithLayupData>(path);
        var layupRules = _factory.ExportImportHelper.Import<LayupRule>(path);
        var maskRules = _factory.ExportImportHelper.Import<MaskRule>(path);
        foreach (var entity in entitys)
        {
            entity.LayupRules.AddRange(layupRules.Where(r => r.EquipmentEntityGuid == entity.EquipmentEntityGuid)
                .ToList());
            entity.MaskRules.AddRange(maskRules.Where(r => r.EquipmentEntityGuid == entity.EquipmentEntityGuid)
                .ToList());
        }

        return entitys;
    }
}
