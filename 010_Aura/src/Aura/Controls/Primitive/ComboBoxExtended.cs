using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Aura.Controls.Primitive;

/// Extends the Combobox to open the dropdown with the space key.
public class ComboBoxExtended : ComboBox
{

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Space opens only a closed dropdown; every other key press reaches ComboBox unchanged.
        if (!IsDropDownOpen && e.Key == Key.Space)
        {
            IsDropDownOpen = true;
        }
        else base.OnKeyDown(e);
    }
}
