/*
 * Code-behind for the online activation view; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Aura.Views.LicenseViews
{
    public partial class OnlineActivationView : UserControl
    {
        public OnlineActivationView()
        {
            InitializeComponent();
        }
    }
}
