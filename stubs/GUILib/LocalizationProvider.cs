// Stand-in for the vendor's GUILib.Localization: looks strings up by section and key in the
// table shipped with it (Strings.json, English); a missing string answers its key.

using System.Reflection;
using System.Text.Json;

namespace GUILib.Localization
{
    public class LocalizationProvider
    {
        private static readonly Lazy<LocalizationProvider> _instance = new(() => new LocalizationProvider());

        private readonly Dictionary<string, Dictionary<string, string>> _strings;

        public static LocalizationProvider Instance => _instance.Value;

        public string Language { get; private set; } = "en";

        private LocalizationProvider()
        {
            using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GUILib.Strings.json");
            _strings = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(stream);
        }

        public string GetString(string section, string key)
        {
            if (_strings.TryGetValue(section ?? "", out var table) && table.TryGetValue(key ?? "", out string value))
            {
                return value;
            }

            return key;
        }

        /// <summary>The table holds English only: any other culture keeps its strings.</summary>
        public void SetLanguage(string cultureCode)
        {
            Language = cultureCode;
        }
    }
}
