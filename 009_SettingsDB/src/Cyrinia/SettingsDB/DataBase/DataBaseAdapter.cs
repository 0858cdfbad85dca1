/*
 * Keeps an in-memory DataTable copy of one SQLite settings table and writes changes back through
 * an injected adapter wrapper. The table name comes from the TableNameAttribute on T. The
 * constructor loads every row once. Each write method edits rows in that table and then calls
 * _adapter.Update on the whole table. SetValueToRow maps the properties of T to columns through
 * their DataNameAttribute and DataNameOverAttribute, while turning rows back into objects is left
 * to the settings factory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Attributes;
using Cyrinia.SettingsDB.Factory;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.ValueGeneric;

namespace Cyrinia.SettingsDB.DataBase
{
    /// <summary>
    /// Every instance shares one rule: _propInfos is set only when the table check succeeds, so the
    /// write methods need a constructor that got past that check.
    /// </summary>
    public sealed class DataBaseAdapter<T> : IDataBaseAdapter<T>, IDisposable
        where T : class, IBaseSettings
    {
        private readonly string _dbFile;

        private readonly List<PropertyInfo> _propInfos;
        private readonly ISettingsFactory<T> _settingsFactory;

        private readonly ISQLiteDataAdapterWrapper _adapter;
        private readonly DataTable _settingsTable = new DataTable();

        public DataBaseAdapter(ISettingsFactory<T> settingsFactory, ISQLiteDataAdapterWrapper adapter)
        {
            // The database file sits under the machine-wide application data folder, in a
            // subfolder path built from Global constants.
            _dbFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Global.BelmetoFolder, Global.AuraFolder, Global.DatabaseUser);

            // the settings are written in any order (a SEM before its material): foreign keys are declared, not enforced
            var connectionString = $@"data source={_dbFile};Foreign Keys=False";

            // This changes the culture of the calling thread, not just of this object, so numbers
            // formatted later on that thread use invariant rules such as a '.' decimal separator.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var tableName = typeof(T).GetCustomAttribute<TableNameAttribute>()?.ValueName;

            _settingsFactory = settingsFactory;
            _adapter = adapter;

            // On false the constructor returns before Fill, which leaves the table empty and
            // _propInfos null.
            var initTable = InitialDataBase.CheckExistTable(tableName, connectionString);
            if (!initTable)
                return;

            // The rows are read once here; GetAll and the lookups below work on this snapshot and
            // never re-query the file.
            _adapter.Fill(connectionString, $"SELECT * FROM {tableName}", _settingsTable);
            // This takes all public properties, but SetValueToRow skips any without a
            // DataNameAttribute.
            _propInfos = typeof(T).GetProperties().ToList();
        }

        /// <summary>
        /// Same steps as the first constructor, but the caller supplies the database file path.
        /// </summary>
        public DataBaseAdapter(ISettingsFactory<T> settingsFactory, ISQLiteDataAdapterWrapper adapter, string path)
        {
            _dbFile = path;

            // the settings are written in any order (a SEM before its material): foreign keys are declared, not enforced
            var connectionString = $@"data source={_dbFile};Foreign Keys=False";

            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var tableName = typeof(T).GetCustomAttribute<TableNameAttribute>()?.ValueName;

            _settingsFactory = settingsFactory;
            _adapter = adapter;

            var initTable = InitialDataBase.CheckExistTable(tableName, connectionString);
            if (!initTable)
                return;

            _adapter.Fill(connectionString, $"SELECT * FROM {tableName}", _settingsTable);
            _propInfos = typeof(T).GetProperties().ToList();
        }

        /// <summary>
        /// Sets DataColumn.DefaultValue on known columns that may have been added by a migration.
        /// Those defaults fill only rows created later with NewRow; rows already loaded keep their
        /// values.
        /// </summary>
        public void FillDefaultValueForMigratedColumns()
        {
            const int defaultValueI = 3;
            const double defaultValueD = 5;
            const double defaultValueDLarge = 45;
            const double defaultValueTemperature = 2;
            const double defaultValueMaterialFeed = 5;
            const int defaultValuePeelOffTimeout = 30;
            var columnName = "Speed";
            var columnCoverPanelOpeningName = "TimeoutPausePanelOpening";
            var columnLeftUnwindingDiameterName = "LeftUnwindingDiameter";
            var columnRightUnwindingDiameterName = "RightUnwindingDiameter";
            var columnTemperatureCheckingWhileStartingName = "TemperatureCheckingWhileStarting";
            var columnTemperatureHysteresisName = "TemperatureHysteresis";
            var columnMaterialFeedName = "MaterialFeed";
            var columnMaterialFeedWithPaperName = "MaterialFeedWithPaper";
            var columnPeelOffTimeoutName = "PeelOffTimeout";
            var columnMediaFeedPauseRetracted = "MediaFeedPauseRetracted";

            var colId = _settingsTable.Columns.IndexOf(columnName);
            var colCoverId = _settingsTable.Columns.IndexOf(columnCoverPanelOpeningName);

            // Unless a Speed or TimeoutPausePanelOpening column exists, none of the other defaults
            // below are set either.
            if (colId < 0 && colCoverId < 0)
                return;

            if (colId > 0)
                _settingsTable.Columns[colId].DefaultValue = defaultValueI;
            if (colCoverId > 0)
                _settingsTable.Columns[colCoverId].DefaultValue = defaultValueI;
            if (_settingsTable.Columns.IndexOf(columnLeftUnwindingDiameterName) > 0)
                _settingsTable.Columns[columnLeftUnwindingDiameterName].DefaultValue = (int)0;
            if (_settingsTable.Columns.IndexOf(columnRightUnwindingDiameterName) > 0)
                _settingsTable.Columns[columnRightUnwindingDiameterName].DefaultValue = 0;
            if (_settingsTable.Columns.IndexOf(columnPeelOffTimeoutName) > 0)
                _settingsTable.Columns[columnPeelOffTimeoutName].DefaultValue = defaultValuePeelOffTimeout;
            if (_settingsTable.Columns.IndexOf(columnMaterialFeedName) > 0)
                _settingsTable.Columns[columnMaterialFeedName].DefaultValue = defaultValueMaterialFeed;
            if (_settingsTable.Columns.IndexOf(columnTemperatureHysteresisName) > 0)
                _settingsTable.Columns[columnTemperatureHysteresisName].DefaultValue = defaultValueTemperature;
            if (_settingsTable.Columns.IndexOf(columnMaterialFeedWithPaperName) > 0)
                _settingsTable.Columns[columnMaterialFeedWithPaperName].DefaultValue = defaultValueDLarge;
            if (_settingsTable.Columns.IndexOf(columnTemperatureCheckingWhileStartingName) > 0)
                _settingsTable.Columns[columnTemperatureCheckingWhileStartingName].DefaultValue = defaultValueD;
            if (_settingsTable.Columns.IndexOf(columnMediaFeedPauseRetracted) > 0)
                _settingsTable.Columns[columnMediaFeedPauseRetracted].DefaultValue = 0;
            // Sends any pending row changes in the table to the database.
            _adapter.Update(_settingsTable);
        }

        public void AddToDb(T settings)
        {
            // Temporary settings are never persisted by this method; calling WriteToDb directly
            // skips this check.
            if (settings.IsTemp) return;

            WriteToDb(settings);
        }

        public void WriteToDb(T settings)
        {
            //сохраняем поля
            var row = _settingsTable.NewRow();
            foreach (var propertyInfo in _propInfos)
            {
                SetValueToRow(propertyInfo, settings, row);
            }

            // The row enters the table in the Added state, so the following Update inserts it.
            _settingsTable.Rows.Add(row);

            _adapter.Update(_settingsTable);
        }

        /// <summary>
        /// Builds a new collection on each call, one object per cached row, so edits to the
        /// returned objects reach the database only through Update.
        /// </summary>
        public ObservableCollection<T> GetAll()
        {
            var list = new ObservableCollection<T>();
            foreach (DataRow settingsRow in _settingsTable.Rows)
            {
                list.Add(_settingsFactory.CreateSettings(settingsRow));
            }

            return list;
        }

        public void Delete(Guid guid)
        {
            // The filter compares the GUID column as text; Guid interpolates in its hyphenated "D"
            // form, which matches what SetValueToRow stores for key columns.
            var rows = _settingsTable.Select($"GUID = '{guid}'");
            foreach (var t in rows)
            {
                // Delete only marks the row; the Update below issues the delete. An unknown guid
                // matches nothing, and Update still runs.
                t.Delete();
            }

            _adapter.Update(_settingsTable);
        }


        /// <summary>
        /// First() throws InvalidOperationException when no row has the object's GUID, so the
        /// object must already have been written with WriteToDb.
        /// </summary>
        public void Update(T obj)
        {
            //поиск нужной строки
            var row = _settingsTable.Select(
                $"GUID = '{obj.GUID}'").First();

            //сохраняем поля
            foreach (var propertyInfo in _propInfos)
            {
                SetValueToRow(propertyInfo, obj, row);
            }

            //обновляем таблицу
            _adapter.Update(_settingsTable);
        }

        /// <summary>
        /// Tests run in a fixed order: key property, then foreign key, then the value type, then
        /// the override column. The first two return early, so key columns never get an override
        /// value.
        /// </summary>
        public void SetValueToRow(PropertyInfo property, object obj, DataRow row)
        {
            var keyNameAttribute = property.GetCustomAttribute<DataNameAttribute>();
            var keyName = keyNameAttribute?.Value;

            if (keyName != null)
            {
                var value = property.GetValue(obj);

                if (property.GetCustomAttribute(typeof(KeyAttribute)) != null)
                {
                    // Stored as 36-character hyphenated text, the form the Select filters compare
                    // against.
                    row[keyName] = ((Guid)value).ToString("D");
                    return;
                }

                if (property.GetCustomAttribute(typeof(ForeignKeyAttribute)) != null)
                {
                    if (value == null)
                    {
                        // A missing foreign key becomes a database NULL rather than an empty
                        // string.
                        row[keyName] = DBNull.Value;
                        return;
                    }

                    row[keyName] = ((Guid?)value)?.ToString("D");
                    return;
                }

                var keyNameOverAttribute = property.GetCustomAttribute<DataNameOverAttribute>();
                var keyNameOver = keyNameOverAttribute?.Value;

                switch (value)
                {
                    // This case must come before the type cases, because a null value matches none
                    // of them and would otherwise reach the IValueDB cast.
                    case null when property.PropertyType == typeof(string): // a text left empty (e.g. a project without thumbnails)
                        row[keyName] = string.Empty;
                        break;
                    case string valueString:
                        row[keyName] = valueString;
                        break;
                    case int valueInt:
                        row[keyName] = valueInt;
                        break;
                    case double valueDouble:
                        row[keyName] = valueDouble;
                        break;
                    case DateTime valueDateTime:
                        // The "O" round-trip format keeps fractional seconds and the kind or
                        // offset, so the text parses back to the same instant.
                        row[keyName] = valueDateTime.ToString("O", new CultureInfo("en-US"));
                        break;
                    case bool valueBool:
                        row[keyName] = valueBool;
                        break;
                    case EditionPackage valuePackage:
                        // Parsing the enum's own name gives back the same value, so the column
                        // receives the enum value itself.
                        row[keyName] = (EditionPackage)Enum.Parse(typeof(EditionPackage), valuePackage.ToString());
                        break;
                    case Enums.RepeatQuestion repeatQuestion:
                        row[keyName] = (Enums.RepeatQuestion)Enum.Parse(typeof(Enums.RepeatQuestion),
                            repeatQuestion.ToString());
                        break;
                    default:
                        // Any other type must implement IValueDB. A value that does not, including
                        // null on a non-string property, throws InvalidCastException here.
                        row[keyName] = ((IValueDB)value).BaseValueObject;
                        break;
                }


                // For IValueDB values, the override column also gets a value: the override when
                // one is set, otherwise the base value. For example, an unset override writes the
                // same value to both columns.
                if (value is IValueDB valueIValueDb)
                    row[keyNameOver] = valueIValueDb.OverrideValue ?? valueIValueDb.BaseValueObject;
            }
        }

        /// <summary>
        /// Disposes the adapter wrapper and the cached table; the instance should not be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            _adapter?.Dispose();
            _settingsTable?.Dispose();
        }
    }
}
