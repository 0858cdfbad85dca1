/*
 * Holds a setting value that carries a minimum, maximum and default alongside its base and
 * override values. The public constructor records the bounds first. It then passes the base and
 * any override through PropertyParserHelper.CheckValue against those bounds, and keeps the
 * override only when it differs from the base; Clone rebuilds through that same path.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Cyrinia.SettingsDB.Helpers;
using Cyrinia.SettingsDB.Properties;

namespace Cyrinia.SettingsDB.ValueGeneric
{
    [JsonConverter(typeof(ValueMaxMinJsonConverter<>))]
    public class ValueMaxMin<T> : Value<T>
    {
        #region FIELDS

        private T _defaultValue;
        private T _minValue;
        private T _maxValue;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The bounds and default are left out of JSON, so an instance built by the JSON
        /// constructor keeps them at default(T).
        /// </summary>
        [JsonIgnore()]
        public T DefaultValue
        {
            get => _defaultValue;
            protected set => _defaultValue = value;
        }

        [JsonIgnore()]
        public T MinValue
        {
            get => _minValue;
            protected set => _minValue = value;
        }

        [JsonIgnore()]
        public T MaxValue
        {
            get => _maxValue;
            protected set => _maxValue = value;
        }

        #endregion

        #region CONSTRUCTOR

        public ValueMaxMin(T baseValue, object overrideValue, T maxValue, T minValue, T defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            DefaultValue = defaultValue;
            baseValue = (T)PropertyParserHelper.CheckValue(baseValue, minValue, maxValue, defaultValue);
            BaseValue = baseValue;
            if (overrideValue is not null)
                overrideValue = (T)PropertyParserHelper.CheckValue(overrideValue, minValue, maxValue, defaultValue);
            // An override equal to the checked base is dropped; for example, base 5 with override
            // 5 leaves OverrideValue null.
            if (overrideValue is not null && !BaseValue.Equals(overrideValue))
                OverrideValue = overrideValue;
            else
                OverrideValue = null;
        }

        [JsonConstructor()]
        protected ValueMaxMin(T total)
        {
            BaseValue = total;
            Total = total;
        }

        #endregion

        #region METHODS

        public override object Clone()
        {
            // The arguments follow the constructor's order, with maximum before minimum.
            return new ValueMaxMin<T>(BaseValue, OverrideValue, MaxValue, MinValue, DefaultValue);
        }

        #endregion
    }
}
