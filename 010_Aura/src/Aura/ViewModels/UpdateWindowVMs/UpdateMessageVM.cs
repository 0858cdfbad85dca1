/*
 * Holds an update message and a close command that always allows execution and runs the supplied
 * close action on whichever window is passed.
 */
using Prism.Commands;
using System;
using System.Windows;

namespace Aura.ViewModels.UpdateWindowVMs
{
    public class UpdateMessageVM
    {
        public string Message { get; private set; }
        public DelegateCommand<Window> CloseCommand { get; private set; }

        public UpdateMessageVM(Action<Window> close, string message)
        {
            Message = message;
            CloseCommand = new DelegateCommand<Window>(close, window => true);
            // Trim removes only leading and trailing newline characters; spaces and carriage
            // returns stay.
            Message = message.Trim('\n');
        }
    }
}
