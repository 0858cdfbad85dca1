/*
 * Upgrades a SQLite settings schema from version 12 to 13 inside a single transaction on the
 * caller's connection. It drops LabelInfoType. If LabelInfo is missing, it creates LabelInfo,
 * PrintSettings, ChannelType and Channel. It then inserts into PrintSettings and writes 13 into
 * the Info version row. The caller's version counter changes only after commit. Any exception
 * rolls everything back and reports false.
 */
using System;
using System.Data.SQLite;
using Cyrinia.SettingsDB.DataBase;

namespace Cyrinia.SettingsDB.Migration;

#region MigrationScripts

/// <summary>
/// One-step migration with no state; its only member is the static Up.
/// </summary>
public class Migration12_13
{
    #region Methods

    /// <summary>
    /// Needs command.Connection to be set and open so BeginTransaction can succeed; on true,
    /// version is 13, on false it keeps its incoming value.
    /// </summary>
    public static bool Up(ref int version, SQLiteCommand command)
    {
        SQLiteTransaction? transaction = command.Connection!.BeginTransaction();
        // Binding the transaction to the command makes every statement below part of it, so a
        // later failure can undo earlier drops and creates instead of leaving them autocommitted.
        command.Transaction = transaction;
        try
        {
            // Runs unconditionally; IF EXISTS makes it a no-op when the table is already gone.
            command.CommandText = "DROP TABLE IF EXISTS LabelInfoType;";
            command.ExecuteNonQuery();

            // The presence of LabelInfo alone decides whether all four tables below are created;
            // if it exists, none of them is created here.
            if (!InitialDataBase.CheckExistTable("LabelInfo", command.Connection.ConnectionString))
            {
                // The CHECK constraint admits only the five listed LabelInfoType strings, so
                // storing any other text fails.
                command.CommandText = "CREATE TABLE IF NOT EXISTS LabelInfo (" +
                                      "LabelInfoId							INTEGER PRIMARY KEY," +
                                      "name									TEXT NOT NULL," +
                                      "Width								INTEGER NOT NULL," +
                                      "height								INTEGER NOT NULL," +
                                      "LabelInfoLetter						TEXT," +
                                      "TemplateFilenameContinuous			TEXT," +
                                      "firstLabelTemplateFilenameSegmented	TEXT," +
                                      "inboundLabelTemplateFilenameSegmented	TEXT," +
                                      "lastLabelTemplateFilenameSegmented	TEXT," +
                                      "StockCategory						TEXT," +
                                      "LabelInfoType						TEXT NOT NULL" +
                                      " CONSTRAINT enumLabelInfoType CHECK" +
                                      " (LabelInfoType IN ('Continuous','Last','Segmented','T2','T3')));";
                command.ExecuteNonQuery();

                // Holds four fixed channel/label id pairs as separate columns rather than rows.
                command.CommandText = "CREATE TABLE IF NOT EXISTS PrintSettings (" +
                                      "PrintSettingsId			INTEGER PRIMARY KEY," +
                                      "LabelInfoAutoSelect		BOOLEAN NOT NULL," +
                                      "PrintColor				INTEGER NOT NULL," +
                                      "AutolabelInfoSelect		BOOLEAN NOT NULL," +
                                      "ChannelID_1				INTEGER NOT NULL," +
                                      "LabelInfoID_1			INTEGER NOT NULL," +
                                      "ChannelID_2				INTEGER NOT NULL," +
                                      "LabelInfoID_2			INTEGER NOT NULL," +
                                      "ChannelID_3				INTEGER NOT NULL," +
                                      "LabelInfoID_3			INTEGER NOT NULL," +
                                      "ChannelID_4				INTEGER NOT NULL," +
                                      "LabelInfoID_4			INTEGER NOT NULL);";
                command.ExecuteNonQuery();

                // length(name) < 50 allows names of at most 49 characters.
                command.CommandText = "CREATE TABLE IF NOT EXISTS ChannelType (" +
                                      "ChannelTypeId	INTEGER PRIMARY KEY," +
                                      "name				TEXT NOT NULL" +
                                      " CONSTRAINT length CHECK (length(name) < 50));";
                command.ExecuteNonQuery();

                // Both referenced tables are created earlier in this branch; with SQLite foreign
                // key enforcement on, deleting a ChannelType cascades to its channels.
                command.CommandText = "CREATE TABLE IF NOT EXISTS Channel (" +
                                      "ChannelID		INTEGER PRIMARY KEY," +
                                      "name				TEXT NOT NULL," +
                                      "FrameStart		INTEGER NOT NULL," +
                                      "FrameEnd			INTEGER NOT NULL," +
                                      "MaxPrintLength   INTEGER NOT NULL," +
                                      "ChannelTypeId	INTEGER NOT NULL," +
                                      "CONSTRAINT chn_name UNIQUE (name)," +
                                      "CONSTRAINT update_print_setting_by_delete_channel FOREIGN KEY (ChannelId)" +
                                      "REFERENCES PrintSettings (PrintSettingsId)" +
                                      "ON DELETE NO ACTION," +
                                      "CONSTRAINT channel_to_chntype FOREIGN KEY (ChannelTypeId)" +
                                      "REFERENCES ChannelType(ChannelTypeId)" +
                                      "ON DELETE CASCADE);";
                command.ExecuteNonQuery();
            }

            command.CommandText = "INSERT INTO PrintSettings (LabelInfoAutoSelect,PrintColor,AutolabelInfoSelect," +
                                  " ChannelId_1,LabelInfoId_1," +
                                  " ChannelId_2,LabelInfoId_2," +
                                  " ChannelId_3,LabelInfoId_3," +
                                  " ChannelId_4,LabelInfoId_4) " +
                                  "VALUES (?,?,?,?,?,?,?,?,?,?,?)";
            command.ExecuteNonQuery();

            // Updating the version row inside the same transaction ties the stored version to the
            // schema changes: both commit or both roll back.
            command.CommandText = "update Info set value = 13 where id = 'Version' ";

            command.ExecuteNonQuery();
            transaction.Commit();
            // Set only after Commit returns, so the caller never sees 13 for an uncommitted
            // upgrade.
            version = 13;
            return true;
        }
        catch (Exception)
        {
            // Any failure, including one from Commit, ends here; the drop and creates above are
            // undone along with the rest.
            transaction.Rollback();
            return false;
        }
    }

    #endregion
}

#endregion
