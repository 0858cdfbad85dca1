using System;
using System.Windows.Controls;
using Aura.ViewModels;

namespace Aura.Views
{
    /// <summary>
    /// The models tab: models of the project and the masks of the chosen one.
    /// </summary>
    public partial class ModelsView : UserControl, IDisposable
    {
        private ModelsCollectionVM _vm;

        public ModelsView()
        {
            InitializeComponent();
        }

        public void InitView(ModelsCollectionVM vm)
        {
            _vm = vm;
            DataContext = vm;
            vm.OnLoad();
        }

        public void Dispose()
        {
            DataContext = null;
            _vm = null;
        }
    }
}
