/*
 * Shows a palette of ColorObject entries in a list and exposes the picked color through
 * SelectedColor, which binds two-way by default. A list selection copies the item's color out,
 * raises _colorPicked and clears the list selection. The next mouse-up on the control then
 * unchecks _colorPickerToggleButton and lowers the flag, so the toggle is reset only after a pick
 * has happened.
 */
using Aura.ViewModels;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Aura.Controls.Primitive;

/// <summary>
/// Interaction logic for CustomColorPicker.xaml
/// </summary>
public partial class CustomColorPicker : UserControl
{
    public static readonly DependencyProperty ColorsPaletteProperty =
        DependencyProperty.Register(nameof(ColorsPalette), typeof(ObservableCollection<ColorObject>), typeof(CustomColorPicker));

    public ObservableCollection<ColorObject> ColorsPalette
    {
        get => (ObservableCollection<ColorObject>)GetValue(ColorsPaletteProperty);
        set => SetValue(ColorsPaletteProperty, value);
    }

    public static readonly DependencyProperty SelectedColorProperty =
        DependencyProperty.Register(nameof(SelectedColor), typeof(System.Drawing.Color?), typeof(CustomColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public System.Drawing.Color? SelectedColor
    {
        get => (System.Drawing.Color?)GetValue(SelectedColorProperty);
        set => SetValue(SelectedColorProperty, value);
    }


    private bool _colorPicked;

    public CustomColorPicker()
    {
        InitializeComponent();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _colorsList.SelectionChanged += ColorsListOnSelectionChanged;
    }

    /// <summary>
    /// Only the first added item is used. Resetting SelectedIndex to -1 lets the same swatch be
    /// picked again, since reselecting an item that is already selected raises no SelectionChanged.
    /// The reset itself raises this handler again with no added items, and the Count check skips
    /// that call.
    /// </summary>
    private void ColorsListOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var listBox = (ListBox)sender;
        if (e.AddedItems.Count > 0)
        {
            var item = (ColorObject)e.AddedItems[0];
            SelectedColor = item.Color;
            _colorPicked = true;
            listBox.SelectedIndex = -1;
        }
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        base.OnMouseUp(e);
        if (_colorPicked)
        {
            _colorPickerToggleButton.IsChecked = false;
            _colorPicked = false;
        }
    }
}

public class ColorObject
{
    public System.Drawing.Color Color { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Two entries are equal when both their Color and their Name match.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not ColorObject color)
        {
            return false;
        }
        return color.Color.Equals(Color) && color.Name.Equals(Name);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public ColorObject(System.Drawing.Color color, string name)
    {
        Color = color;
        Name = name;
    }
}
