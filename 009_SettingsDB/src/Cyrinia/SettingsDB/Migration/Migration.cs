/*
 * Brings a stored settings database schema up to the version the program expects. It compares the
 * stored version with the program's, then runs each single-step migration in ascending order on
 * the same SQLite command. Every step receives the running version by reference, so the next check
 * sees the value the previous step left, and any failing step stops the chain. A true result means
 * the schema now matches; false means a step failed, the database is newer than the program, or
 * the chain did not reach the target.
 */
using System.Data.SQLite;

namespace Cyrinia.SettingsDB.Migration
{
    public class Migration
    {
        /// <summary>
        /// Returns true without touching the database when the versions already match, and false
        /// when the stored version is newer, because only upward steps exist. A versionProgram of 0
        /// means the program's current version is used instead; that value is parsed from a string,
        /// and int.Parse throws if it is not an integer.
        /// </summary>
        public static bool CheckMigration(SQLiteCommand command, int versionSQL, int versionProgram = 0)
        {
            if (versionProgram == 0)
                versionProgram = int.Parse(Global.AuraCurrentDbVersion);

            if (versionProgram == versionSQL)
                return true;
            if (versionSQL > versionProgram)
                return false;

            return Up(versionSQL, versionProgram, command);
        }

        public static bool Up(int versionSql, int versionProgram, SQLiteCommand command)
        {
            // Each step runs only when the stored version is below the step's target and the
            // program version is at or above it, so no step moves past the program's version.
            // Example: with stored 20 and program 22, step 20_21 runs, then 21_22 if the first
            // step left the version at 21, and 22_23 is skipped.
            if (versionSql < 3 && versionProgram >= 3 && !Migration2_3.Up(ref versionSql, command))
                return false;
            if (versionSql < 4 && versionProgram >= 4 && !Migration3_4.Up(ref versionSql, command))
                return false;
            if (versionSql < 5 && versionProgram >= 5 && !Migration4_5.Up(ref versionSql, command))
                return false;
            if (versionSql < 6 && versionProgram >= 6 && !Migration5_6.Up(ref versionSql, command))
                return false;
            if (versionSql < 7 && versionProgram >= 7 && !Migration6_7.Up(ref versionSql, command))
                return false;
            if (versionSql < 8 && versionProgram >= 8 && !Migration7_8.Up(ref versionSql, command))
                return false;
            if (versionSql < 9 && versionProgram >= 9 && !Migration8_9.Up(ref versionSql, command))
                return false;
            if (versionSql < 10 && versionProgram >= 10 && !Migration9_10.Up(ref versionSql, command))
                return false;
            if (versionSql < 11 && versionProgram >= 11 && !Migration10_11.Up(ref versionSql, command))
                return false;
            if (versionSql < 12 && versionProgram >= 12 && !Migration11_12.Up(ref versionSql, command))
                return false;
            if (versionSql < 13 && versionProgram >= 13 && !Migration12_13.Up(ref versionSql, command))
                return false;
            if (versionSql < 14 && versionProgram >= 14 && !Migration13_14.Up(ref versionSql, command))
                return false;
            if (versionSql < 15 && versionProgram >= 15 && !Migration14_15.Up(ref versionSql, command))
                return false;
            if (versionSql < 16 && versionProgram >= 16 && !Migration15_16.Up(ref versionSql, command))
                return false;
            if (versionSql < 17 && versionProgram >= 17 && !Migration16_17.Up(ref versionSql, command))
                return false;
            if (versionSql < 18 && versionProgram >= 18 && !Migration17_18.Up(ref versionSql, command))
                return false;
            if (versionSql < 19 && versionProgram >= 19 && !Migration18_19.Up(ref versionSql, command))
                return false;
            if (versionSql < 20 && versionProgram >= 20 && !Migration19_20.Up(ref versionSql, command))
                return false;
            if (versionSql < 21 && versionProgram >= 21 && !Migration20_21.Up(ref versionSql, command))
                return false;
            if (versionSql < 22 && versionProgram >= 22 && !Migration21_22.Up(ref versionSql, command))
                return false;
            if (versionSql < 23 && versionProgram >= 23 && !Migration22_23.Up(ref versionSql, command))
                return false;

            // The steps end at version 23, so this returns false for any program version above 23
            // or for a step that leaves the version short.
            return versionSql == versionProgram;
        }
    }
}
