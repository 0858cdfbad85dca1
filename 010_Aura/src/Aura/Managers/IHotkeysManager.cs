namespace Aura.Managers
{
    /// <summary>
    /// The hotkeys of the GUI's commands, kept in the user settings.
    /// </summary>
    public interface IHotkeysManager
    {
        Gesture ResizeModelGesture { get; set; }
        Gesture CloneModelGesture { get; set; }
        Gesture ShiftModelGesture { get; set; }
        Gesture RotateModelGesture { get; set; }
        Gesture SetLayersGesture { get; set; }
        Gesture GenerateGesture { get; set; }
        Gesture SaveCodeToFileGesture { get; set; }
        Gesture ExitGesture { get; set; }
        Gesture SelectAllModelsGesture { get; set; }
        Gesture OpenModelGesture { get; set; }
        Gesture OpenGCodeGesture { get; set; }
        Gesture NewProjectGesture { get; set; }
        Gesture SaveProjectGesture { get; set; }
        Gesture OpenProjectGesture { get; set; }
        Gesture PlasticsGesture { get; set; }
        Gesture FibersGesture { get; set; }
        Gesture PrintersGesture { get; set; }
        Gesture ProfilesGesture { get; set; }
        Gesture SlicingGesture { get; set; }
        Gesture SupportGesture { get; set; }
        Gesture ModelsGesture { get; set; }
        Gesture RemoveModelGesture { get; set; }

        /// <summary>Sets every hotkey back to its default.</summary>
        void ResetHotkeysToDefault();
    }
}
