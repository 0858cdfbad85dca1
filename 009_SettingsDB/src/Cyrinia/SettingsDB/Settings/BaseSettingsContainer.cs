/*
 * Settings objects whose DataName-marked properties map to columns of a data row. The DataRow
 * constructor fills those properties from the row. The isTemp constructor gives the instance a new
 * GUID and, unless temporary, clears every mapped non-key property. FillFrom copies the
 * ForeignKey-marked properties from another instance, and the equality methods compare mapped
 * properties one by one. GUID and IsTemp raise PropertyChanged only when their value really
 * changes.
 */
using Cyrinia.SettingsDB.Attributes;
using Newtonsoft.Json;
using System;
using System.Data;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Cyrinia.SettingsDB.Settings
{
    public abstract class BaseSettingsContainer : IBaseSettings, INotifyPropertyChanged
    {
        private Guid _GUID;
        private bool _isTemp;

        /// <summary>
        /// GUID of the primary record
        /// </summary>
        [Key, DataName("GUID")]
        public Guid GUID
        {
            get => _GUID;
            protected set
            {
                // The early return keeps PropertyChanged from firing when an equal GUID is
                // assigned.
                if (_GUID == value) return;
                _GUID = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the guid of the primary record, use with caution because it will point to a different record
        /// </summary>
        /// <param name="guid">new guid value</param>
        public void SetGuid(Guid guid) => GUID = guid;

        /// <summary>
        /// Determines if this instance is the temporary copy of a properties set.
        /// Temporary copies may be a container of unsaved values.
        /// Temporary copies are never saved back to the database. 
        /// Changes to this instance will be treated indepedently from the original instance.
        /// </summary>
        [JsonIgnore]
        public bool IsTemp
        {
            get => _isTemp;
            set
            {
                if (_isTemp == value) return;
                _isTemp = value;
                OnPropertyChanged();
            }
        }

        public BaseSettingsContainer(bool isTemp)
        {
            IsTemp = isTemp;
            // Every instance built this way gets a fresh GUID, temporary or not.
            GUID = Guid.NewGuid();
            // Only non-temporary instances have their mapped values cleared here.
            if (!isTemp) SetDefaultValues();
        }

        protected BaseSettingsContainer()
        {
        }

        protected void SetDefaultValues()
        {
            var properties = GetType().GetProperties().Where(b => b.GetCustomAttributes(typeof(DataNameAttribute), true).Any()).ToList();
            foreach (var i in properties)
            {
                var name = (i.GetCustomAttribute(typeof(DataNameAttribute)) as DataNameAttribute)?.Value;
                var primaryKeyAttribute = i.GetCustomAttribute(typeof(KeyAttribute)) as KeyAttribute;
                // The key property is skipped so the GUID just assigned survives; every other
                // mapped property is set to null.
                if (name != null && primaryKeyAttribute == null)
                    i.SetValue(this, null);
            }
        }

        public BaseSettingsContainer(DataRow row)
        { Init(row); }

        private void Init(DataRow row)
        {
            var properties = GetType().GetProperties().Where(b => b.GetCustomAttributes(typeof(DataNameAttribute), true).Any()).ToList();

            foreach (var i in properties)
            {
                var name = (i.GetCustomAttribute(typeof(DataNameAttribute)) as DataNameAttribute)?.Value;
                if (name is not null)
                {
                    // A non-key property is cleared first, so a DBNull column leaves it null
                    // rather than keeping an earlier value.
                    if (i.GetCustomAttribute(typeof(KeyAttribute)) is null)
                    {
                        i.SetValue(this, null);
                    }
                    // The DataRow indexer throws if the row has no column with this name, so each
                    // mapped name must exist in the row.
                    if (row[name] != DBNull.Value)
                    {
                        // Guid columns go through ToString and Guid.Parse, so text that parses as
                        // a Guid is accepted as well as stored Guid values.
                        if (i.PropertyType == typeof(Guid) || (i.PropertyType == typeof(Guid?)))
                            i.SetValue(this, Guid.Parse(row[name].ToString()));
                        else
                            i.SetValue(this, row[name]);
                    }
                }
            }
        }

        public void FillFrom(IBaseSettings settings)
        {
            // Only ForeignKey-marked properties are copied. They are read with this type's
            // PropertyInfo, so the source must be of this type or derived from it.
            var properties = GetType().GetProperties().Where(b => b.GetCustomAttributes(typeof(ForeignKeyAttribute), true).Any()).ToList();

            foreach (var i in properties)
            {
                var val = i.GetValue(settings);
                i.SetValue(this, val);
            }

            // An empty property name tells listeners that all properties may have changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// The cast runs only after EqualsWithoutTemp returned true, which needs obj to have the
        /// same type, so it cannot fail there.
        /// </summary>
        public override bool Equals(object obj) => EqualsWithoutTemp(obj) && _isTemp == ((BaseSettingsContainer)obj)?.IsTemp;

        public virtual bool EqualsWithoutTemp(object obj)
        {
            if (obj == null) return false;
            // A reference comparison, so an instance always equals itself.
            if (this == obj) return true;
            if (obj.GetType() != GetType()) return false;

            var props = GetType().GetProperties().Where(b => b.GetCustomAttributes(typeof(DataNameAttribute), true).Any()).ToList();
            foreach (var i in props)
            {
                var name = (i.GetCustomAttribute(typeof(DataNameAttribute)) as DataNameAttribute)?.Value;
                if (name is not null)
                {
                    var val1 = i.GetValue(this);
                    var val2 = i.GetValue(obj);

                    if (i.GetCustomAttribute(typeof(KeyAttribute)) is not null)
                    {
                        // The key property is compared as a Guid, and a different key ends the
                        // comparison at once.
                        if ((Guid)val1 == (Guid)val2) continue;
                        return false;
                    }

                    if (i.GetCustomAttribute(typeof(ForeignKeyAttribute)) is not null)
                    {
                        if (val1 is null && val2 is null)
                        {
                            continue;
                        }

                        // Two foreign keys match only if both are null or both hold the same Guid;
                        // one null and one set falls through to false.
                        if (val1 is not null && val2 is not null && ((Guid?)val1).Value == ((Guid?)val2).Value)
                        {
                            continue;
                        }

                        return false;
                    }

                    // The static object.Equals treats two nulls as equal and otherwise uses the
                    // values' own Equals.
                    if (Equals(val1, val2)) continue;
                    return false;
                }
            }
            return true;
        }

        public void SyncEdition() { }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the IsTemp setter raises the
        /// event with "IsTemp".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string caller = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));

    }
}
