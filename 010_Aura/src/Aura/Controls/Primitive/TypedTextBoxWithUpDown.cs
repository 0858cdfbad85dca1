/*
 * Adds keyboard stepping to TypedTextBox. Once the base template is applied, a PreviewKeyDown
 * handler on the inner text box runs UpValueCommand for the Up and Right arrows and
 * DownValueCommand for Down and Left.
 */
using Prism.Commands;
using System.Windows;
using System.Windows.Input;

namespace Aura.Controls.Primitive;

 public class TypedTextBoxWithUpDown : TypedTextBox
{
    public static readonly DependencyProperty UpValueCommandProperty =
        DependencyProperty.Register(nameof(UpValueCommand), typeof(DelegateCommand),
            typeof(TypedTextBox), new PropertyMetadata(default(DelegateCommand)));

    public static readonly DependencyProperty DownValueCommandProperty = DependencyProperty.Register(
        nameof(DownValueCommand), typeof(DelegateCommand), typeof(TypedTextBox),
        new PropertyMetadata(default(DelegateCommand)));

    public DelegateCommand UpValueCommand
    {
        get => (DelegateCommand)GetValue(UpValueCommandProperty);
        set => SetValue(UpValueCommandProperty, value);
    }

    public DelegateCommand DownValueCommand
    {
        get => (DelegateCommand)GetValue(DownValueCommandProperty);
        set => SetValue(DownValueCommandProperty, value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _textTextBox.PreviewKeyDown += TextBoxOnKeyDown;
    }

    /// <summary>
    /// Each command runs only when it is set and its CanExecute returns true. The event is never
    /// marked handled, so the text box still receives the key afterwards, for example moving the
    /// caret on Left or Right.
    /// </summary>
    private void TextBoxOnKeyDown(object o, KeyEventArgs e)
    {
        if (e.Key == Key.Up || e.Key == Key.Right)
        {
            if (UpValueCommand != null && UpValueCommand.CanExecute())
            {
                UpValueCommand.Execute();
            }
        }

        if (e.Key == Key.Down || e.Key == Key.Left)
        {
            if (DownValueCommand != null && DownValueCommand.CanExecute())
            {
                DownValueCommand.Execute();
            }

        }
    }
}
