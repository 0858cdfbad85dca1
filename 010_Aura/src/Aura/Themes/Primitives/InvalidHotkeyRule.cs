/*
 * Checks a Gesture typed as a hotkey during WPF binding validation and returns the first rule it
 * breaks, with a localized message from the "Preferences" strings. The checks run in a fixed
 * order: wrong type, system key, empty key (accepted), missing modifiers, Shift or Windows alone,
 * then a clash with any value already stored in the Hotkeys settings.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Managers;
using Aura.Properties;
using GUILib.Localization;

namespace Aura.Themes.Primitives
{
    public class InvalidHotkeyRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Get gesture parameter
            if (value is not Gesture gesture)
            {
                return new ValidationResult(false, "Invalid type");
            }

            if (gesture.Key == Key.System)
            {
                return new ValidationResult(false,
                    LocalizationProvider.Instance.GetString("Preferences", "HotkeyTextBoxInvalidSystem"));
            }

            // An empty key is accepted before the modifier and duplicate checks, so a cleared
            // hotkey passes and several cleared hotkeys never clash with each other.
            if (gesture.Key == Key.None)
            {
                return new ValidationResult(true, null);
            }

            // A bare key passes only if it is F1 to F12; for example, A with no modifiers fails
            // here, while F5 alone goes on to the later checks.
            if (gesture.ModifierKeys == ModifierKeys.None && gesture.Key != Key.F1 &&
                gesture.Key != Key.F2 && gesture.Key != Key.F3 && gesture.Key != Key.F4 &&
                gesture.Key != Key.F5 && gesture.Key != Key.F6 && gesture.Key != Key.F7 &&
                gesture.Key != Key.F8 && gesture.Key != Key.F9 && gesture.Key != Key.F10 &&
                gesture.Key != Key.F11 && gesture.Key != Key.F12)
            {
                return new ValidationResult(false,
                    LocalizationProvider.Instance.GetString("Preferences", "HotkeyTextBoxInvalidNoModifiers"));
            }

            // This is an exact match, so Shift+Ctrl or Windows+Alt pass this check.
            if (gesture.ModifierKeys == ModifierKeys.Shift || gesture.ModifierKeys == ModifierKeys.Windows)
            {
                return new ValidationResult(false,
                    LocalizationProvider.Instance.GetString("Preferences", "HotkeyTextBoxInvalidShiftWindow"));
            }

            if (CheckSameValueProperties(gesture))
            {
                return new ValidationResult(false,
                    LocalizationProvider.Instance.GetString("Preferences", "HotkeyTextBoxInvalidSame"));
            }

            return ValidationResult.ValidResult;
        }

        /// <summary>
        /// Compares against every property value in Hotkeys.Default, with no exclusion for the
        /// setting being edited.
        /// </summary>
        private bool CheckSameValueProperties(Gesture gesture)
        {
            // Search for equals
            foreach (SettingsPropertyValue item in Hotkeys.Default.PropertyValues)
            {
                if (gesture.Equals(item.PropertyValue)) return true;
            }

            return false;
        }
    }
}
