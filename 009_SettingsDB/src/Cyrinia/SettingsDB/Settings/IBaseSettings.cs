/*
 * The base settings contract: a GUID that can be changed only through SetGuid, a temp flag,
 * copying from other settings, equality that ignores the temp flag, and edition sync.
 * IBaseSettingsUpdate does not derive from it and adds override-aware copying, a downgrade check
 * and a version.
 */
using System.ComponentModel;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.Settings;

public interface IBaseSettings : INotifyPropertyChanged
{
    Guid GUID { get; }

    void SetGuid(Guid guid);

    bool IsTemp { get; set; }
    
    void FillFrom(IBaseSettings settings);
    
    bool EqualsWithoutTemp(object obj);

    void SyncEdition();
}

public interface IBaseSettingsUpdate
{
    void FillFromAndSetToBaseAndOverride(IBaseSettings settings);
    
    void FillFromAndSetToOverride(IBaseSettings settings);
    
    bool CheckDowngradeSettings();

    int GetVersion();
}
