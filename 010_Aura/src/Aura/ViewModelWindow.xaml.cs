using System.Windows;

namespace Aura
{
    /// <summary>
    /// A window showing one view model through its data template.
    /// </summary>
    public partial class ViewModelWindow : Window
    {
        public ViewModelWindow(object viewModel, string title, Window owner)
        {
            InitializeComponent();
            DataContext = viewModel;
            Title = title;
            Owner = owner;
        }
    }
}
