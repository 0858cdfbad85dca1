/*
 * Settings that report an EditionPackage.
 */
using Cyrinia.LM.Enums;

namespace Cyrinia.SettingsDB.Settings;

public interface ILicensedSettings
{
    EditionPackage EditionPackage { get; }
}
