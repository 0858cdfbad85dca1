namespace Aura.GuiModels.Enums;

/// <summary>
/// How opaque the viewport draws a model.
/// </summary>
public enum MaterialTypes
{
    NORMAL,
    TRANSPARENT,
    ULTRA_TRANSPARENT
}
