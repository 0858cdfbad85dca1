/*
 * Chooses which inner view model UpdateWindow displays. The three-action constructor sets the
 * close-processes model, and the action-and-message constructor sets the message model. Replacing
 * CurrentVM raises PropertyChanged, so bindings switch to the new model.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Updater.ViewModels;

public class UpdateWindowVM: INotifyPropertyChanged
{
    private object _currentVM;

    public object CurrentVM
    {
        get => _currentVM;
        set
        {
            _currentVM = value;
            OnPropertyChanged();
        }
    }

    public UpdateWindowVM(Action cancel, Action retry, Action forceClose)
    {
        CurrentVM = new UpdateWindowCloseAuraVM(cancel, retry, forceClose);
    }

    public UpdateWindowVM(Action exit, string message)
    {
        CurrentVM = new UpdateWindowMessageVM(exit, message);
    }
    
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so the setter of CurrentVM reports
    /// "CurrentVM".
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
