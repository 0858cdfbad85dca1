/*
 * Holds the single expand-thin-walls inset choice as a serializable, change-notifying snapshot.
 * Json.NET reads and writes the nullable ExpandThinWalls. Its setter turns null into the
 * SInset.Default value and stores the result in TrueExpandThinWalls. Both value-taking
 * constructors and SetDefault assign through that setter, and equality compares only the stored
 * bool.
 */
using Cyrinia.Settings.ValidValues;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cyrinia.Settings.Session;


namespace Cyrinia.Settings.Memento
{
    public class InsetSettingsMemento: IInsetSettingsMemento, INotifyPropertyChanged
    {
        #region prop
        /// <summary>
        /// The resolved non-null value; it is kept out of JSON so that only the nullable form is
        /// serialized.
        /// </summary>
        [JsonIgnore]
        public bool TrueExpandThinWalls { get; private set; }
        [JsonProperty]
        public bool? ExpandThinWalls
        {
            get => TrueExpandThinWalls;
            set
            {
                // A null value never equals the stored bool, so null always falls through and is
                // replaced by the default. For example, with false stored and a default of true,
                // setting null stores true and raises one event.
                if (TrueExpandThinWalls == value) return;
                TrueExpandThinWalls = value ?? SInset.Default.ExpandThinWalls;
                OnPropertyChanged();
            }
        }
        #endregion
        
        #region ctor
        public InsetSettingsMemento() { }
        public InsetSettingsMemento(IInsetSettingsMemento iis)
        {
            ExpandThinWalls = iis.ExpandThinWalls;
        }
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [JsonConstructor]
        public InsetSettingsMemento(bool? expandThinWalls)
        {
            ExpandThinWalls = expandThinWalls;
        }

        public void SetDefault()
        {
            ExpandThinWalls = SInset.Default.ExpandThinWalls;
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setter reports
        /// ExpandThinWalls rather than TrueExpandThinWalls.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region eq
        protected bool Equals(InsetSettingsMemento other)
        {
            return TrueExpandThinWalls == other.TrueExpandThinWalls;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((InsetSettingsMemento) obj);
        }

        #endregion
    }
}
