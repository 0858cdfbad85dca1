namespace Aura.CORE.Enums
{
    /// <summary>
    /// Whether the viewport shows the models only or the models with their masks.
    /// </summary>
    public enum MaskMode
    {
        STANDARD_MODE,
        MASK_MODE
    }
}
