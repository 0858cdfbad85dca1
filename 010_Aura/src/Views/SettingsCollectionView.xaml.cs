using System;
using System.Windows.Controls;
using Aura.ViewModels;
using Cyrinia.SettingsDB.Settings;

namespace Aura.Views
{
    /// <summary>
    /// A settings tab: the items of one kind and the editor of the chosen one.
    /// </summary>
    public partial class SettingsCollectionView : UserControl, IDisposable
    {
        public SettingsCollectionView()
        {
            InitializeComponent();
        }

        public void InitView<T>(SettingsCollectionVM<T> vm) where T : BaseSettings
        {
            DataContext = vm;
        }

        public void Dispose()
        {
            DataContext = null;
        }
    }
}
