namespace Cyrinia.LayersStruct
{
    /// <summary>
    /// What an extrusion path prints
    /// </summary>
    public enum ExtrusionRole
    {
        None,
        Perimeter,
        ExternalPerimeter,
        OverhangPerimeter,
        InternalInfill,
        FloatingVerticalShell,
        SolidInfill,
        TopSolidInfill,
        BottomSurface,
        Ironing,
        BridgeInfill,
        GapFill,
        Skirt,
        Brim,
        SupportMaterial,
        SupportMaterialInterface,
        SupportTransition,
        WipeTower,
        Custom,
        Mixed,
        Flush,
        Inset0 = ExternalPerimeter,
    }

    /// <summary>
    /// Special handling asked for an extrusion entity
    /// </summary>
    public enum CustomizeFlag
    {
        None,
    }
}
