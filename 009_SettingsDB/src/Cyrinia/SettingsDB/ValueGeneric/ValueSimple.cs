/*
 * Holds a setting value with a base and an optional override, and applies no bounds checking.
 */
using Newtonsoft.Json;

namespace Cyrinia.SettingsDB.ValueGeneric
{
    [JsonConverterAttribute(typeof(ValueSimpleJsonConverter<>))]
    public class ValueSimple<T> : Value<T>
    {
        #region CONSTRUCTOR

        public ValueSimple(T baseValue, object overrideValue)
        {
            BaseValue = baseValue;

            // Equals compares the base with the raw override object, so base 3 with override 3
            // stores null, while override 4 is kept.
            if (overrideValue is not null && !BaseValue.Equals(overrideValue))
                OverrideValue = overrideValue;
            else
                OverrideValue = null;
        }

        #endregion

        #region METHODS

        public override object Clone()
        {
            return new ValueSimple<T>(BaseValue, OverrideValue);
        }

        #endregion
    }
}
