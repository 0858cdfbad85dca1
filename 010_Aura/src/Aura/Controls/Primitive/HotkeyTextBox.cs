using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Managers;
using Aura.Themes.Primitives;

namespace Aura.Controls.Primitive;

/// <summary>
/// Shows a hotkey and takes a new one from the next key pressed with its modifiers; a hotkey that
/// <see cref="InvalidHotkeyRule"/> refuses is not taken (the reason shows as the tooltip). Backspace clears it.
/// </summary>
public class HotkeyTextBox : TextBox
{
    public static readonly DependencyProperty GestureProperty = DependencyProperty.Register(nameof(Gesture), typeof(Gesture),
        typeof(HotkeyTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, _) => ((HotkeyTextBox)d).ShowGesture()));

    private readonly InvalidHotkeyRule _rule = new InvalidHotkeyRule();

    public Gesture Gesture
    {
        get => (Gesture)GetValue(GestureProperty);
        set => SetValue(GestureProperty, value);
    }

    public HotkeyTextBox()
    {
        IsReadOnly = true;
        IsReadOnlyCaretVisible = false;
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        e.Handled = true;
        Key key = e.Key == Key.System ? e.SystemKey : e.Key;
        if (key is Key.LeftCtrl or Key.RightCtrl or Key.LeftAlt or Key.RightAlt or Key.LeftShift or Key.RightShift or Key.LWin or Key.RWin)
        {
            return;
        }

        var gesture = key == Key.Back ? new Gesture() : new Gesture(key, Keyboard.Modifiers);
        ValidationResult result = _rule.Validate(gesture, CultureInfo.CurrentCulture);
        if (!result.IsValid)
        {
            ToolTip = result.ErrorContent;
            return;
        }

        ToolTip = null;
        Gesture = gesture;
    }

    private void ShowGesture()
    {
        Text = Gesture?.ToString() ?? string.Empty;
    }
}
