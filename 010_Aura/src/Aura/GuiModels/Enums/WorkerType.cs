namespace Aura.GuiModels.Enums;

/// <summary>
/// What a work unit run by the viewport does; decides what happens with its result.
/// </summary>
public enum WorkerType
{
    LOAD_MODEL,
    INIT_LAYUP,
    INIT_CODE_VIEWER
}
