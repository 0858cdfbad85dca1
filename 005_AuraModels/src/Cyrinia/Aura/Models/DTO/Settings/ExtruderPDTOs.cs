/*
 * Record holding one list of ExtruderPDTO items, set by constructor or initializer and unpacked
 * through Deconstruct.
 */
namespace Cyrinia.Aura.Models.DTO.Settings;

using System.Collections.Generic;

public record ExtruderPDTOs
{
    public ExtruderPDTOs(List<ExtruderPDTO> Items)
    {
        this.items = Items;
    }

    public List<ExtruderPDTO> Items
    {
        get { return this.items; }
        // Init may assign the readonly field, so an initializer replaces the constructor's list.
        init { this.items = value; }
    }

    readonly List<ExtruderPDTO> items;

    public void Deconstruct(out List<ExtruderPDTO> Items)
    {
        Items = this.Items;
    }
}
