/*
 * Implements IJsonService: DeserializeObject takes a file path, not JSON text, and loads T from
 * that file through SettingsSerializer.
 */
using Cyrinia.Aura.Engine.Util.Services;
using SettingsJson;

namespace Aura.CLI
{
    public class JsonService : IJsonService
    {
        public T DeserializeObject<T>(string filepath)
        {
            return SettingsSerializer.ImportFromFile<T>(filepath);
        }
    }
}
