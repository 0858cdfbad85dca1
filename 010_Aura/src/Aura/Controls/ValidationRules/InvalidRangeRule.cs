using System.Globalization;
using System.Windows.Controls;
using GUILib.Localization;

namespace Aura.Controls.ValidationRules;

/// <summary>
/// The number must not lie strictly between <see cref="Minimum"/> and <see cref="Maximum"/> (the invalid range).
/// Text that is not a number is left to the type rule.
/// </summary>
public class InvalidRangeRule : ValidationRule
{
    public double Minimum { get; set; }

    public double Maximum { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (!NumberText.TryGetDouble(value, cultureInfo, out double number) || number <= Minimum || number >= Maximum)
        {
            return ValidationResult.ValidResult;
        }

        return new ValidationResult(false,
            string.Format(LocalizationProvider.Instance.GetString("Validation", "InInvalidRange"), Minimum, Maximum));
    }
}
