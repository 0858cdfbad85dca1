namespace Cyrinia.Aura.Models.Enums
{
    public enum ModelType
    {
        STL,
        STEP,
        ThreeDS,
        OBJ,
        TOOLPATH,
        // a model the user loaded into the GUI (010)
        USER_MODEL
    }
}
