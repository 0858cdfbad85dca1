/*
 * Links a profile to an optional composite and an optional plastic by their ids. The protected
 * parameterless constructor is for EF, and the public constructor sets every field. Id has no
 * setter, so only the constructors assign it.
 */
using Cyrinia.Aura.Models.DTO.Settings;
using Cyrinia.Aura.Models.Entities.Total;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Cyrinia.Aura.Models.DTO.Engine.PrintLayer.ModelPrintLayer.PrintIsland;
using Cyrinia.Aura.Models.Entities;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Entities;

public class ProfileMaterial : ISetting
{
    public virtual Guid Id { get; }

    public Guid ProfileId { get; set; }
    public Guid? CompositeId { get; set; }
    public Guid? PlasticId { get; set; }


    /// <summary>
    /// EF ctor
    /// </summary>
    protected ProfileMaterial(){}

    private ProfileMaterial(Guid id)
    {
        Id = id;
    }

    public ProfileMaterial(Guid id, Guid profileId, Guid? compositeId, Guid? plasticId)
    {
        Id = id;
        ProfileId = profileId;
        CompositeId = compositeId;
        PlasticId = plasticId;
    }
}

/// <summary>
/// Carries creation input. PlasticId comes before CompositeId here, which is the reverse of the
/// constructor's order, so map the values by name.
/// </summary>
public record ProfileMaterialCreateData(Guid ProfileId, Guid? PlasticId, Guid? CompositeId);
