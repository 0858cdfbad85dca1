using System.Globalization;

namespace Aura.Controls.ValidationRules;

/// <summary>
/// Reads the number a text box holds (in the user's or the invariant culture).
/// </summary>
internal static class NumberText
{
    public static bool TryGetDouble(object value, CultureInfo culture, out double number)
    {
        switch (value)
        {
            case double d:
                number = d;
                return true;
            case int i:
                number = i;
                return true;
            case string s:
                return double.TryParse(s, NumberStyles.Float, culture ?? CultureInfo.CurrentCulture, out number)
                       || double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            default:
                number = 0;
                return false;
        }
    }
}
