/*
 * Window shown while the installer runs; its constructor only loads the XAML.
 */
using System.Windows;

namespace Updater.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
