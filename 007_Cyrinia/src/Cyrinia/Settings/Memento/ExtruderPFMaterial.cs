using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Cyrinia.Settings.Memento
{
    /// <summary>
    /// A memento that stores solid fill configurations.
    /// </summary>
    public sealed class ExtruderPFMaterial : INotifyPropertyChanged
    {
        private int index;
        private MaterialPMemento materialP;
        private MaterialFMemento materialF;

        /// <summary>
        /// Index of the solid extrusion profile to be used.
        /// </summary>
        [JsonProperty]
        [ExcludeFromCodeCoverage(Justification = "Not used yet.")]
        public int Index
        {
            get => index;
            set
            {
                // Assigning the current value raises no event, so listeners only hear of real
                // changes.
                if (index == value)
                {
                    return;
                }

                index = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Profile to be used for the solid infill extrusion settings.
        /// </summary>
        [JsonProperty]
        [ExcludeFromCodeCoverage(Justification = "Not used yet.")]
        public MaterialPMemento MaterialP
        {
            get => materialP;
            set
            {
                // A null value is ignored and the previous profile stays in place, so once set the
                // field is never cleared.
                if (value is null)
                {
                    return;
                }

                // Detach from the old profile first; otherwise its later changes would still be
                // reported here, and reassigning the same instance would subscribe it twice.
                if (materialP is not null)
                {
                    materialP.PropertyChanged -= MaterialP_PropertyChanged;
                }

                materialP = value;

                // Subscribed after the field is set, so the handler always tracks the current
                // profile. Reassigning the same instance still raises the event.
                materialP.PropertyChanged += MaterialP_PropertyChanged;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the <see cref="MaterialP"/> component.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        [ExcludeFromCodeCoverage(Justification = "Plumbing.")]
        private void MaterialP_PropertyChanged(object sender, PropertyChangedEventArgs e)
            => OnPropertyChanged(nameof(MaterialP));

        /// <summary>
        /// Profile to be used for the solid infill extrusion settings.
        /// </summary>
        [JsonProperty]
        public MaterialFMemento MaterialF
        {
            get => materialF;
            set
            {
                if (value is null)
                {
                    return;
                }

                // Same detach-before-replace rule as for MaterialP.
                if (materialF is not null)
                {
                    materialF.PropertyChanged -= MaterialF_PropertyChanged;
                }

                materialF = value;

                // Changes inside the profile are forwarded as a change of MaterialF itself, not
                // under the inner property's name.
                materialF.PropertyChanged += MaterialF_PropertyChanged;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the <see cref="MaterialF"/> component.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        [ExcludeFromCodeCoverage(Justification = "Plumbing.")]
        private void MaterialF_PropertyChanged(object sender, PropertyChangedEventArgs e)
            => OnPropertyChanged(nameof(MaterialF));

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
