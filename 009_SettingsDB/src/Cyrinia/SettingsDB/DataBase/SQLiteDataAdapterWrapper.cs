/*
 * Loads an SQLite query result into a DataTable and later writes the table's changes back through
 * the same adapter, so Fill must run before Update. Dispose releases only the adapter from the
 * latest Fill. Concurrency conflicts during Update go to the handler passed to the constructor
 * instead of being thrown.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;

namespace Cyrinia.SettingsDB.DataBase;

/// <inheritdoc/>
[ExcludeFromCodeCoverage]
public class SQLiteDataAdapterWrapper : ISQLiteDataAdapterWrapper
{
  /// <summary>
  /// Each Fill replaces this adapter and Update uses it; it is null until the first Fill.
  /// </summary>
  private SQLiteDataAdapter m_dataAdapter;
  private event EventHandler<Exception> dbUpdateFailEvent;

  /// <summary>
  /// Конструктор класса для создания адаптера.
  /// </summary>
  /// <param name="dbUpdateFail">Делегат для события обновление БД.</param>
  public SQLiteDataAdapterWrapper(EventHandler<Exception> dbUpdateFail)
  {
    dbUpdateFailEvent = dbUpdateFail;
  }

  /// <inheritdoc/>
  public void Fill(string connectionString, string query, DataTable dataTable)
  {
    m_dataAdapter = new SQLiteDataAdapter(query, connectionString);

    _ = m_dataAdapter.Fill(dataTable);

    using (SQLiteCommandBuilder builder = new(m_dataAdapter))
    {
      // The clones keep the insert, update and delete commands on the adapter after the builder is
      // disposed at the end of this block.
      m_dataAdapter.InsertCommand = (SQLiteCommand)builder.GetInsertCommand().Clone();
      m_dataAdapter.UpdateCommand = (SQLiteCommand)builder.GetUpdateCommand().Clone();
      m_dataAdapter.DeleteCommand = (SQLiteCommand)builder.GetDeleteCommand().Clone();
    }
  }

  /// <inheritdoc/>
  public void Update(DataTable dataTable)
  {
    try
    {
      _ = m_dataAdapter.Update(dataTable);
    }
    catch (DBConcurrencyException ex)
    {
      // Only concurrency conflicts are caught. With no handler they are dropped, and other
      // exceptions propagate.
      dbUpdateFailEvent?.Invoke(this, new DBConcurrencyException("Ошибка - Конфликт версий", ex));
    }
  }

  /// <summary>
  /// Освобождает все ресурсы, используемые текущим объектом
  /// </summary>
  public void Dispose()
  {
    m_dataAdapter?.Dispose();
  }
}
