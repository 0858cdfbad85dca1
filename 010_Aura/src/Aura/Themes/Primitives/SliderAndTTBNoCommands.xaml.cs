/*
 * A Slider variant with the same TextStyle, Model and IsAP properties but no reset or save
 * commands and no listening to the model. Model here is a plain dependency property for the XAML
 * to bind against, and the slider keeps whatever range it is given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Aura.Themes.Primitives
{
    /// <summary>
    /// Interaction logic for SliderAndTTBNoCommands.xaml
    /// </summary>
    public partial class SliderAndTTBNoCommands : Slider
    {
        public SliderAndTTBNoCommands()
        {
            InitializeComponent();
        }

        public Style TextStyle

        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Style.  This enables animation, styling, binding, etc...

        public static DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(Style), typeof(SliderAndTTBNoCommands));

        /// <summary>
        /// Registered without a change callback, so assigning Model neither changes Minimum and
        /// Maximum nor subscribes to the model's events.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(ValueMaxMin<int>), typeof(SliderAndTTBNoCommands));

        public ValueMaxMin<int> Model
        {
            get => (ValueMaxMin<int>)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public static readonly DependencyProperty IsAPProperty =
            DependencyProperty.Register("IsAP", typeof(bool), typeof(SliderAndTTBNoCommands));

        public bool IsAP
        {
            get => (bool)GetValue(IsAPProperty);
            set => SetValue(IsAPProperty, value);
        }

        /// <summary>
        /// Left and Right return before base, so they move the slider by LargeChange instead of
        /// SmallChange. Every other key falls through to the normal Slider handling.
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
    }
}
