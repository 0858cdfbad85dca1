/*
 * Four schema upgrades, each taking the settings database one version forward (19→20, 20→21,
 * 21→22, 22→23) through a static Up method that works on the caller's SQLiteCommand and its open
 * connection. Every Up starts a transaction on that connection, attaches it to the command, and
 * then reuses the same command by swapping CommandText before each ExecuteNonQuery. Some
 * statements run only when InitialDataBase.CheckExistTable returns true for a given table name.
 * The last statement writes the new number into the Info row with id 'Version'; after that the
 * transaction commits and the ref version is updated. Any exception rolls everything back and
 * returns false, and version keeps its old value.
 */
using System;
using System.Data.SQLite;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SettingsDB.Migration;

#region MigrationScripts

/// <summary>
/// Upgrade step from schema version 19 to 20.
/// </summary>
public class Migration19_20
{
    #region Methods

    /// <summary>
    /// Returns true and sets version to 20 only after a successful commit; returns false after a
    /// rollback, and the exception is not passed on.
    /// </summary>
    public static bool Up(ref int version, SQLiteCommand command)
    {
        SQLiteTransaction? transaction = command.Connection!.BeginTransaction();
        // Attaching the transaction to the command puts every statement below inside it, so a
        // rollback undoes each of them together.
        command.Transaction = transaction;
        try
        {
            // This runs before the conditional block, so if the rename fails no other statement of
            // this step runs.
            command.CommandText = "alter table StockSetting rename column FeedClass to Stock";
            command.ExecuteNonQuery();

            // CheckExistTable is called with the connection's connection string rather than with
            // the command, and its result alone decides whether FeederData is created and seeded;
            // when it returns false, the step goes straight to the Stock insert.
            if (InitialDataBase.CheckExistTable("FeederData", command.Connection.ConnectionString))
            {
                command.CommandText = "CREATE TABLE IF NOT EXISTS FeederData (" +
                                      "FeederDataId		INTEGER PRIMARY KEY," +
                                      "name				TEXT NOT NULL" +
                                      " CONSTRAINT length CHECK (length(name) < 50));";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO FeederData (name) " +
                                      "values (?)";
                command.ExecuteNonQuery();
            }

            command.CommandText = "INSERT INTO Stock (EnName,FaName,UseExternalPrinter,FeederDataID,Width,Height,Type," +
                                  "GroupTypeID,PrintableLength,ExternalDeviceID,StockNameEn,StockNameFa) " +
                                  "VALUES (?,?,?,?,?,?,?,?,?,?,?,?)";
            command.ExecuteNonQuery();

            // The version row is updated inside the same transaction, so the stored version and
            // the schema changes are committed or rolled back as one unit.
            command.CommandText = "update Info set value = 20 where id = 'Version' ";

            command.ExecuteNonQuery();
            transaction.Commit();
            // The ref value is assigned only after Commit returns, so a caller that gets false
            // still holds the version the database had before.
            version = 20;
            return true;
        }
        catch (Exception)
        {
            // Rollback undoes every statement that ran before the failure, including the rename at
            // the start.
            transaction.Rollback();
            return false;
        }
    }

    #endregion
}

/// <summary>
/// Upgrade step from schema version 20 to 21.
/// </summary>
public class Migration20_21
{
    #region Methods

    public static bool Up(ref int version, SQLiteCommand command)
    {
        SQLiteTransaction? transaction = command.Connection!.BeginTransaction();
        command.Transaction = transaction;
        try
        {
            command.CommandText = "alter table GroupType add column AuditFrameID TEXT";
            command.ExecuteNonQuery();
            // The OutboundSetting table, its seed row, the Width rename and the LabelHeight column
            // all depend on this check. On the true path, Stock ends up with PrintableWidth,
            // LabelHeight and LabelWidth. On the false path, it gains only LabelWidth.
            if (InitialDataBase.CheckExistTable("OutboundSetting", command.Connection.ConnectionString))
            {
                command.CommandText = "CREATE TABLE IF NOT EXISTS OutboundSetting (" +
                                      "OutboundSettingId		INTEGER PRIMARY KEY," +
                                      "AskOutboundLocation		BOOLEAN NOT NULL," +
                                      "OutboundLocation			TEXT" +
                                      " CONSTRAINT length CHECK (length(name) < 50));";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO OutboundSetting (AskOutboundLocation,OutboundLocation,ID) " +
                                      "values (?,?,?)";
                command.ExecuteNonQuery();
                command.CommandText = "alter table Stock rename column Width to PrintableWidth";
                command.ExecuteNonQuery();
                command.CommandText = "alter table Stock add column LabelHeight double";
                command.ExecuteNonQuery();
            }

            // Runs on both paths, outside the conditional block.
            command.CommandText = "alter table Stock add column LabelWidth double";
            command.ExecuteNonQuery();

            command.CommandText = "update Info set value = 21 where id = 'Version' ";

            command.ExecuteNonQuery();
            transaction.Commit();
            version = 21;
            return true;
        }
        catch (Exception)
        {
            transaction.Rollback();
            return false;
        }
    }

    #endregion
}

/// <summary>
/// Upgrade step from schema version 21 to 22.
/// </summary>
public class Migration21_22
{
    #region Methods

    public static bool Up(ref int version, SQLiteCommand command)
    {
        SQLiteTransaction? transaction = command.Connection!.BeginTransaction();
        command.Transaction = transaction;
        try
        {
            // Renames a column in Stock_old_modify, a table that the 22→23 step creates.
            command.CommandText = "alter table Stock_old_modify rename column Stock to StockType";
            command.ExecuteNonQuery();
            if (InitialDataBase.CheckExistTable("SetPrint", command.Connection.ConnectionString))
            {
                command.CommandText = "CREATE TABLE IF NOT EXISTS SetPrint (" +
                                      "SetPrintId			INTEGER PRIMARY KEY," +
                                      "name					TEXT)";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO SetPrint(name) " +
                                      "VALUES (?)";
                command.ExecuteNonQuery();
            }

            // SQLite accepts a new NOT NULL column only when it has a non-null default, so every
            // existing PrintSettings row gets SetPrintId 0.
            command.CommandText = "alter table PrintSettings add column SetPrintId  INTEGER NOT NULL DEFAULT 0";
            command.ExecuteNonQuery();
            command.CommandText = "update Info set value = 22 where id = 'Version' ";

            command.ExecuteNonQuery();
            transaction.Commit();
            version = 22;
            return true;
        }
        catch (Exception)
        {
            transaction.Rollback();
            return false;
        }
    }

    #endregion
}

/// <summary>
/// Upgrade step from schema version 22 to 23.
/// </summary>
public class Migration22_23
{
    #region Methods

    public static bool Up(ref int version, SQLiteCommand command)
    {
        SQLiteTransaction? transaction = command.Connection!.BeginTransaction();
        command.Transaction = transaction;
        try
        {
            // Replaces the ConmunicationLevel text of the single row with ID 5 by a fixed
            // comma-separated list of names.
            command.CommandText = "UPDATE PAERSEnumerations SET ConmunicationLevel = 'FullChecksum, NoResponse, Reserved28, Reserved26' WHERE ID = 5;";
            command.ExecuteNonQuery();
            // When this check returns true, TemplateReference, Stock_old_modify and
            // Template_old_modify are all created inside the block.
            if (InitialDataBase.CheckExistTable("TemplateReference", command.Connection.ConnectionString))
            {
                command.CommandText = "CREATE TABLE IF NOT EXISTS TemplateReference (" +
                                      "TemplateReferenceId		INTEGER PRIMARY KEY," +
                                      "TemplateId				INTEGER NOT NULL," +
                                      "GroupTypeId				TEXT NOT NULL," +
                                      "StockCategory			TEXT NOT NULL" +
                                      " CONSTRAINT length CHECK (length(name) < 50));";
                command.ExecuteNonQuery();

                command.CommandText = "CREATE TABLE IF NOT EXISTS Stock_old_modify ( \n" +
                                      "StockId integer PRIMARY KEY, \n" +
                                      "EnName TEXT, \n" +
                                      "FaName TEXT, \n" +
                                      "UseExternalPrinter BOOLEAN NOT NULL, \n" +
                                      "FeederDataID INTEGER DEFAULT 1, \n" +
                                      "PrintableWidth double, \n" +
                                      "LabelHeight double, \n" +
                                      "LabelWidth double, \n" +
                                      "StockCategory TEXT, \n" +
                                      "GroupTypeID TEXT, \n" +
                                      "PrintableLength INTEGER, \n" +
                                      "ExternalDeviceID INTEGER, \n" +
                                      "StockNameEn TEXT, \n" +
                                      "StockNameFa TEXT ";
                command.ExecuteNonQuery();
                command.CommandText = "CREATE TABLE IF NOT EXISTS Template_old_modify ( \n" +
                                      "TemplateId integer PRIMARY KEY, \n" +
                                      "HashCode INTEGER NOT NULL DEFAULT 0, \n" +
                                      "Image BLOB, \n" +
                                      "BarcodeSetting Character NOT NULL, \n" +
                                      "ImageReference INTEGER, \n" +
                                      "LabelReferenceId INTEGER, \n" +
                                      "LabelInfoTypeId Character, \n";
                command.ExecuteNonQuery();
            }

            // Because of IF NOT EXISTS, this does nothing when the block above has already created
            // TemplateReference, and that earlier definition (GroupTypeId TEXT) stays. When the
            // block was skipped, this definition (GroupTypeId INTEGER) is the one used.
            command.CommandText = "CREATE TABLE IF NOT EXISTS TemplateReference ( \n" +
                                  "TemplateReferenceId INTEGER PRIMARY KEY, \n" +
                                  "TemplateId INTEGER NOT NULL, \n" +
                                  "GroupTypeId INTEGER NOT NULL, \n" +
                                  "StockCategory Character NOT NULL, \n" +
                                  "CONSTRAINT unique_ref UNIQUE (TemplateReferenceId), \n";
            command.ExecuteNonQuery();

            // Sets the stored version to 23 as the last statement before the commit.
            command.CommandText = "update Info set value = 23 where id = 'Version' ";

            command.ExecuteNonQuery();
            transaction.Commit();
            version = 23;
            return true;
        }
        catch (Exception)
        {
            transaction.Rollback();
            return false;
        }
    }

    #endregion
}

#endregion
