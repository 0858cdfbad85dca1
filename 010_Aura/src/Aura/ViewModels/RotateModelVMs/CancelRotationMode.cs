namespace Aura.ViewModels.RotateModelVMs
{
    /// <summary>
    /// What a cancelled rotation goes back to: the state before this rotation session, or the model as it was loaded.
    /// </summary>
    public enum CancelRotationMode
    {
        CANCEL,
        RESET
    }
}
