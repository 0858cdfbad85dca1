using System.Data;

namespace Cyrinia.SettingsDB.DataBase
{
    public interface ISQLiteDataAdapterWrapper
    {
        void Fill(string connectionString, string query, DataTable dataTable);
        void Update(DataTable dataTable);
        void Dispose();
    }
}
