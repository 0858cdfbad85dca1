using System;
using System.Globalization;
using System.Windows.Controls;
using GUILib.Localization;

namespace Aura.Controls.ValidationRules;

/// <summary>
/// A change of the value must be at least <see cref="MinStepValue"/> (from <see cref="OldValue"/>); no change is fine.
/// </summary>
public class SmallChangeValueRule : ValidationRule
{
    public double MinStepValue { get; set; }

    public double OldValue { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (!NumberText.TryGetDouble(value, cultureInfo, out double number))
        {
            return ValidationResult.ValidResult;
        }

        double change = Math.Abs(number - OldValue);
        if (change == 0 || change >= MinStepValue)
        {
            return ValidationResult.ValidResult;
        }

        return new ValidationResult(false,
            string.Format(LocalizationProvider.Instance.GetString("Validation", "ChangeTooSmall"), MinStepValue));
    }
}
