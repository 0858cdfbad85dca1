using System.Collections.Generic;

namespace Cyrinia.Aura.Engine.Util.Localization
{
    /// <summary>
    /// The texts the engine writes into the G-code comments, by key
    /// </summary>
    public sealed class Loc
    {
        private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
        {
            ["CommentWTPrinting"] = "Wipe tower printing",
            ["CommentWTPrintEnd"] = "Wipe tower printing end",
        };

        public static Loc Instance { get; } = new Loc();

        private Loc()
        {
        }

        public string this[string key] => Strings.TryGetValue(key, out var text) ? text : key;
    }
}
