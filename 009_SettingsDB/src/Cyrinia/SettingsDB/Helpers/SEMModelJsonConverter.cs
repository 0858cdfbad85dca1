/*
 * Reads an SEMModel from JSON, choosing the concrete extruder and material types from the contents
 * of the "Extruder" object. The whole object is loaded first so the extruder can be inspected
 * before anything is deserialized. The first constructor argument is passed as null on both paths.
 */
using System;
using Cyrinia.SettingsDB.Models;
using Cyrinia.SettingsDB.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyrinia.SettingsDB.Helpers
{
    public class SEMModelJsonConverter : JsonConverter<SEMModel>
    {
        /// <summary>
        /// Read-only converter: with CanWrite false, Json.NET does not route writing through it.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, SEMModel value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override SEMModel ReadJson(JsonReader reader, Type objectType, SEMModel existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);

            // "Slot", "Extruder" and "Material" must all be present; a missing key indexes to null
            // and the following call throws.
            SlotSettings slot = serializer.Deserialize<SlotSettings>(jObject["Slot"].CreateReader());

            // a composite extruder: marked by "_type", or known by the cut distance only ExtruderC has
            if (jObject["Extruder"]["_type"] != null || jObject["Extruder"]["CutDistance"] != null)
            {
                ExtruderCSettings extruder = serializer.Deserialize<ExtruderCSettings>(jObject["Extruder"].CreateReader());
                CompositeSettings material = serializer.Deserialize<CompositeSettings>(jObject["Material"].CreateReader());
                // Composite extruders pair with CompositeSettings, while the other branch pairs
                // plastic extruders with PlasticSettings.
                return new SEMModel(null, slot, extruder,material);
            }
            else
            {
                ExtruderPSettings extruder = serializer.Deserialize<ExtruderPSettings>(jObject["Extruder"].CreateReader());
                PlasticSettings material = serializer.Deserialize<PlasticSettings>(jObject["Material"].CreateReader());
                return new SEMModel(null, slot, extruder,material);
            }
        }
    }
}
