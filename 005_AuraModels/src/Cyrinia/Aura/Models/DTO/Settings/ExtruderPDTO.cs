/*
 * Carries one extruder's settings, tied to a printer and to optional company, user and project
 * ids; each value has a counterpart whose name ends in Over.
 */
namespace Cyrinia.Aura.Models.DTO.Settings;
/// <summary>
/// As a record, equality compares every positional value, so two instances that differ only in an
/// Over field are unequal.
/// </summary>
public record ExtruderPDTO(Guid Id, Guid? CompanyId, Guid? UserId, Guid? ProjectId, Guid PrinterId, string Name, string NameOver,
                    double OffsetX, double? OffsetXOver, double OffsetY, double? OffsetYOver, double OffsetZ, double? OffsetZOver,
                    double NozzleDiameter, double? NozzleDiameterOver, double HeatupSpeed, double? HeatupSpeedOver,
                    bool HasFan, bool? HasFanOver, int FanIndex, int? FanIndexOver) : IEquatable<ExtruderPDTO>
{
}
