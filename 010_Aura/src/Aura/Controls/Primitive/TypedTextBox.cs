using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Aura.Controls.ValidationRules;

namespace Aura.Controls.Primitive;

/// <summary>
/// A text box for a number: integers or doubles (<see cref="BoxType"/>); text that is not one is marked as an error
/// and does not reach <see cref="Value"/>. Its template (Themes/Generic.xaml) holds the text box PART_TextBox.
/// </summary>
public class TypedTextBox : Control
{
    private ValidationRule _typeValidationRule = new IsIntRule();

    public static readonly DependencyProperty BoxTypeProperty = DependencyProperty.Register(nameof(BoxType), typeof(BoxType),
        typeof(TypedTextBox), new PropertyMetadata(BoxType.INTEGERS, PropertyChangedBoxType));

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double),
        typeof(TypedTextBox), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool),
        typeof(TypedTextBox), new PropertyMetadata(false));

    public static readonly DependencyProperty TextStyleProperty = DependencyProperty.Register(nameof(TextStyle), typeof(Style),
        typeof(TypedTextBox));

    public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register(nameof(HasError), typeof(bool),
        typeof(TypedTextBox));

    protected TextBox _textTextBox;

    static TypedTextBox()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TypedTextBox), new FrameworkPropertyMetadata(typeof(TypedTextBox)));
    }

    public BoxType BoxType
    {
        get => (BoxType)GetValue(BoxTypeProperty);
        set => SetValue(BoxTypeProperty, value);
    }

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    public Style TextStyle
    {
        get => (Style)GetValue(TextStyleProperty);
        set => SetValue(TextStyleProperty, value);
    }

    public bool HasError
    {
        get => (bool)GetValue(HasErrorProperty);
        set => SetValue(HasErrorProperty, value);
    }

    private static void PropertyChangedBoxType(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var tb = (TypedTextBox)d;
        tb._typeValidationRule = BoxType.DOUBLES.Equals(e.NewValue) ? new IsDoubleRule() : new IsIntRule();
        tb.BindText();
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        _textTextBox = GetTemplateChild("PART_TextBox") as TextBox;
        BindText();
    }

    private void BindText()
    {
        if (_textTextBox == null)
        {
            return;
        }

        _textTextBox.SetBinding(TextBox.TextProperty, new Binding
        {
            RelativeSource = RelativeSource.TemplatedParent,
            Mode = BindingMode.TwoWay,
            Path = new PropertyPath(nameof(Value)),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            ValidationRules = { _typeValidationRule },
            ValidatesOnExceptions = true
        });
        _textTextBox.SetBinding(TextBox.IsReadOnlyProperty, new Binding
        {
            RelativeSource = RelativeSource.TemplatedParent,
            Path = new PropertyPath(nameof(IsReadOnly))
        });
        SetBinding(HasErrorProperty, new Binding
        {
            Source = _textTextBox,
            Path = new PropertyPath("(Validation.HasError)"),
            Mode = BindingMode.OneWay
        });
    }
}
