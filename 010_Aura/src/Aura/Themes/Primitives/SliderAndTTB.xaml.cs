/*
 * A Slider that takes its range from a ValueMaxMin<int> model and offers reset and save commands
 * for it. Setting Model copies the model's MinValue and MaxValue into Minimum and Maximum. It also
 * moves this control's listener from the old model to the new one through Aura's EventManager.
 * Each event delivered from the current model re-queries both commands. The Left and Right arrows
 * step by the large change.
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
    /// Interaction logic for SliderAndTTB.xaml
    /// </summary>
    public partial class SliderAndTTB : Slider, IWeakEventListener
    {
        public SliderAndTTB()
        {
            InitializeComponent();

            // Reset is enabled only when the model holds an override and its DefaultValue lies
            // within Minimum to Maximum. For example, with a range of 0–100, a default of 150
            // keeps Reset disabled.
            ResetItemCommand = new DelegateCommand(() => { Model.ResetToBase(); },
                () => Model is { IsOverrideValue: true } && Model.DefaultValue >= Minimum &&
                      Model.DefaultValue <= Maximum);

            // Save needs IsAP to be false and the model to hold an override value.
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
            DependencyProperty.Register("TextStyle", typeof(Style), typeof(SliderAndTTB));

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(ValueMaxMin<int>), typeof(SliderAndTTB),
                new PropertyMetadata(PropertyChangedCallback));

        /// <summary>
        /// PropertyMetadata needs a static callback, so this one forwards to the instance handler.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SliderAndTTB o = (SliderAndTTB)d;
            o.OnPropertyChangedCallback(d, e);
        }

        private void OnPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The range and command state change only for a ValueMaxMin<int>, so a null Model
            // leaves Minimum and Maximum as they were.
            if (e.NewValue is ValueMaxMin<int> valueTyped)
            {
                this.Minimum = valueTyped.MinValue;
                this.Maximum = valueTyped.MaxValue;

                // Re-queried after the range is set, because the Reset predicate compares
                // DefaultValue with the new Minimum and Maximum.
                ResetItemCommand.RaiseCanExecuteChanged();
                SaveItemCommand.RaiseCanExecuteChanged();
            }

            // Unsuscribe from previous one
            if (e.OldValue is INotifyPropertyChanged oldINotificacion)
                EventManager.RemoveListener(oldINotificacion, this);

            // The old model is detached before the new one is attached, so the control listens to
            // only the current model.
            if (e.NewValue is INotifyPropertyChanged newINotificacion)
                EventManager.AddListener(newINotificacion, this);
        }

        private void NewValuePropertyChanged(object sender, EventArgs e)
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
            DependencyProperty.Register("IsAP", typeof(bool), typeof(SliderAndTTB));

        public bool IsAP
        {
            get => (bool)GetValue(IsAPProperty);
            set => SetValue(IsAPProperty, value);
        }

        public DelegateCommand ResetItemCommand { get; private set; }
        public DelegateCommand SaveItemCommand { get; private set; }

        /// <summary>
        /// Left and Right return without calling base, so they move the slider by LargeChange
        /// instead of the default handling; every other key goes to the normal Slider behaviour.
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
        /// Handles only events routed by Aura's EventManager whose sender is the current Model.
        /// Returning false tells the weak-event manager that this listener did not handle the
        /// event.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(EventManager))
            {
                if (Model == sender)
                {
                    NewValuePropertyChanged(sender, e);
                    return true;
                }
            }

            return false;
        }
    }
}
