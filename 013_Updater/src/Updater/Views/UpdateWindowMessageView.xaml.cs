using System.Windows.Controls;

namespace Updater.Views
{
    /// <summary>
    /// Interaction logic for UpdateWindowMessageView.xaml
    /// </summary>
    public partial class UpdateWindowMessageView : UserControl
    {
        public UpdateWindowMessageView()
        {
            // Loads the XAML markup; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
