using System.Globalization;
using System.Windows.Controls;
using GUILib.Localization;

namespace Aura.Controls.ValidationRules;

/// <summary>
/// The text must be a whole number.
/// </summary>
public class IsIntRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (value is int || value is string s && int.TryParse(s, NumberStyles.Integer, cultureInfo ?? CultureInfo.CurrentCulture, out _))
        {
            return ValidationResult.ValidResult;
        }

        return new ValidationResult(false, LocalizationProvider.Instance.GetString("Validation", "NotInteger"));
    }
}
