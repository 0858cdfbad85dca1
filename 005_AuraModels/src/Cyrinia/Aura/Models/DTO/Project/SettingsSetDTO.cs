/*
 * Immutable record carrying a required settings-set Id plus nullable Guid references to its
 * printer, profile and each per-feature setting.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Cyrinia.Aura.Models.DTO.Project;

/// <summary>
/// Being a positional record, value equality compares all thirteen Guid fields, so two sets are
/// equal only when every reference matches.
/// </summary>
public record SettingsSetDTO(
    Guid Id,
    Guid? PrinterId,
    Guid? ProfileId,
    Guid? Inset0SemId,
    Guid? InsetXPSemId,
    Guid? InfillPSolidSemId,
    Guid? InfillPCellularSemId,
    Guid? SupportSemId,
    Guid? SupportInterfaceSemId,
    Guid? BrimSemId,
    Guid? SkirtSemId,
    Guid? InsetXFSemId,
    Guid? InfillFSemId);
