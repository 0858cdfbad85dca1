using System;
using System.Windows.Controls;

namespace Aura.Themes
{
    /// <summary>
    /// The support tab: a message to the support desk.
    /// </summary>
    public partial class SendReportView : UserControl, IDisposable
    {
        public SendReportView()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            DataContext = null;
        }
    }
}
