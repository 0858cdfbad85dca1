/*
 * UpdatedContent includes the ModifyExistingContent bit, so its value is 6.
 */
namespace Cyrinia.SettingsDB.Properties;

[Flags]
public enum CollectionAccessType
{
    None = 0,

    Read = 1,
    
    ModifyExistingContent = 2,
    
    UpdatedContent = ModifyExistingContent | 4
}
