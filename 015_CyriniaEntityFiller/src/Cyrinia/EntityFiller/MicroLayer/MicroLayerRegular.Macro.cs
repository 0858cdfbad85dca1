namespace Cyrinia.EntityFiller.MicroLayer;

public partial class MicroLayerRegular
{
    /// <summary>Index of the macro layer this micro layer takes its content from.</summary>
    public int FromM => MacroLayerIndex;

    /// <summary>Takes the insets, fibre and cellular infill in fibre of the macro layer that covers it.</summary>
    public void SetMask(MicroLayerMacro macroLayer)
    {
        FillMicroFromMacro(macroLayer);
    }
}
