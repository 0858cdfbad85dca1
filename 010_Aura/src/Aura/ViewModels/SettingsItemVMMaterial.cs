using Cyrinia.SettingsDB.Settings;
using GUILib.Localization;

namespace Aura.ViewModels
{
    /// <summary>
    /// The editor of a plastic.
    /// </summary>
    public class SettingsItemVMPlastic : SettingsItemVM<PlasticSettings>
    {
        protected override string ModelTypeCaption => LocalizationProvider.Instance.GetString("Plastic", "Entity");

        protected override string ModelName => Model.Name.Total;

        protected override bool IsModelBelmetoApproved => Model.IsBelmetoApproved.Total;

        protected override string GetFileNameForExport() => "plastic";
    }

    /// <summary>
    /// The editor of a composite (fibre) material.
    /// </summary>
    public class SettingsItemVMComposite : SettingsItemVM<CompositeSettings>
    {
        protected override string ModelTypeCaption => LocalizationProvider.Instance.GetString("Composite", "Entity");

        protected override string ModelName => Model.Name.Total;

        protected override bool IsModelBelmetoApproved => Model.IsBelmetoApproved.Total;

        protected override string GetFileNameForExport() => "composite";
    }
}
