/*
 * Upgrades the settings database from version 3 to 4 in one transaction. It renames
 * StockSetting.Height to CutLength, creates and seeds LabelInfoComponentType and FeederData when
 * CheckExistTable returns true for FeederData, and adds LabelInfoTypeComponentId to LabelInfo. It
 * then writes 4 as the stored version. Any exception rolls back and returns false.
 */
using System;
using System.Data.SQLite;
using Cyrinia.SettingsDB.DataBase;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SettingsDB.Migration;

#region MigrationScripts

public class Migration3_4
{
    #region Methods

    public static bool Up(ref int version, SQLiteCommand command)
    {
        SQLiteTransaction? transaction = command.Connection!.BeginTransaction();
        command.Transaction = transaction;
        try
        {
            command.CommandText = "alter table  StockSetting rename column Height to CutLength";
            command.ExecuteNonQuery();

            // The check is on FeederData, but it also decides whether LabelInfoComponentType is
            // created and seeded.
            if (InitialDataBase.CheckExistTable("FeederData", command.Connection.ConnectionString))
            {
                // Unlike the statements around it, this CREATE has no IF NOT EXISTS, so an
                // existing LabelInfoComponentType raises an error and the whole step rolls back.
                command.CommandText = "create table  LabelInfoComponentType (\n" +
                                      "LabelInfoTypeComponentId integer PRIMARY KEY, \n" +
                                      "Settings varchar(255)\n" +
                                      ")";
                command.ExecuteNonQuery();
                command.CommandText = "CREATE TABLE IF NOT EXISTS FeederData (" +
                                      "FeederDataId		INTEGER PRIMARY KEY," +
                                      "name				TEXT NOT NULL" +
                                      " CONSTRAINT length CHECK (length(name) < 50));";
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO LabelInfoComponentType (Settings) " +
                                      "VALUES (?)";
                command.ExecuteNonQuery();
            }

            // Runs on both paths, outside the conditional block.
            command.CommandText = "alter table LabelInfo add column LabelInfoTypeComponentId integer";
            command.ExecuteNonQuery();

            command.CommandText = "update Info set value = 4 where id = 'Version' ";

            command.ExecuteNonQuery();
            transaction.Commit();
            // Set only after Commit, so on failure the caller's version stays at 3.
            version = 4;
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
