using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
    /// <summary>
    /// A memento that stores infill configurations.
    /// </summary>
    public sealed class ExtruderPMaterial : INotifyPropertyChanged
    {
        private int index;
        private MaterialPMemento material;

        /// <summary>
        /// Index of the extrusion profile to be used in the infill.
        /// </summary>
        [JsonProperty]
        [ExcludeFromCodeCoverage(Justification = "Not used yet.")]
        public int Index
        {
            get => index;
            set
            {
                // Skips the event when the value is unchanged.
                if (index == value)
                {
                    return;
                }

                index = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Profile to be used for the infill extrusion settings.
        /// </summary>
        [JsonProperty]
        public MaterialPMemento Material
        {
            get => material;
            set
            {
                // Null is ignored, keeping the previous profile.
                if (value is null)
                {
                    return;
                }

                // Unhook the old profile before replacing it so it no longer forwards changes and
                // the same instance is never subscribed twice.
                if (material is not null)
                {
                    material.PropertyChanged -= Profile_PropertyChanged;
                }

                material = value;

                // Inner changes surface as a change of Material, so listeners need only watch this
                // one name. Assigning the same instance re-subscribes once and still raises the
                // event.
                material.PropertyChanged += Profile_PropertyChanged;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the <see cref="Material"/> component.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        [ExcludeFromCodeCoverage(Justification = "Plumbing.")]
        private void Profile_PropertyChanged(object sender, PropertyChangedEventArgs e)
            => OnPropertyChanged(nameof(Material));

        /// <summary>
        /// Event raised when a property of the settings changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the changd property.</param>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
