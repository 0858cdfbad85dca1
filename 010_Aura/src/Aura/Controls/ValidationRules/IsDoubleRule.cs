using System.Globalization;
using System.Windows.Controls;
using GUILib.Localization;

namespace Aura.Controls.ValidationRules;

/// <summary>
/// The text must be a number.
/// </summary>
public class IsDoubleRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        return NumberText.TryGetDouble(value, cultureInfo, out _)
            ? ValidationResult.ValidResult
            : new ValidationResult(false, LocalizationProvider.Instance.GetString("Validation", "NotNumber"));
    }
}
