namespace Cyrinia.Aura.Models.Enums
{
    public enum ModelType
    {
        STL,
        STEP,
        ThreeDS,
        OBJ,
        TOOLPATH
    }
}
