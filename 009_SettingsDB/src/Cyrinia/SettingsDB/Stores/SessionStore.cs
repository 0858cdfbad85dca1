/*
 * Keeps one stored session settings record in memory and writes it back whenever it changes. The
 * constructor loads the first stored record, or seeds the store with a factory-made one when none
 * exists. It then subscribes to the record's change events, so each property change sends the
 * whole record back through the adapter.
 */
using System.Linq;
using Cyrinia.SettingsDB.Settings;
using System.ComponentModel;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.LM.Enums;


namespace Cyrinia.SettingsDB.Stores
{
    public class SessionStore : ISessionStore
    {
        #region PROPERTIES

        public SessionSettings Session { get; private set; }

        #endregion

        #region FIELDS

        private readonly IDataBaseAdapter<SessionSettings> _adapter;
        private readonly SessionSettingsFactory _sessionSettingsFactory;

        #endregion

        #region CONSTRUCTOR

        public SessionStore(IDataBaseAdapter<SessionSettings> adapter, SessionSettingsFactory sessionSettingsFactory)
        {
            _adapter = adapter;
            _sessionSettingsFactory = sessionSettingsFactory;
            Session = _adapter.GetAll().FirstOrDefault();
            if (Session is null)
            {
                var settings = sessionSettingsFactory.CreateSettings(false);
                _adapter.AddToDb(settings);
                // Reads the record back from the adapter rather than keeping the factory object,
                // so Session is whatever instance the store returns.
                Session = _adapter.GetAll().FirstOrDefault();
            }

            Session.PropertyChanged += Session_PropertyChanged;
        }

        #endregion

        #region METHODS

        public void Update()
        {
            _adapter.Update(Session);
        }

        private void Session_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every single property change persists the full record, so several changes in a row
            // mean several writes.
            Update();
        }

        #endregion
    }
}
