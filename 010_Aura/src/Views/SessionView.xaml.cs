using System;
using System.Windows.Controls;

namespace Aura.Views
{
    /// <summary>
    /// The slicing tab.
    /// </summary>
    public partial class SessionView : UserControl, IDisposable
    {
        public SessionView()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            DataContext = null;
        }
    }
}
