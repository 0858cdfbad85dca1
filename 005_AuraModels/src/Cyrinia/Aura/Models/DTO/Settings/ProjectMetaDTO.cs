/*
 * Immutable positional record holding a project's id, name, thumbnails and approval flag.
 */
namespace Cyrinia.Aura.Models.DTO.Settings;

using System;

public record ProjectMetaDTO(Guid Id, string Name, string Thumbnail56, string Thumbnail80, string Thumbnail256, bool IsBelmetoApproved);
