/*
 * Describes a slot's settings as edition-tagged metadata: each setting records the edition it
 * belongs to and a default value, and bounded settings also record a minimum and maximum.
 * SlotLimits holds one such record for the slot index and one for the slot type, and either can be
 * swapped whole through its setter.
 */
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Models.Limits
{
    public class SlotLimits
    {
        private ValueInfoLimit<int> _index = new(Edition.NONE, 0, 0, 256);
        /// <summary>
        /// The type has no range, so it uses ValueInfo rather than ValueInfoLimit.
        /// </summary>
        private ValueInfo<SlotType> _type = new(Edition.OPEN, SlotType.Plastic);
        
        public ValueInfoLimit<int> Index
        {
            get => _index;
            set => _index = value;
        }

        public ValueInfo<SlotType> Type
        {
            get => _type;
            set => _type = value;
        }
    }

    public class Editioned
    {
        private readonly Edition _edition;
        public Edition Edition => _edition;

        public Editioned(Edition edition)
        {
            _edition = edition;
        }
    }

    public class ValueInfo<T> : Editioned
    {
        private readonly T _defaultValue;

        public T DefaultValue => _defaultValue;

        public ValueInfo(Edition edition, T defaultValue) : base(edition)
        {
            _defaultValue = defaultValue;
        }
    }
    
    public class ValueInfoLimit<T> : ValueInfo<T>
    {
        private readonly T _min;
        private readonly T _max;
        
        public T Min => _min;
        public T Max => _max;
        
        /// <summary>
        /// Min and Max are stored exactly as given; nothing here compares them with each other or
        /// with the default.
        /// </summary>
        public ValueInfoLimit(Edition edition, T defaultValue, T min, T max)
            : base(edition, defaultValue)
        {
            _min = min;
            _max = max;
        }
    }
}
