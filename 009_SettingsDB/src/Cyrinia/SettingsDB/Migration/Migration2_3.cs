/*
 * Upgrades the settings database from version 2 to 3 inside one transaction on the caller's
 * command. It drops ChannelSetting and creates LabelType and StockSetting when CheckExistTable
 * returns true for each of them. It then inserts into PrintSettings and writes 3 into the Info
 * version row. On success, it commits and sets version to 3; on any exception, it rolls back and
 * returns false.
 */
using System;
using System.Data.SQLite;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SettingsDB.Migration;

#region MigrationScripts

public class Migration2_3
{
    #region Methods

    public static bool Up(ref int version, SQLiteCommand command)
    {
        SQLiteTransaction? transaction = command.Connection!.BeginTransaction();
        command.Transaction = transaction;
        try
        {
            // IF EXISTS keeps this from throwing when ChannelSetting is absent, so the drop runs
            // the same way on every database.
            command.CommandText = "DROP TABLE IF EXISTS ChannelSetting;";
            command.ExecuteNonQuery();

            // Each table has its own check, so LabelType and StockSetting can each be created
            // without the other.
            if (InitialDataBase.CheckExistTable("LabelType", command.Connection.ConnectionString))
            {
                command.CommandText = "CREATE TABLE IF NOT EXISTS LabelType (" +
                                      "LabelTypeID		INTEGER PRIMARY KEY," +
                                      "name				TEXT NOT NULL" +
                                      " CONSTRAINT length CHECK (length(name) < 50));";
                command.ExecuteNonQuery();
            }

            if (InitialDataBase.CheckExistTable("StockSetting", command.Connection.ConnectionString))
            {
                // This StockSetting layout, with FeedClass and Height, is the one that the 3→4
                // step renames Height from and the 19→20 step renames FeedClass from.
                command.CommandText = "CREATE TABLE IF NOT EXISTS StockSetting (" +
                                      "StockSettingId	INTEGER PRIMARY KEY," +
                                      "EnName			TEXT," +
                                      "FaName			TEXT," +
                                      "IsOld			BOOLEAN NOT NULL," +
                                      "FeedClass		INTEGER NOT NULL," +
                                      "Width			double NOT NULL," +
                                      "Height			double NOT NULL," +
                                      "StockType		INTEGER NOT NULL," +
                                      "LayoutHeight		INTEGER NOT NULL," +
                                      "LabelTypeID  	INTEGER," +
                                      "GroupTypeID      INTEGER," +
                                      "StockReferenceID INTEGER," +
                                      "LabelInfoID 		INTEGER" +
                                      ") ";
                command.ExecuteNonQuery();
            }

            // Runs whatever the two checks above returned.
            command.CommandText = "INSERT INTO PrintSettings (PreCutLength,PrintSpeed,PauseBeforPrintMode,MaxRetry,PaperInWait,PrintDeadLine) " +
                                  "VALUES (?,?,?,?,?,?)";
            command.ExecuteNonQuery();

            command.CommandText = "update Info set value = 3 where id = 'Version' ";

            // Runs in the same transaction as the schema changes, so the stored version cannot
            // reach 3 unless they commit too.
            command.ExecuteNonQuery();
            transaction.Commit();
            version = 3;
            return true;
        }
        catch (Exception)
        {
            // Undoes the drop as well, so ChannelSetting is back if any later statement fails.
            transaction.Rollback();
            return false;
        }
    }

    #endregion
}

#endregion
