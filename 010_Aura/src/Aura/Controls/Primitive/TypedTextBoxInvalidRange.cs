/*
 * A numeric entry control whose template text box edits a string that is bound two-way to the
 * double Value. Text typed into PART_TextBox flows to ValueString on each keystroke, checked first
 * by the range rule and then by the integer or double rule. ValueString then flows to Value
 * through a self-binding checked by the small-change rule. Property callbacks push
 * InvalidRangeBound, MinimumStepValue and Value into the rule objects, and the text box's
 * Validation.HasError is mirrored into HasError through HasErrorDescriptor.
 */
using System;
using Aura.Controls.ValidationRules;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Aura.Controls.Primitive;

public class TypedTextBoxInvalidRange : Control
{
    private InvalidRangeRule _invalidRangeRule;
    private ValidationRule _typeValidationRule;
    private SmallChangeValueRule _smallChangeValueRule;

    /// <summary>
    /// Defaults to INTEGERS, which matches the IsIntRule created in the constructor; the callback
    /// swaps the type rule when this changes.
    /// </summary>
    public static DependencyProperty BoxTypeProperty = DependencyProperty.Register(nameof(BoxType), typeof(BoxType),
        typeof(TypedTextBoxInvalidRange),
        new PropertyMetadata(BoxType.INTEGERS, PropertyChangedBoxType));

    /// <summary>
    /// Set from HasErrorDescriptor's callback, so it follows the text box's validation state once
    /// the template is applied; it stays false when PART_TextBox is missing.
    /// </summary>
    public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register(nameof(HasError),
        typeof(bool), typeof(TypedTextBoxInvalidRange));

    /// <summary>
    /// Target of a one-way binding to the text box's Validation.HasError, set up in
    /// OnApplyTemplate; it only relays changes into HasError.
    /// </summary>
    public static readonly DependencyProperty HasErrorDescriptorProperty =
        DependencyProperty.Register(nameof(HasErrorDescriptor), typeof(bool), typeof(TypedTextBoxInvalidRange),
            new PropertyMetadata(false, PropertyChangedHasErrorDescriptorProperty));

    public static DependencyProperty TextStyleProperty =
        DependencyProperty.Register(
            nameof(TextStyle),
            typeof(Style),
            typeof(TypedTextBoxInvalidRange));

    public static readonly DependencyProperty MinimumStepValueProperty = DependencyProperty.Register(
        nameof(MinimumStepValue),
        typeof(double),
        typeof(TypedTextBoxInvalidRange), new PropertyMetadata(0.0, PropertyChangedMinimumStepValue));

    public static DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
        nameof(IsReadOnly),
        typeof(bool),
        typeof(TypedTextBoxInvalidRange), new PropertyMetadata(false));

    // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value),
        typeof(double),
        typeof(TypedTextBoxInvalidRange),
        new PropertyMetadata(0.0, PropertyChangedValue));

    public static DependencyProperty ValueStringProperty = DependencyProperty.Register(nameof(ValueString),
        typeof(string), typeof(TypedTextBoxInvalidRange),
        new PropertyMetadata(string.Empty));


    /// <summary>
    /// Half-width of the range given to InvalidRangeRule. The sign is dropped, so -5 and 5 both
    /// yield Minimum -5 and Maximum 5.
    /// </summary>
    public static readonly DependencyProperty InvalidRangeBoundProperty = DependencyProperty.Register(
        nameof(InvalidRangeBound), typeof(double),
        typeof(TypedTextBoxInvalidRange), new PropertyMetadata(0.0, PropertyChangedMaxInvalidRangeBorder));


    static TypedTextBoxInvalidRange()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TypedTextBoxInvalidRange),
            new FrameworkPropertyMetadata(typeof(TypedTextBoxInvalidRange)));


        // The control itself takes no keyboard focus, and Local tab navigation keeps Tab moving
        // among the template's own children, such as the text box.
        FocusableProperty.OverrideMetadata(typeof(TypedTextBoxInvalidRange), new FrameworkPropertyMetadata(false));
        KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(TypedTextBoxInvalidRange),
            new FrameworkPropertyMetadata(KeyboardNavigationMode.Local));
    }


    public TypedTextBoxInvalidRange()
    {
        _typeValidationRule = new IsIntRule();
        // InvalidRangeBound is still its 0.0 default here, so the rule starts with Minimum 0 and
        // Maximum 0 until the bound is set. RawProposedValue runs the rule on the typed string
        // before conversion, and ValidatesOnTargetUpdated also checks text that arrives from the
        // source.
        _invalidRangeRule = new InvalidRangeRule
        {
            Minimum = -InvalidRangeBound, Maximum = InvalidRangeBound, ValidatesOnTargetUpdated = true,
            ValidationStep = ValidationStep.RawProposedValue
        };
        _smallChangeValueRule = new SmallChangeValueRule();
        // Binds this control's ValueString to its own Value two-way. A string pushed from the text
        // box is validated by the small-change rule and then converted to double for Value, and a
        // changed Value is written back as text.
        var bind = new Binding()
        {
            RelativeSource = RelativeSource.Self,
            Mode = BindingMode.TwoWay,
            Path = new PropertyPath(nameof(Value)),
            ValidationRules =
            {
                _smallChangeValueRule
            }
        };
        SetBinding(ValueStringProperty, bind);
    }


    private static void PropertyChangedBoxType(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var tb = (TypedTextBoxInvalidRange)d;

        tb.OnPropertyChangedBoxType(d, e);
    }

    /// <summary>
    /// Any BoxType other than INTEGERS or DOUBLES leaves the current rule in place.
    /// </summary>
    private void OnPropertyChangedBoxType(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue.Equals(BoxType.INTEGERS))
        {
            _typeValidationRule = new IsIntRule();
        }

        if (e.NewValue.Equals(BoxType.DOUBLES))
        {
            _typeValidationRule = new IsDoubleRule();
        }
    }

    public BoxType BoxType
    {
        get => (BoxType)GetValue(BoxTypeProperty);
        set => SetValue(BoxTypeProperty, value);
    }

    public bool HasError
    {
        get => (bool)GetValue(HasErrorProperty);
        set => SetValue(HasErrorProperty, value);
    }

    public bool HasErrorDescriptor
    {
        get => (bool)GetValue(HasErrorDescriptorProperty);
        set => SetValue(HasErrorDescriptorProperty, value);
    }


    private static void PropertyChangedHasErrorDescriptorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var tb = (TypedTextBoxInvalidRange)d;

        tb.OnPropertyChangedHasErrorDescriptorProperty(d, e);
    }

    private void OnPropertyChangedHasErrorDescriptorProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        HasError = (bool)e.NewValue;
    }

    public Style TextStyle
    {
        get => (Style)GetValue(TextStyleProperty);
        set => SetValue(TextStyleProperty, value);
    }


    public double MinimumStepValue
    {
        get => (double)GetValue(MinimumStepValueProperty);
        set => SetValue(MinimumStepValueProperty, value);
    }

    private static void PropertyChangedMinimumStepValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var tb = (TypedTextBoxInvalidRange)d;

        tb.OnPropertyChangedMinimumStepValue(d, e);
    }

    /// <summary>
    /// Keeps the small-change rule's minimum step in sync. The 0.0 default never runs this
    /// callback, so the rule keeps its own initial value until a different step is set.
    /// </summary>
    private void OnPropertyChangedMinimumStepValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        _smallChangeValueRule.MinStepValue = (double)e.NewValue;
    }

    public bool IsReadOnly
    {
        get => (bool)GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }


    private static void PropertyChangedValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var tb = (TypedTextBoxInvalidRange)d;

        tb.OnPropertyChangedValue(d, e);
    }

    /// <summary>
    /// Records the committed Value as the small-change rule's OldValue, so the rule sees the last
    /// accepted value on the next validation.
    /// </summary>
    private void OnPropertyChangedValue(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        _smallChangeValueRule.OldValue = (double)e.NewValue;
    }

    public string ValueString
    {
        get => (string)GetValue(ValueStringProperty);
        set => SetValue(ValueStringProperty, value);
    }


    public double InvalidRangeBound
    {
        get => (double)GetValue(InvalidRangeBoundProperty);
        set => SetValue(InvalidRangeBoundProperty, value);
    }

    private static void PropertyChangedMaxInvalidRangeBorder(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var tb = (TypedTextBoxInvalidRange)d;

        tb.OnPropertyChangedMaxInvalidRangeBorder(d, e);
    }

    private void OnPropertyChangedMaxInvalidRangeBorder(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        _invalidRangeRule.Maximum = Math.Abs((double)e.NewValue);
        _invalidRangeRule.Minimum = -Math.Abs((double)e.NewValue);
    }


    private TextBox _textTextBox;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // Without a PART_TextBox the control adds no bindings, which leaves ValueString unlinked
        // to any text and HasError at its default.
        _textTextBox = GetTemplateChild("PART_TextBox") as TextBox;

        if (_textTextBox == null)
        {
            return;
        }

        // TemplatedParent resolves to this control because the text box lives in its template.
        // With PropertyChanged every keystroke is pushed and validated, the range rule before the
        // type rule. A failed rule keeps the text on screen but stops it from reaching
        // ValueString.
        var myBindingValue = new Binding()
        {
            RelativeSource = RelativeSource.TemplatedParent,
            Mode = BindingMode.TwoWay,
            Path = new PropertyPath(nameof(ValueString)),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            Delay = 0,
            ValidationRules = { _invalidRangeRule, _typeValidationRule },
            ValidatesOnExceptions = true,
            ValidatesOnDataErrors = true,
            ValidatesOnNotifyDataErrors = true
        };

        var myBindingBoolean = new Binding()
        {
            RelativeSource = RelativeSource.TemplatedParent,
            Path = new PropertyPath(nameof(IsReadOnly)),
        };

        _textTextBox.SetBinding(TextBox.TextProperty, myBindingValue);
        _textTextBox.SetBinding(TextBox.IsReadOnlyProperty, myBindingBoolean);

        var myBinding = new Binding()
        {
            Source = _textTextBox,
            Path = new PropertyPath("(Validation.HasError)"),
            Mode = BindingMode.OneWay
        };

        SetBinding(HasErrorDescriptorProperty, myBinding);
    }
}
