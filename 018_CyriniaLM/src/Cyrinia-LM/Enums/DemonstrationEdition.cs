namespace Cyrinia.LM.Enums
{
    public enum DemonstrationEdition
    {
        NEAT,
        EXT,
        OPEN,
    }
}
