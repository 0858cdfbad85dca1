namespace Cyrinia.LM.Enums
{
    public enum DemonstrationEdition
    {
        NEAT,
        EXT,
        OPEN,
        // names the GUI (010) uses
        Neat = NEAT,
        Ext = EXT,
        Open = OPEN,
    }
}
