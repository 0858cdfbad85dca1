/*
 * Upgrades the settings database schema from version 10 to 11 inside one transaction. It turns
 * foreign-key enforcement off, drops a leftover sqlitestudio_temp_table if one is found, creates
 * SEMsComposites when absent, turns enforcement back on and commits. The caller's version becomes
 * 11 only after the commit succeeds; any exception rolls everything back and returns false with
 * version unchanged.
 */
using System;
using Cyrinia.SettingsDB.DataBase;
using System.Data.SQLite;

namespace Cyrinia.SettingsDB.Migration
{
    public class Migration10_11
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            // BeginTransaction needs an open connection, so the caller must pass a command whose
            // connection is already open.
            SQLiteTransaction transaction = command.Connection.BeginTransaction();
            // Binding the transaction to the command makes every statement below part of it, so a
            // rollback undoes them all.
            command.Transaction = transaction;
            
            try
            {
                command.CommandText = @"PRAGMA foreign_keys = 0;";
                command.ExecuteNonQuery();
                if (InitialDataBase.CheckExistTable("sqlitestudio_temp_table",
                        command.Connection.ConnectionString))
                {
                    command.CommandText = @"drop table sqlitestudio_temp_table";
                    command.ExecuteNonQuery();
                }
                // IF NOT EXISTS lets the migration run again without failing when the table is
                // already there; Name and LenFac must each be unique across rows.
                command.CommandText = @"CREATE TABLE IF NOT EXISTS SEMsComposites (
	[Id] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
	[Name] NVARCHAR NOT NULL UNIQUE,
	[LenFac] INTEGER NOT NULL UNIQUE,	
	[PrimingLineHeight] REAL NOT NULL,
	[NetEWLength] REAL NOT NULL,
	[PrimingEWUM] REAL NOT NULL,
	[PrimingFispStart] REAL NOT NULL,
	[PrimingFispEnd] REAL NOT NULL,
	[PrimingOverlapCoeff] REAL NOT NULL,
	[PrimingOverlapThreshold] REAL NOT NULL,       
     [MinContACC] ACCELERATION_VALUE NOT NULL,
     [MaxContACC] ACCELERATION_VALUE NOT NULL,
     [StepACC] ACCELERATION_VALUE NOT NULL,
     [MinContDEC] ACCELERATION_VALUE NOT NULL,
     [MaxContDEC] ACCELERATION_VALUE NOT NULL,
     [StepDEC] ACCELERATION_VALUE NOT NULL
);";
                command.ExecuteNonQuery();
                command.CommandText = "PRAGMA foreign_keys = 1;";
                command.ExecuteNonQuery();
                transaction.Commit();
                version = 11;
            }
            catch (Exception e)
            {
                transaction.Rollback();
                return false;
            }
            
            return true;
        }
    }
}
