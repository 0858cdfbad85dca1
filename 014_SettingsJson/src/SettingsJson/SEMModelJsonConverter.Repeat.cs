/*
 * Reads an SEMModel from JSON by loading the token into a JObject and looking up its Slot and
 * Extruder.CutDistance entries; writing an SEMModel back to JSON is not supported.
 */
using System;
using Cyrinia.SettingsDB.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SettingsJson
{
    public class SEMModelJsonConverter : JsonConverter<SEMModel>
    {
        public override void WriteJson(JsonWriter writer, SEMModel value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override SEMModel ReadJson(JsonReader reader, Type objectType, SEMModel existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Loading the whole object first lets the later lookups reach nested members by key
            // instead of stepping the reader token by token.
            JObject jsonObject = JObject.Load(reader);
            var slotSettings = jsonObject.Value<Cyrinia.SettingsDB.Settings.SlotSettings>("Slot");
            var vCutDistance = jsonObject["Extruder"]["CutDistance"];

            SEMModel semModel = new SEMModel();
            return semModel;
        }

        /// <summary>
        /// Returning false tells Json.NET not to use this converter when serializing, so WriteJson
        /// is reached only by a direct call.
        /// </summary>
        public override bool CanWrite => false;
    }
}
