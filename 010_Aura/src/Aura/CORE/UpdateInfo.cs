/*
 * Holds update metadata that Json.NET fills from JSON; [JsonProperty] lets it set the private
 * setters.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Aura.CORE
{
    public class UpdateInfo
    {
        [JsonProperty] 
        public string Version { get; private set; }

        /// <summary>
        /// JavaScriptDateTimeConverter reads and writes the date in JavaScript's new
        /// Date(milliseconds) form.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(JavaScriptDateTimeConverter))]
        public DateTime VersionDate { get; private set; }

        [JsonProperty] 
        public string UpdateLink { get; private set; }

        [JsonProperty] 
        public string SHA256 { get; private set; }

        [JsonProperty] 
        public string Description { get; private set; }
    }
}
