/*
 * Pairs a session model with a format version string, so both travel together through JSON and
 * come back as one object.
 */
using Cyrinia.SettingsDB.Models;
using Newtonsoft.Json;
using IConverter = Newtonsoft.Json.JsonConverter;

namespace SettingsJson
{
    public class SessionContainer
    {
        public SessionContainer(ISessionModel session, string formatVersion)
        {
            Session = session;
            FormatVersion = formatVersion;
        }

        /// <summary>
        /// Json.NET calls this constructor, and its concrete SessionModel parameter gives the
        /// deserializer a type it can build for the interface-typed Session field.
        /// </summary>
        [JsonConstructor]
        public SessionContainer(SessionModel session, string formatVersion)
        {
            Session = session;
            FormatVersion = formatVersion;
        }


        public ISessionModel Session;
        public string FormatVersion { get; set; }
    }
}
