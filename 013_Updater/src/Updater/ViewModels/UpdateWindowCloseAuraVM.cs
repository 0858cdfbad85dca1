/*
 * Wraps the cancel, retry and force-close actions from App in Prism DelegateCommands that the
 * close-processes view can bind to.
 */
using System;
using Prism.Commands;

namespace Updater.ViewModels;

public class UpdateWindowCloseAuraVM
{
    public UpdateWindowCloseAuraVM(Action cancel, Action retry, Action forceClose)
    {
        CancelUpdateCommand = new DelegateCommand( cancel);
        RetryCommand = new DelegateCommand(retry);
        ForceCloseCommand = new DelegateCommand(forceClose);
    }

    public DelegateCommand CancelUpdateCommand { get; }
    public DelegateCommand RetryCommand { get; }
    public DelegateCommand ForceCloseCommand { get; }
}
