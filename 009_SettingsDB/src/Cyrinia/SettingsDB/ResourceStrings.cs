using System.Collections.Generic;

namespace Cyrinia.SettingsDB
{
    /// <summary>
    /// String table the obfuscator took out of the settings code: property names for change
    /// notifications and the SQL statements of the old migrations, looked up by id.
    /// Only the ids whose string is known are filled; the SQL of most old (pre-13) migrations is lost,
    /// so looking one of those up throws and the migration rolls back.
    /// </summary>
    public static class ResourceStrings
    {
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            // CompositeSettings.EditionPackage setter
            [27072] = "EditionPackage",
            // MaskRule.Priority setter
            [27244] = "Priority",
            // MaskRule: the MaskType value's total changed
            [27255] = "Total",
            // Migration11_12: version row of that database format (as Migration12_13 writes it)
            [17677] = "update Info set value = 12 where id = 'Version' ",
        };

        public static string atm(int id) => GetString(id);

        public static string Get(int id) => GetString(id);

        public static string GetString(int id)
        {
            if (Strings.TryGetValue(id, out var value))
            {
                return value;
            }
            throw new KeyNotFoundException($"String {id} of the settings string table is lost");
        }
    }
}
