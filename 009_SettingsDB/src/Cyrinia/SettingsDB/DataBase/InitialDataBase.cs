using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Migration;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.ProjectSettings;
using Cyrinia.SettingsDB.ValueGeneric;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Cyrinia.SettingsDB.DataBase
{
    //Обращаться к методам только через Dispatcher.Invoke, чтобы потоки не конфликтовали
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static class InitialDataBase
    {
        /// <summary>
        /// Метод, проверяющий, существует ли таблица.
        /// В случае исключения возвращает false.
        /// </summary>
        /// <param name="tableName">На какую таблицу провести проверку</param>
        /// <param name="connectionString">Строка с путем к базе</param>
        /// <returns></returns>
        public static bool CheckExistTable(string tableName, string connectionString)
        {
            bool result = false;

            //путь к бд    
            try
            {
                //обращение к бд
                using (SQLiteConnection con = new SQLiteConnection(connectionString))
                {
                    //открыть соединение sql
                    con.Open();
                    //комадна
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        //запросик
                        command.CommandText = "select name from sqlite_master WHERE name = @name";
                        // The name is passed as a parameter, so quotes in it cannot change the
                        // query. sqlite_master also lists indexes, views and triggers, so any of
                        // them with this name also counts as existing.
                        command.Parameters.AddWithValue("@name", tableName);
                        //читатель
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {                            
                            //считать
                            reader.Read();
                            //сравнение
                            result = reader["name"].Equals(tableName);
                            //закрыть
                            reader.Close();
                        }
                    }
                    //закрыть соединение
                    con.Close();
                }



            }
            catch (Exception ex)
            {
                // A failure at any step, such as opening the file, reports false rather than
                // throwing.
                result = false;
            }
            return result;

        }
        /// <summary>
        /// Получение номера версии структуры базы данных
        /// </summary>
        /// <param name="path">Путь к бд</param>
        /// <returns>Номер версии, если не получилось, то -1</returns>
        public static int GetVersion(string path) {
            // This value is overwritten on success; every failure path returns -1 instead.
            int result = 1;
            SQLiteConnection con = null;
            SQLiteDataReader reader = null;
            string pathConnection = "Data Source = " + path + "; Version=3;";
            try
            {
                // The file is checked before opening because opening a SQLite connection on a
                // missing path creates an empty database file. A missing file returns -1 without
                // touching the disk.
                if (File.Exists(path))
                {
                    con = new SQLiteConnection(pathConnection);
                }
                else { return -1; }
                // SQLite column names are case-insensitive, so "version" here matches the
                // "Version" column that SetVersion creates. Only the first row read is used.
                using (con)
                {
                    //открыть соединение sql
                    con.Open();
                    //комадна
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        //запросик
                        command.CommandText = "SELECT version FROM DataBaseStructureVersion";
                        //читатель
                        using (reader = command.ExecuteReader())
                        {

                            //считать
                            reader.Read();
                            //сравнение
                            result = int.Parse(reader["version"].ToString());
                            //закрыть
                            reader.Close();
                        }

                    }
                    //закрыть соединение
                    con.Close();
                }
            }            
            catch (Exception ex)
            {
                // Any failure yields -1, including a missing DataBaseStructureVersion table or a
                // non-numeric value.
                return -1;
               
            }
            return result;
        }
        /// <summary>
        /// Проверка, нужна ли миграция
        /// </summary>
        /// <param name="path">Путь к проверяемой базе данных</param>
        /// <param name="versionAura">Основная версия программы</param>
        /// <returns>Нужна ли миграция</returns>
        public static bool CheckMigration(string path, int versionAura = 0) {
            // A missing file gives false, so InitDataBase goes on to create a new database.
            if(File.Exists(path)) {
                //путь к бд    
                //обращение к бд
                using (SQLiteConnection con = new SQLiteConnection("Data Source = "+ path + "; Version=3;"))
                {
                    //открыть соединение sql
                    con.Open();
                    //комадна
                    using (SQLiteCommand command = con.CreateCommand())
                    {
                        // GetVersion opens a second connection to the same file while this one is
                        // open. If it cannot read the version, it hands on -1.
                        int version = GetVersion(path);
                        // versionAura defaults to 0 when the caller passes none.
                        return Migration.Migration.CheckMigration(command, version, versionAura);
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Метод начального создания пустой базы данных по указанному пути или с использованием стандартного пути.
        /// Используется всегда при запуске программы.
        /// </summary>
        public static void InitDataBase()
        {
            // The database lives under the machine-wide application data folder, shared by all
            // users. When CheckMigration returns true, the existing file is kept as it is and
            // nothing below runs.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Global.BelmetoFolder, Global.AuraFolder, Global.DatabaseUser);
            string backupFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Global.BelmetoFolder, Global.AuraFolder, Global.DatabaseBackupsFolder);
            //путь к бд    
            if (CheckMigration(path))
                return;
            //Создание папки
            if (!Directory.Exists(backupFolderPath))
                Directory.CreateDirectory(backupFolderPath);
            //Если файл существует, то
            if (System.IO.File.Exists(path))
            { 
                //Копирование файла в резервную папку с добавленным расширением даты
                string pathForBackUp = CreatePathWithTime(backupFolderPath,path);
                // The copy has to happen before CreateFile below, which replaces the existing file
                // with an empty one. Whenever CheckMigration returns false and the file exists,
                // the old contents survive only in this backup. File.Copy does not overwrite, so
                // the Guid in the backup name is what keeps each copy distinct.
                System.IO.File.Copy(path, pathForBackUp);
            }
            //Создание базы данных, если предыдущая удалена или если она вообще не создавалась.
            SQLiteConnection.CreateFile(path);
            //Создание таблиц в базе данных
            CreateDataBaseTables("Data Source = " + path + "; Version=3;");
            
        }
        /// <summary>
        /// Метод, создания всех таблиц базы данных
        /// </summary>
        /// <param name="connectionString">путь к бд</param>
        private static void CreateDataBaseTables(string connectionString) {
            //обращение к бд
            using (SQLiteConnection con = new SQLiteConnection(connectionString))
            {
                //открыть соединение sql
                con.Open();
                //комадна
                using (SQLiteCommand command = con.CreateCommand())
                {
                    //вызов создания таблиц
                    CreateTables(command);
                }
                //закрыть соединение
                con.Close();
            }
        }
        private static string CreatePathWithTime(string folderPath, string path) { 
              // путь
                string pathForBackUp = "";
                // Текущее время
                DateTime time = DateTime.Now;
                //время
                string timeString = time.ToString("dd-MM-yyyy-hh.mm.ss");
                // "hh" is the 12-hour clock with no AM/PM marker, so 02:07:09 and 14:07:09 both
                // give "02.07.09". The Guid, not the timestamp, keeps names unique. The version
                // part is read from the file being backed up and is -1 if it cannot be read.
                pathForBackUp = Path.Combine(folderPath, Global.UserSettingsName + timeString + "_" + GetVersion(path) + "_" + Guid.NewGuid().ToString() + Global.FileSettingsExtension);
                return pathForBackUp;
        }
        public static void CreateExportDB<T>(string path) where T : IBaseSettings
        {
            if (File.Exists(path))
            {
                // An existing export file is deleted, so the export always starts from an empty
                // database.
                File.Delete(path);
            }
            //Создание базы данных, если предыдущая удалена или если она вообще не создавалась.
            SQLiteConnection.CreateFile(path);

            //путь к бд
            string connectionString = "Data Source = " + path + "; Version=3;";

            //обращение к бд
            using (SQLiteConnection con = new SQLiteConnection(connectionString))
            {
                //открыть соединение sql
                con.Open();
                //комадна
                using (SQLiteCommand command = con.CreateCommand())
                {

                    //вызов создания таблиц
                    CreateExportTables(command, typeof(T));
                }
                //закрыть соединение
                con.Close();
            }


        }
        /// <summary>
        /// This creates only the tables the exported type needs. PrinterSettings gets printer, both
        /// extruders, slots and slot links. CompositeSettings or PlasticSettings get their one
        /// table. ProfileSettings gets composite, plastic, profile and PM. SessionSettings gets all
        /// of these plus session, layup, mask and project tables. Any other type gets only the
        /// version table.
        /// </summary>
        public static void CreateExportTables(SQLiteCommand command, Type type)
        {
            StringBuilder errors;
            using (SQLiteTransaction transaction = command.Connection.BeginTransaction())
            {

                command.Transaction = transaction;
                try
                {
                    //=======================================================================

                    if (type == typeof(PrinterSettings) || type == typeof(SessionSettings))
                    {
                        command.CommandText = CreateTable(typeof(PrinterSettings));
                        command.ExecuteNonQuery();
                        command.CommandText = CreateTable(typeof(ExtruderPSettings));
                        command.ExecuteNonQuery();
                        command.CommandText = CreateTable(typeof(ExtruderCSettings));
                        command.ExecuteNonQuery();
                        command.CommandText = CreateTable(typeof(SlotSettings));
                        command.ExecuteNonQuery();
                        // This is skipped for SessionSettings because the session block below
                        // creates the same table; CREATE TABLE IF NOT EXISTS would tolerate the
                        // repeat anyway.
                        if (type != typeof(SessionSettings))
                        {
                            command.CommandText = CreateTable(typeof(SlotExtruderMaterialSetting));
                            command.ExecuteNonQuery();

                        }
                    }
                    //==============================================================================
                    //проверка на типы для таблицы КОМПОЗИТА
                    if (type == typeof(CompositeSettings) || type == typeof(SessionSettings) || type == typeof(Cyrinia.SettingsDB.Settings.Profile.ProfileSettings))
                    {
                        //Создание команд в базе данных для композита
                        command.CommandText = CreateTable(typeof(CompositeSettings));
                        command.ExecuteNonQuery();
                    }

                    //==============================================================================
                    //проверка на типы для таблиц плстика
                    if (type == typeof(PlasticSettings) || type == typeof(SessionSettings) || type == typeof(Cyrinia.SettingsDB.Settings.Profile.ProfileSettings))
                    {
                        command.CommandText = CreateTable(typeof(PlasticSettings));
                        command.ExecuteNonQuery();
                    }
                    //==============================================================================
                    if (type == typeof(Cyrinia.SettingsDB.Settings.Profile.ProfileSettings) || type == typeof(SessionSettings))
                    {
                        //Создание команд в базе данных для профиля
                        command.CommandText = CreateTable(typeof(Cyrinia.SettingsDB.Settings.Profile.ProfileSettings));
                        command.ExecuteNonQuery();
                        //Создание команд в базе данных для PM-а
                        command.CommandText = CreateTable(typeof(PMSettings));
                        command.ExecuteNonQuery();
                    }//==============================================================================

                    if (type == typeof(SessionSettings))
                    {

                        //Создание команд в базе данных для соединения слотов(сессии)
                        command.CommandText = CreateTable(typeof(SlotExtruderMaterialSetting));
                        command.ExecuteNonQuery();
                        //Создание команд в базе данных для сессии
                        command.CommandText = CreateTable(typeof(SessionSettings));
                        command.ExecuteNonQuery();
                        //Создание команд в базе данных для объекта 
                        command.CommandText = CreateTable(typeof(EntityWithLayupData));
                        command.ExecuteNonQuery();
                        //Создание команд в базе данных для правил
                        command.CommandText = CreateTable(typeof(LayupRule));
                        command.ExecuteNonQuery();
                        //Создание команд в базе данных для масок
                        command.CommandText = CreateTable(typeof(MaskRule));
                        command.ExecuteNonQuery();
                        //Создание команд в базе данных для проекта
                        command.CommandText = CreateTable(typeof(ProjectInfo));
                        command.ExecuteNonQuery();

                    }

                    // The version is written inside the same transaction, so the version row
                    // exists only if every table was created.
                    SetVersion(command);


                    //Если всё ок, то подтверждение изменений
                    transaction.Commit();

                }
                catch (Exception ex)
                {

                    // The transaction is rolled back before rethrowing, so the export file keeps
                    // no partial set of tables. The new Exception carries only the message and
                    // stack trace text, not the original exception type.
                    transaction.Rollback();
                    //если не заработало, то выложение причины
                    errors = new StringBuilder();
                    errors.Append("Database creation error!\n");
                    errors.AppendLine(ex.Message);
                    errors.AppendLine(ex.StackTrace);

                    //выдача ошибки
                    throw new Exception(errors.ToString());
                }
            }
        }
        /// <summary>
        /// Записать в базу версию
        /// </summary>
        /// <param name="command">команда записи</param>
        public static void SetVersion(SQLiteCommand command) {
            // The table is created only if needed, but every call inserts another row. Calling
            // this twice on one file leaves two version rows, and GetVersion reads only whichever
            // row comes back first.
            command.CommandText = "CREATE TABLE IF NOT EXISTS DataBaseStructureVersion (Version INTEGER NOT NULL)";
            command.ExecuteNonQuery();
            // int.Parse throws if AuraCurrentDbVersion is not an integer string. Callers run this
            // inside their transaction, so that failure also rolls back the tables.
            command.CommandText = "INSERT INTO DataBaseStructureVersion (Version) VALUES (" + int.Parse(Global.AuraCurrentDbVersion) + ")";
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Метод, создания всех таблиц  с информацией
        /// </summary>
        /// <param name="command">Команда</param>
        public static void CreateTables(SQLiteCommand command)
        {
            //Создание транзакции для создания базы
            try
            {
                // All tables and the version row are created in one transaction, so a failure
                // leaves the freshly created file without any of them.
                using (SQLiteTransaction transaction = command.Connection.BeginTransaction())
                {
                    command.Transaction = transaction;
                    //=======================================================================


                    //Создание команд в базе данных для принтера
                    command.CommandText = CreateTable(typeof(PrinterSettings));
                    //Записыватель, записывающий в базу комманду команду
                    command.ExecuteNonQuery();
                    command.CommandText = CreateTable(typeof(ExtruderPSettings));
                    command.ExecuteNonQuery();
                    //Создание команд в базе данных для композита
                    command.CommandText = CreateTable(typeof(ExtruderCSettings));
                    command.ExecuteNonQuery();
                    //Создание команд в базе данных для соединения принтера
                    command.CommandText = CreateTable(typeof(SlotSettings));
                    command.ExecuteNonQuery();

                    //==============================================================================

                    command.CommandText = CreateTable(typeof(Cyrinia.SettingsDB.Settings.Profile.ProfileSettings));
                    command.ExecuteNonQuery();

                    //==============================================================================

                    command.CommandText = CreateTable(typeof(CompositeSettings));
                    command.ExecuteNonQuery();

                    //==============================================================================

                    command.CommandText = CreateTable(typeof(PlasticSettings));
                    command.ExecuteNonQuery();

                    //==============================================================================

                    //Создание команд в базе данных для соединения слотов(принтера+композита+пласитка)
                    command.CommandText = CreateTable(typeof(SlotExtruderMaterialSetting));
                    command.ExecuteNonQuery();


                    command.CommandText = CreateTable(typeof(PMSettings));
                    command.ExecuteNonQuery();


                    command.CommandText = CreateTable(typeof(SessionSettings));
                    command.ExecuteNonQuery();

                    //==============================================================================

                    command.CommandText = CreateTable(typeof(RecentProject));
                    // RecentProject exists only in the user database; CreateExportTables never
                    // creates it.
                    command.ExecuteNonQuery();

                    //==============================================================================

                    SetVersion(command);
                   

                    //Если всё ок, то подтверждение изменений
                    transaction.Commit();

                }
            }
            catch (Exception ex)
            {
                // CommandText still holds the last statement assigned, which is the failing one
                // when ExecuteNonQuery threw. The original exception's message is not passed on.
                // Leaving the using block without Commit rolls the transaction back.
                string com = command.CommandText.ToString();
                throw new Exception("Database creation error!\n" + com + "\n");
            }
        }
        /// <summary>
        /// Метод, создающий текст для создания таблицы
        /// </summary>
        /// <param name="type">Тип</param>
        /// <param name="tempTable">Временная ли таблица</param>
        /// <returns>Команду для создания таблицы</returns>
        public static string CreateTable(Type type, bool tempTable = false)
        {
            //определение таблицы по аттрибуту
            StringBuilder errors;
            string name="";
            try
            {
                // Columns follow the order in which reflection returns the properties.
                List<PropertyInfo> prop = type.GetProperties().ToList();
                //комманда
                string com = "CREATE TABLE IF NOT EXISTS \"" + (((TableNameAttribute)type.GetCustomAttribute(typeof(TableNameAttribute)))?.ValueName + (tempTable ? "Temp": "")) + "\"(";
                // Foreign key clauses are collected separately and appended after every column,
                // since SQLite accepts table constraints only after the column definitions.
                string foreignKeys = "";
                //получния аттрибута 
                foreach (var property in prop)
                {
                    
                    // Properties without DataNameAttribute get no column at all.
                    var nameObj = ((DataNameAttribute)property.GetCustomAttribute(typeof(DataNameAttribute)))?.Value;
                    // The name is kept outside the loop so the error message names the column
                    // being processed when its type is rejected.
                    name = nameObj;
                    var overName = ((DataNameOverAttribute)property.GetCustomAttribute(typeof(DataNameOverAttribute)))?.Value;
                    var typeofProperty = property.PropertyType;

                    

                    //если не null, то 
                    if (nameObj != null)
                    {
                        var key = (System.ComponentModel.DataAnnotations.KeyAttribute)property.GetCustomAttribute(typeof(System.ComponentModel.DataAnnotations.KeyAttribute));
                        var foreignKey = ((System.ComponentModel.DataAnnotations.Schema.ForeignKeyAttribute)property.GetCustomAttribute(typeof(System.ComponentModel.DataAnnotations.Schema.ForeignKeyAttribute)))?.Name;
                        //Создание строки
                        com += GetRowQuery(nameObj, overName, typeofProperty, key);
                        if (foreignKey != null)
                            foreignKeys += GetForeignKeyQuery(nameObj, foreignKey);
                    }

                }

                // This strips the comma after the last foreign key clause. When there are none,
                // the trim below removes the comma after the last column instead.
                foreignKeys = foreignKeys.Trim(' ', ',');
                com += foreignKeys;
                //обрезка ненужных элементов
                com = com.Trim(' ', ',');
                // Suppose the type has TableName "T" and properties with DataName Id (key, Guid),
                // Name (string) and PrinterId (Guid, ForeignKey "Printers"). The text becomes
                // CREATE TABLE IF NOT EXISTS "T"(Id VARCHAR PRIMARY KEY NOT NULL,Name VARCHAR NOT
                // NULL,PrinterId VARCHAR NOT NULL,FOREIGN KEY (PrinterId) REFERENCES Printers
                // (GUID)).
                com += ")";
                return com;
            }
            catch (Exception ex)
            {
                //если не заработало, то выложение причины
                errors = new StringBuilder();
                errors.Append("Ошибка обращения к таблице " + name);
                errors.AppendLine(ex.Message);
                errors.AppendLine(ex.StackTrace);
                throw new Exception(errors.ToString());
            }

        }

        /// <summary>
        /// Создание строки 
        /// </summary>
        /// <param name="name">Имя свойства</param>
        /// <param name="overName">Перезаписываемое имя</param>
        /// <param name="propertyType">Тип данных</param>
        /// <param name="key">Является ли ключем</param>
        /// <returns></returns>
        public static string GetRowQuery(string name, string overName, Type propertyType, System.ComponentModel.DataAnnotations.KeyAttribute key)
        {
            string res = "";
            //если ключ - автоинкриментный, то строка
            if (key != null)
            {
                // Key columns are always NOT NULL, whatever the property type.
                res += name + " " + GetTypeForQuery(propertyType) + " PRIMARY KEY NOT NULL,";
            }
            else
            {

                //если не ключ, то
                res += name + " " + GetTypeForQuery(propertyType) + " " + ((Nullable.GetUnderlyingType(propertyType) != null )? "":"NOT NULL") +",";

            }
            // The extra column takes the same SQL type but never NOT NULL, so it may stay empty.
            if (overName != null)
            {
                //если есть дубликат, то указание перезаписываемого столбца
                res += overName + " " + GetTypeForQuery(propertyType) + ",";

            }
            return res;
        }

        /// <summary>
        /// Метод, позволяющий определить тип данных для sql запросов, исходя из типа свойства
        /// </summary>
        /// <param name="propertyType">Тип</param>
        /// <returns>Тип</returns>
        public static string GetTypeForQuery(Type propertyType)
        {
            // Enum-valued settings are stored as INTEGER, bool as TINYINT, and Guid, DateTime,
            // Color and string as VARCHAR text.
            if (propertyType == typeof(ValueMaxMin<int>) || 
                propertyType == typeof(ValueSimple<KinematicsType>) ||
                propertyType == typeof(ValueSimple<FiberPrintOrder>) ||
                propertyType == typeof(ValueSimple<AnisogridRibPlacement>) ||
                propertyType == typeof(ValueSimple<FiberInfillType>) ||
                propertyType == typeof(ValueSimple<SlotType>) ||
                propertyType == typeof(ValueSimple<MaskType>) ||
                propertyType == typeof(ValueSimple<Cyrinia.Aura.Models.Enums.PostprocessorType>) ||
                propertyType == typeof(ValueSimple<InfillType>) ||
                 propertyType == typeof(ValueSimple<SupportInfillType>) ||
                 propertyType == typeof(ValueSimple<InterfaceSupportInfillType>) ||
                 propertyType == typeof(ValueSimple<TreeSupportStyle>) ||
                 propertyType == typeof(Cyrinia.LM.Enums.EditionPackage) ||
                 propertyType == typeof(RepeatQuestion) ||
                propertyType == typeof(int))
            {
                return "INTEGER";
            }
             else if (propertyType == typeof(Guid) || propertyType == typeof(Guid?) || propertyType == typeof(ValueSimple<string>) ||  propertyType == typeof(ValueSimple<System.Drawing.Color>) || propertyType == typeof(DateTime) || propertyType == typeof(string))
            {
                return "VARCHAR";
            }
            else if (propertyType == typeof(ValueMaxMin<double>) || propertyType == typeof(double))
            {
                return "REAL";
            }
            else if (propertyType == typeof(ValueSimple<bool>) || propertyType == typeof(bool))
            {
                return "TINYINT";
            }
            else {
                // Any unlisted type throws here with no message, including int?, double? and
                // DateTime?. CreateTable wraps the exception with the column name.
                throw new Exception();
            }
        }
        /// <summary>
        /// Получение строки для foreign key
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="foreignKeyName"></param>
        /// <returns></returns>
        public static string GetForeignKeyQuery(string columnName, string foreignKeyName)
        {
            // The referenced column is always GUID, so every target table needs a column with that
            // name. The ForeignKeyAttribute name is used as the table name.
            return $"FOREIGN KEY ({columnName}) REFERENCES {foreignKeyName} (GUID),";
        }
    }
}
