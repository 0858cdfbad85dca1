/*
 * Settings that also carry a parent GUID, which can be both read and set.
 */
namespace Cyrinia.SettingsDB.Settings;

public interface IBaseSettingsWithParent : IBaseSettings
{
    Guid ParentGUID { get; set; }
}
