/*
 * Holds one extruder's settings as an immutable positional record, and pairs every setting after
 * the ids with a nullable Over field of the same type.
 */
using System;
using System.Security.AccessControl;

namespace Cyrinia.Aura.Models.DTO.Settings
{
    /// <summary>
    /// As a record, two instances are equal only when every field matches. Id and PrinterId are
    /// required, while the company, user and project ids may be null.
    /// </summary>
    public record ExtruderCDTO
    (
        Guid Id,
        Guid? CompanyId,
        Guid? UserId,
        Guid? ProjectId,
        Guid PrinterId,

        string Name,
        string? NameOver,

        double OffsetX,
        double? OffsetXOver,
        double OffsetY,
        double? OffsetYOver,
        double OffsetZ,
        double? OffsetZOver,

        double CutDistance,
        double? CutDistanceOver,
        double FiberRestartLength,
        double? FiberRestartLengthOver,
        double HeatupSpeed,
        double? HeatupSpeedOver,
        int FanIndex,
        int? FanIndexOver,
        bool HasFan,
        bool? HasFanOver,
        string CutCode,
        string? CutCodeOver,

        double NozzleContactRadius,
        double? NozzleContactRadiusOver,
        double NozzleContactRadiusExtended,
        double? NozzleContactRadiusExtendedOver
    );
}
