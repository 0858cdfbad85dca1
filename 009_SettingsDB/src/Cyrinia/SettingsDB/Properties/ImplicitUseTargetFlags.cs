/*
 * Default equals Itself, which is 1; WithMembers combines Itself and Members into 3.
 */
namespace Cyrinia.SettingsDB.Properties;

[Flags]
public enum ImplicitUseTargetFlags
{
    Default = Itself,

    Itself = 1,

    Members = 2,

    WithInheritors = 4,

    WithMembers = Itself | Members
}
