/*
 * Shows a single license message in a window that closes through the supplied callback.
 */
using System;
using Prism.Commands;
using System.Windows;

namespace Aura.ViewModels.LicenseVMs
{
    public class LicenseMessageVM
    {
        public string Message { get; private set; }

        public DelegateCommand<Window> CloseCommand { get; private set; }
        public LicenseMessageVM(Action<Window> close, string message)
        {
            CloseCommand = new DelegateCommand<Window>(close, a => true);
            // Removes only leading and trailing '\n' characters; a null message throws here.
            Message = message.Trim('\n');
        }
    }
}
