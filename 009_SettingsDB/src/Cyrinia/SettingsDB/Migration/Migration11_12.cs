/*
 * Upgrades the settings database from version 11 to 12 inside one transaction. It creates
 * kCurrents; only if extruders is absent does it create that table, with a foreign key to
 * kCurrents, and run a fixed list of stored statements. If Printers exists, that table gains two
 * integer columns that default to 1. One more stored statement runs after enforcement is switched
 * back on, and then the commit sets version to 12. Any failure rolls back and returns false with
 * version unchanged.
 */
using System;
using Cyrinia.SettingsDB.DataBase;
using System.Data.SQLite;

namespace Cyrinia.SettingsDB.Migration
{
    public class Migration11_12
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            SQLiteTransaction transaction = command.Connection.BeginTransaction();
            command.Transaction = transaction;
            try
            {
                command.CommandText = @"PRAGMA foreign_keys = 0;
                                        CREATE TABLE IF NOT EXISTS kCurrents(
                                           [currentsId] INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
                                           [ToolDutyCurrent]   INTEGER  NOT NULL,
                                           [MMTDutyCurrent]   INTEGER  NOT NULL,
                                           [MotorDutyCurrent]   INTEGER  NOT NULL,
                                           [CutterMotorDutyCurrent]   INTEGER  NOT NULL,
                                           [RamHeadingDutyCurrent]   INTEGER  NOT NULL
                                        );";
                command.ExecuteNonQuery();
                if (!InitialDataBase.CheckExistTable("extruders", command.Connection.ConnectionString))
                {
                    // ON DELETE RESTRICT blocks deleting a kCurrents row while an extruder still
                    // refers to it. ON UPDATE CASCADE carries a changed currentsId into
                    // kCurrentsId.
                    command.CommandText = @"CREATE TABLE IF NOT EXISTS extruders
	                                      (
		                                      id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,
		                                      [MarkName] REAL NOT NULL,
		                                      [AmperingForEnabled]   REAL NOT NULL,
		                                      [kCurrentsId]  INTEGER NOT NULL,
		                                      CONSTRAINT has_KCurrents FOREIGN KEY (kCurrentsId)
			                                      REFERENCES kCurrents (currentsId)
			                                      ON DELETE RESTRICT
			                                      ON UPDATE CASCADE
	                                          );";
                    command.ExecuteNonQuery();

                    // Each number selects a stored SQL statement, and the statements run one at a
                    // time in array order. If any one throws, the whole migration is rolled back.
                    var extruderStatements = new[] { 19628, 19312, 19394, 19166, 20023, 17411, 19011, 20055, 19330 };
                    foreach (var statement in extruderStatements)
                    {
                        command.CommandText = ResourceStrings.Get(statement);
                        command.ExecuteNonQuery();
                    }
                }
                // Columns are added only to an existing Printers table. SQLite needs a non-null
                // DEFAULT when a NOT NULL column is added, so existing rows receive 1.
                if (InitialDataBase.CheckExistTable("Printers", command.Connection.ConnectionString))
                {
                    command.CommandText = "alter table Printers add column [extrudersKCurrentsId]   INTEGER  NOT NULL DEFAULT 1;";
                    command.ExecuteNonQuery();
                    command.CommandText = "alter table Printers add column extrudersId   INTEGER NOT NULL DEFAULT 1;";
                    command.ExecuteNonQuery();
                }
                command.CommandText = "PRAGMA foreign_keys = 1;";
                command.ExecuteNonQuery();
                // This stored statement runs after foreign-key enforcement has been switched back
                // on.
                command.CommandText = ResourceStrings.Get(17677);
                command.ExecuteNonQuery();
                transaction.Commit();
                version = 12;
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
