/*
 * Writes a ValueSimple<T> to JSON as its Total alone and rebuilds one from a single T.
 */
using System;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;

internal class ValueSimpleJsonConverter<T> : JsonConverter<ValueSimple<T>>
{
    public override void WriteJson(JsonWriter writer, ValueSimple<T> value,JsonSerializer serializer)
    {
        serializer.Serialize(writer, value.Total);
    }

    public override ValueSimple<T> ReadJson(JsonReader reader, Type objectType, ValueSimple<T> existingValue, bool hasExistingValue, 
        JsonSerializer serializer)
    {
        T total = serializer.Deserialize<T>(reader);
        // Only Total is written, so both constructor arguments are filled with the one value read
        // back.
        return new ValueSimple<T>(total, total);
    }
}
