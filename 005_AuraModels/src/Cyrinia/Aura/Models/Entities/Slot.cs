/*
 * Models a printer slot whose Index and Type each have a nullable override. FixChanges writes any
 * override that is set into its base value, then clears both overrides. ResetChanges alone throws
 * pending overrides away. Create makes a new slot with a fresh Guid and the default type from
 * SlotLimits.
 */
using System;
using System.Collections.Generic;
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Enums;
using Cyrinia.Aura.Models.Limits;

namespace Cyrinia.Aura.Models.Entities;

public class Slot : ISetting
{
    public virtual Guid Id { get; }
    public virtual Guid PrinterId { get; init; }
    public virtual int Index { get; set; }
    public virtual int? IndexOver { get; set; }
    public virtual SlotType Type { get; set; }
    public virtual SlotType? TypeOver { get; set; }

    protected Slot() {}

    private Slot(Guid id)
    {
        Id = id;
    }

    public Slot(Guid id, Guid printerId, int index, int? indexOver, SlotType type, SlotType? typeOver) 
    {
        Id = id;
        PrinterId = printerId;
        Index = index;
        IndexOver = indexOver;
        Type = type;
        TypeOver = typeOver;
    }
    
    public virtual void FixChanges()
    {
        // For example, Index 2 with IndexOver 5 and TypeOver null ends with Index 5, Type
        // unchanged, and both overrides null. Clearing comes after copying.
        if (IndexOver.HasValue) Index = IndexOver.Value;
        if (TypeOver.HasValue) Type = TypeOver.Value;

        ResetChanges();
    }
    
    public virtual void ResetChanges()
    {
        IndexOver = null;
        TypeOver = null;
    }
    
    /// <summary>
    /// The private constructor sets Id, and the overrides stay null.
    /// </summary>
    public static Slot Create(Guid printerId, int index)
    {
        var limits = new SlotLimits();
        
        return new Slot(Guid.NewGuid())
        {
            PrinterId = printerId,
            Index = index,
            Type = limits.Type.DefaultValue
        };
    }


    
    /// <summary>
    /// Properties to override
    /// </summary>
    public static readonly List<string> OverPropertyNames = new List<string>
    {
        nameof(Index),
        nameof(Type)
    };
}


public record SlotCreateData(Guid PrinterId, int Index);
