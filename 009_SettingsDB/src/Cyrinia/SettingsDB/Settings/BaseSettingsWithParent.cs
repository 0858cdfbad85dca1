/*
 * Base for settings records owned by a parent settings record; the link is the parent's GUID plus
 * a matching temp flag, and equality without the temp flag also compares that GUID.
 */
using Cyrinia.SettingsDB.Attributes;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Runtime.CompilerServices;

namespace Cyrinia.SettingsDB.Settings
{
    public abstract class BaseSettingsWithParent<TParent> : BaseSettings, IBaseSettingsWithParent where TParent : IBaseSettings
    {
        protected Guid _parentGuid;

        [JsonIgnore]
        public abstract Guid ParentGUID { get; set; }

        /// <summary>
        /// A parent and child with the same GUID still don't match if only one of them is
        /// temporary.
        /// </summary>
        public bool IsChildOf(TParent parent) => ParentGUID == parent.GUID && parent.IsTemp == IsTemp;

        public BaseSettingsWithParent(Guid parentGuid, bool isTemp) : base(isTemp)
        {
            // Assigns through the abstract property, so the derived class's setter decides where
            // the GUID is stored.
            ParentGUID = parentGuid;
        }

        public BaseSettingsWithParent(DataRow row) : base(row)
        {
        }

        public BaseSettingsWithParent(BaseSettingsWithParent<TParent> settings) : base(settings)
        {
        }

        public BaseSettingsWithParent()
        {
        }

        /// <summary>
        /// The cast runs only when the base check returns true, because &amp;&amp; short-circuits.
        /// </summary>
        public override bool EqualsWithoutTemp(object obj)
            => base.EqualsWithoutTemp(obj) && ((BaseSettingsWithParent<TParent>)obj).ParentGUID.Equals(this.ParentGUID);
    }
}
