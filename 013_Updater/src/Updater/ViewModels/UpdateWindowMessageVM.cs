/*
 * Carries a message to display and an exit command that runs the action given by App.
 */
using System;
using GUILib.Localization;
using Prism.Commands;

namespace Updater.ViewModels;

public class UpdateWindowMessageVM
{
    public UpdateWindowMessageVM(Action exit, string message)
    {
        Message = message;
        ExitCommand = new DelegateCommand(exit);
        // Newline characters at either end of the message are removed, so the display has no blank
        // lines around it.
        Message = message.Trim('\n');
    }

    public string Message { get; private set; }
    

    /// <summary>
    /// Выход из приложения, обновление не выполняется
    /// </summary>
    public DelegateCommand ExitCommand { get; private set; }

}
