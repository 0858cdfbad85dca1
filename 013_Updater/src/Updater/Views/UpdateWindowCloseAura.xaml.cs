/*
 * User control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Updater.Views
{
    public partial class UpdateWindowCloseAura : UserControl
    {
        public UpdateWindowCloseAura()
        {
            InitializeComponent();
        }
    }
}
