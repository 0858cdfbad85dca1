/*
 * Exposes the current SessionSettings and an Update call.
 */
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.Stores;

public interface ISessionStore
{
    SessionSettings Session { get; }

    void Update();
}
