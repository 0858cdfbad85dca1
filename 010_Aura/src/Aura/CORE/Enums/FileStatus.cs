namespace Aura.CORE.Enums
{
    /// <summary>
    /// Progress of opening or importing model files, shown by the main window.
    /// </summary>
    public enum FileStatus
    {
        OPENING_MODEL,
        OPENING_MODEL_COMPLETE,
        IMPORT_MODELS,
        IMPORT_MODELS_COMPLETE,
        ERROR
    }
}
