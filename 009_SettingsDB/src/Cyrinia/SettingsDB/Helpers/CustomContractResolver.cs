/*
 * Builds JSON converters for closed generic types whose JsonConverter attribute names an open
 * generic converter; every other type falls back to the default resolution.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace Cyrinia.SettingsDB.Helpers
{
    public sealed class CustomContractResolver : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            TypeInfo typeInfo = objectType.GetTypeInfo();

            if (typeInfo.IsGenericType && !typeInfo.IsGenericTypeDefinition)
            {
                var attribute = typeInfo.GetCustomAttribute<JsonConverterAttribute>();
                if (attribute != null && attribute.ConverterType.GetTypeInfo().IsGenericTypeDefinition)
                {
                    // Closes the converter over the type's own arguments, so Box<int> tagged with
                    // BoxConverter<> gets a BoxConverter<int>.
                    return (JsonConverter)Activator.CreateInstance(attribute.ConverterType.MakeGenericType(typeInfo.GenericTypeArguments), attribute.ConverterParameters);
                }
            }

            return base.ResolveContractConverter(objectType);
        }
    }
}
