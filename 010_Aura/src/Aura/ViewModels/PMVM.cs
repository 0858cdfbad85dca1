using System;
using System.ComponentModel;
using Cyrinia.SettingsDB.Settings;

namespace Aura.ViewModels
{
    /// <summary>
    /// A material in a profile's list of available materials: whether the profile allows it (a profile-material pair exists).
    /// </summary>
    public class PMVM : INotifyPropertyChanged, IComparable<PMVM>
    {
        private bool _isAvailable;

        public IMaterial Material { get; private set; }

        public bool IsPlastic => Material is PlasticSettings;

        public string Name => Material.Name.Total;

        /// <summary>Set by the user: the profile's editor adds or removes the pair.</summary>
        public bool IsAvailable
        {
            get => _isAvailable;
            set
            {
                if (_isAvailable == value)
                {
                    return;
                }

                _isAvailable = value;
                OnPropertyChanged(nameof(IsAvailable));
                IsAvailableChanged?.Invoke(this, value);
            }
        }

        public event EventHandler<bool> IsAvailableChanged;

        public PMVM(bool isAvailable, IMaterial material)
        {
            _isAvailable = isAvailable;
            Material = material;
        }

        public void SetMaterial(IMaterial material)
        {
            Material = material;
            OnPropertyChanged(nameof(Material));
            OnPropertyChanged(nameof(Name));
        }

        /// <summary>Plastics before composites, then by name.</summary>
        public int CompareTo(PMVM other)
        {
            if (other is null)
            {
                return -1;
            }

            int kind = other.IsPlastic.CompareTo(IsPlastic);
            return kind != 0 ? kind : string.Compare(Name, other.Name, StringComparison.CurrentCulture);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
