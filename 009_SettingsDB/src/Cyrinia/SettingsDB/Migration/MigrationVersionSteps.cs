using System;
using System.Data.SQLite;

namespace Cyrinia.SettingsDB.Migration
{
    // Steps of the migration chain that change no table: each one only moves the version row
    // (DataBaseStructureVersion) on by one.

    public class Migration4_5
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 5, command);
        }
    }

    public class Migration5_6
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 6, command);
        }
    }

    public class Migration6_7
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 7, command);
        }
    }

    public class Migration7_8
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 8, command);
        }
    }

    public class Migration8_9
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 9, command);
        }
    }

    public class Migration13_14
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 14, command);
        }
    }

    public class Migration14_15
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 15, command);
        }
    }

    public class Migration15_16
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 16, command);
        }
    }

    public class Migration16_17
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 17, command);
        }
    }

    public class Migration17_18
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 18, command);
        }
    }

    public class Migration18_19
    {
        public static bool Up(ref int version, SQLiteCommand command)
        {
            return VersionStep.Up(ref version, 19, command);
        }
    }

    internal static class VersionStep
    {
        public static bool Up(ref int version, int newVersion, SQLiteCommand command)
        {
            SQLiteTransaction transaction = command.Connection.BeginTransaction();
            command.Transaction = transaction;
            try
            {
                command.CommandText = "UPDATE DataBaseStructureVersion SET Version = " + newVersion;
                command.ExecuteNonQuery();
                transaction.Commit();
                version = newVersion;
            }
            catch (Exception)
            {
                transaction.Rollback();
                return false;
            }
            return true;
        }
    }
}
