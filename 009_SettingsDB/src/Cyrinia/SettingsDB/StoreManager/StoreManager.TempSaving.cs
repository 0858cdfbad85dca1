/*
 * Checks and resolves conflicts when a single temporary setting is saved. SaveTempSettings
 * branches on the item's type: composite and plastic settings are checked alone, a printer is
 * checked together with its extruders and slots, and a profile together with the PM settings that
 * contain it. ProcessConflictAndClearsForTemp takes the resolved conflict modes and clears from
 * that check and applies them, gathering the same related items again. LowAP resets an approval
 * flag on items that carry one.
 */
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.Profile;
using Cyrinia.SettingsDB.Stores;


namespace Cyrinia.SettingsDB.StoreManager;

public partial class StoreManager
{
    /// <summary>
    /// Returns the pair from CheckForConflicts, named existing and fail in the branches below, cast
    /// back to TModel so every type gives callers the same shape.
    /// </summary>
    public virtual (List<TModel>, List<TModel>) SaveTempSettings<TModel>(TModel item)
        where TModel : class, IBaseSettings
    {
        // Materials are checked on their own, with no related items gathered.
        if (item is CompositeSettings or PlasticSettings)
        {
            return CheckForConflicts(new List<TModel> { item });
        }

        if (item is PrinterSettings printer)
        {
            // The printer's extruders and slots are looked up so that the printer and its parts
            // are checked as one set.
            var extrudersC = GetExtrudersCByPrinter(printer);
            var extrudersP = GetExtrudersPByPrinter(printer);
            var slots = GetSlotsByPrinter(printer).ToList();
            var (existing, fail) = CheckForConflicts(
                new List<PrinterSettings> { printer }, extrudersC,
                extrudersP, slots
            );
            return (existing.Cast<TModel>().ToList(), fail.Cast<TModel>().ToList());
        }

        if (item is ProfileSettings profile)
        {
            // Only PM settings for which IsContainerFor returns true for this profile take part in
            // the check.
            var pms = _factory.GetSettingStore<PMSettings>().Settings
                .Where(pm => pm.IsContainerFor(profile)).ToList();
            var (existing, fail) = CheckForConflicts(new List<ProfileSettings>() { profile }, pms);
            return (existing.Cast<TModel>().ToList(), fail.Cast<TModel>().ToList());
        }

        // Any other type yields two empty lists, so nothing is reported as existing or failed.
        return (new List<TModel>(), new List<TModel>());
    }

    public virtual void ProcessConflictAndClearsForTemp<TModel>(
        Dictionary<TModel, ConflictMode> resolved, List<TModel> clears, TModel item)
        where TModel : class, IBaseSettings
    {
        var type = typeof(TModel);
        // This branch compares TModel itself, so it is taken only when the generic argument is
        // exactly CompositeSettings or PlasticSettings; the later branches test the runtime type
        // of item.
        if (type == typeof(CompositeSettings) || type == typeof(PlasticSettings))
        {
            ProcessConflictsAndClearsForTemp(resolved, clears);
            return;
        }

        if (item is PrinterSettings printer)
        {
            // Related extruders and slots are gathered the same way as in SaveTempSettings, so the
            // resolution covers the same set that the check covered.
            var extrudersP = GetExtrudersPByPrinter(printer);
            var extrudersC = GetExtrudersCByPrinter(printer);
            var slots = GetSlotsByPrinter(printer).ToList();
            // Keys are re-cast with as, which yields null for a non-printer key, and ToDictionary
            // throws on a null key, so every resolved key must be a printer.
            ProcessConflictsAndClearsForTemp(resolved.ToDictionary(
                    rw => rw.Key as PrinterSettings, rw => rw.Value), clears.Cast<PrinterSettings>().ToList(),
                extrudersC, extrudersP, slots
            );

            return;
        }

        if (item is ProfileSettings profile)
        {
            var pms = _factory.GetSettingStore<PMSettings>().Settings
                .Where(pm => pm.IsContainerFor(profile)).ToList();
            ProcessConflictsAndClearsForTemp(resolved.ToDictionary(
                    rw => rw.Key as ProfileSettings, rw => rw.Value),
                clears.Cast<ProfileSettings>().ToList(), pms
            );
        }
    }

    protected virtual void LowAP<T>(T item) where T : class, IBaseSettings
    {
        if (item is IBelmetoApproved belmetoApproved)
        {
            // The flag is reset and FixChanges is called only when Total is currently true;
            // otherwise the item is left untouched.
            if (belmetoApproved.IsBelmetoApproved.Total)
            {
                belmetoApproved.IsBelmetoApproved.Total = false;
                belmetoApproved.IsBelmetoApproved.FixChanges();
            }
        }
    }
}
