/*
 * Upgrades a SQLite settings database from schema version 9 to 10 in one transaction: it adds a
 * column to PrintSettings, runs stored statement batches for tables that exist, then runs a final
 * batch. Any failure rolls everything back and returns false.
 */
using System;
using System.Data.SQLite;
using Cyrinia.SettingsDB.DataBase;

namespace Cyrinia.SettingsDB.Migration
{
    public class Migration9_10
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            var transaction = command.Connection.BeginTransaction();
            command.Transaction = transaction;
            try
            {
                // Modify table PrintSettings
                command.CommandText = @"ALTER TABLE PrintSettings ADD BridgePastHolesInFill INTEGER DEFAULT 0 NOT NULL";
                command.ExecuteNonQuery();

                // Modify table AdapterProfileSettings
                if (InitialDataBase.CheckExistTable("AdapterProfileSettings", command.Connection.ConnectionString))
                {
                    ExecuteStatements(command,
                        23980, 24223, 24358, 24150, 22983, 24446, 22720, 24073,
                        23070, 22811, 22697, 24001, 24455, 22625, 22957, 24537);
                }

                if (InitialDataBase.CheckExistTable(ResourceStrings.GetString(23218), command.Connection.ConnectionString))
                {
                    ExecuteStatements(command,
                        23226, 23474, 21522, 21745, 23322, 21675, 23546, 23260);
                }

                ExecuteStatements(command, 21823, 21777);

                transaction.Commit();
                // The version advances only after a successful commit, so callers can tell which
                // schema the file holds.
                version = 10;
                
                return true;
            }
            catch (Exception)
            {
                transaction.Rollback();
                
                return false;
            }
        }

        private static void ExecuteStatements(SQLiteCommand command, params int[] statementIds)
        {
            // Statements run in the given order on the shared command and transaction, and the
            // first failure throws out to the rollback in Up.
            foreach (var statementId in statementIds)
            {
                command.CommandText = ResourceStrings.GetString(statementId);
                command.ExecuteNonQuery();
            }
        }
    }
}
