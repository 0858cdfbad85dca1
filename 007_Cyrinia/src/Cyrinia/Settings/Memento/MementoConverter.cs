using System;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento;

/// <summary>
/// Reads a memento that a settings file stores under its interface type (a profile's layup rule,
/// a session's printer, a printer's extruders) as the memento class <typeparamref name="T"/>.
/// Writing is left to the serializer, which writes the object it finds.
/// </summary>
public sealed class MementoConverter<T> : JsonConverter where T : class
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => objectType.IsAssignableFrom(typeof(T));

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        return serializer.Deserialize<T>(reader);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        => throw new NotSupportedException();
}
