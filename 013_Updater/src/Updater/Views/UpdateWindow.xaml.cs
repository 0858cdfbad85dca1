/*
 * Window whose DataContext App sets to an UpdateWindowVM; its constructor only loads the XAML.
 */
using System.Windows;

namespace Updater.Views
{
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
        }
    }
}
