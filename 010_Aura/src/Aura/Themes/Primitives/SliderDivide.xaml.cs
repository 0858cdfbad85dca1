/*
 * A Slider bound to a ValueMaxMin<int> model, with reset and save commands and a Divi value for
 * the XAML to use. On each Model change it detaches its direct handler from the previously
 * remembered model. It then moves its weak listener from the old model to the new one through
 * Aura's EventManager and remembers the new model. Events from the model re-query both commands.
 * The range is not copied from the model here. Instead, whenever Minimum or Maximum changes, Value
 * is pulled back into the new bounds.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Managers;
using Cyrinia.SettingsDB.ValueGeneric;
using Prism.Commands;
using EventManager = Aura.Managers.EventManager;

namespace Aura.Themes.Primitives
{
    /// <summary>
    /// Interaction logic for SliderDivide.xaml
    /// </summary>
    public partial class SliderDivide : Slider, IWeakEventListener
    {
        public SliderDivide()
        {
            InitializeComponent();

            // Reset is enabled only for an overridden value whose DefaultValue fits the current
            // range. For example, with Minimum 0 and Maximum 50, a DefaultValue of 80 keeps Reset
            // disabled.
            ResetItemCommand = new DelegateCommand(() => { Model.ResetToBase(); },
                () => Model is { IsOverrideValue: true } && Model.DefaultValue >= Minimum && Model.DefaultValue <= Maximum);

            SaveItemCommand = new DelegateCommand(() => { Model.FixChanges(); },
                () => !IsAP && Model is { IsOverrideValue: true });
        }

        public Style TextStyle

        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Style.  This enables animation, styling, binding, etc...

        public static DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(Style), typeof(SliderDivide));

        /// <summary>
        /// Defaults to 0.0 and has no change callback, so it affects only the elements that bind to
        /// it.
        /// </summary>
        public static readonly DependencyProperty DiviProperty =
            DependencyProperty.Register("Divi", typeof(double), typeof(SliderDivide), new PropertyMetadata(0.0));

        public double Divi
        {
            get => (double)GetValue(DiviProperty);
            set => SetValue(DiviProperty, value);
        }

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(ValueMaxMin<int>), typeof(SliderDivide),
                new PropertyMetadata(PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderDivide o = (SliderDivide)d;
            o.OnPropertyChangedCallback(d, e);
        }

        /// <summary>
        /// The model remembered from the previous callback, so OnValuePropertyChanged can be
        /// detached from its PropertyChanged before switching to the new model.
        /// </summary>
        ValueMaxMin<int> currentValueProprtyChanged;

        private void OnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (currentValueProprtyChanged != null)
                currentValueProprtyChanged.PropertyChanged -= OnValuePropertyChanged;

            // Unsuscribe previous
            if (e.OldValue is INotifyPropertyChanged oldINotify)
                EventManager.RemoveListener(oldINotify, this);

            // Suscribe new
            if (e.NewValue is INotifyPropertyChanged newINotify)
                EventManager.AddListener(newINotify, this);

            // The property type limits values to ValueMaxMin<int>, so this cast holds. A null
            // Model clears the field, which makes the next callback skip the detach step.
            currentValueProprtyChanged = (ValueMaxMin<int>)e.NewValue;
        }

        /// <summary>
        /// Both commands are re-queried, because a change to the override flag or to DefaultValue
        /// can flip whether they are enabled.
        /// </summary>
        void OnValuePropertyChanged(object sender, EventArgs args)
        {
            ResetItemCommand.RaiseCanExecuteChanged();
            SaveItemCommand.RaiseCanExecuteChanged();
        }

        public ValueMaxMin<int> Model
        {
            get => (ValueMaxMin<int>)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public static readonly DependencyProperty IsAPProperty =
            DependencyProperty.Register("IsAP", typeof(bool), typeof(SliderDivide));

        public bool IsAP
        {
            get => (bool)GetValue(IsAPProperty);
            set => SetValue(IsAPProperty, value);
        }

        public DelegateCommand ResetItemCommand { get; private set; }
        public DelegateCommand SaveItemCommand { get; private set; }

        /// <summary>
        /// After the base update, a Value at or below the new Minimum is set to Minimum. For
        /// example, Value 3 with Minimum raised to 5 becomes 5.
        /// </summary>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);

            if (Value <= Minimum)
            {
                SetValue(ValueProperty, Minimum);
            }
        }

        /// <summary>
        /// The same clamp applies at the top: Value 120 with Maximum lowered to 100 becomes 100.
        /// Reset is re-queried because its predicate checks DefaultValue against Maximum.
        /// </summary>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);

            // Check for value re-asign
            if (Value >= Maximum)
            {
                SetValue(ValueProperty, Maximum);
            }

            ResetItemCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Left and Right skip base and step by LargeChange; every other key keeps the default
        /// Slider handling.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                OnDecreaseLarge();
                return;
            }

            if (e.Key == Key.Right)
            {
                OnIncreaseLarge();
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Accepts only events from Aura's EventManager sent by the current Model. Events from a
        /// model that was already replaced return false.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(EventManager))
            {
                if (sender == Model)
                {
                    OnValuePropertyChanged(sender, e);
                    return true;
                }
            }

            return false;
        }
    }
}
