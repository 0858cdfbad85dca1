using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Settings;

namespace Cyrinia.SettingsDB.DataBase;

/// <summary>
/// Members are virtual so a derived class can replace each static InitialDataBase call instead of
/// reaching it directly.
/// </summary>
public class InitialDataBaseWrapper
{
  /// <summary>
  /// Получить версию по пути
  /// </summary>
  /// <param name="path">Путь до файла</param>
  /// <returns>Версия</returns>
  public virtual int GetVersion(string path)
  {
    return InitialDataBase.GetVersion(path);
  }

  /// <summary>
  /// Проверка на возможность авто-конвертации
  /// </summary>
  /// <param name="path">Путь до файла</param>
  /// <returns>Возможность авто-конвертации</returns>
  public virtual bool CheckMigration(string path)
  {
    // The second argument is always 0 here, so callers cannot choose it.
    return InitialDataBase.CheckMigration(path, 0);
  }

  /// <summary>
  /// Создание БД для экспорта настроек
  /// </summary>
  /// <param name="path">Путь до файла</param>
  public virtual void CreateExportDB<T>(string path) where T : IBaseSettings
  {
    InitialDataBase.CreateExportDB<T>(path);
  }
}
