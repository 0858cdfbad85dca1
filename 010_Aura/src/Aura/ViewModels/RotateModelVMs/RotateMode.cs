namespace Aura.ViewModels.RotateModelVMs
{
    public enum RotateMode
    {
        ANGLES,
        MANUAL,
        BYFACE
    }
}
