/*
 * A ToggleButton that carries a Symbol string and its own font size, which defaults to 14.0, for
 * its XAML template to display.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Aura.Themes.Primitives
{
    /// <summary>
    /// Interaction logic for ToggleButtonWithSymbol.xaml
    /// </summary>
    public partial class ToggleButtonWithSymbol : ToggleButton
    {
        public ToggleButtonWithSymbol()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty SymbolProperty =
            DependencyProperty.Register("Symbol", typeof(string), typeof(ToggleButtonWithSymbol));

        public string Symbol
        {
            get => (string)GetValue(SymbolProperty);
            set => SetValue(SymbolProperty, value);
        }
        /// <summary>
        /// This is a separate property from Control.FontSize. Setting it leaves the inherited font
        /// size unchanged, so only template elements bound to this property use it.
        /// </summary>
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(ToggleButtonWithSymbol), new PropertyMetadata(14.0));
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
    }
}
