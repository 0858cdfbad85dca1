/*
 * Serializes a ValueMaxMin<T> as its Total alone and reads a single T back into a new
 * ValueMaxMin<T>.
 */
using System;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json;

internal class ValueMaxMinJsonConverter<T> : JsonConverter<ValueMaxMin<T>> where T : IComparable
{
    public override void WriteJson(JsonWriter writer, ValueMaxMin<T> value,JsonSerializer serializer)
    {
        serializer.Serialize(writer, value.Total);
    }

    public override ValueMaxMin<T> ReadJson(JsonReader reader, Type objectType, ValueMaxMin<T> existingValue, bool hasExistingValue,
        JsonSerializer serializer)
    {
        T total = serializer.Deserialize<T>(reader);
        // The JSON holds only the Total, so all five constructor arguments receive that same read
        // value.
        return new ValueMaxMin<T>(total, total, total, total, total);
    }
}
