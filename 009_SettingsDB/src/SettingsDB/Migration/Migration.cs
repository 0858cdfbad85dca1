using System.Data.SQLite;

namespace Cyrinia.SettingsDB.Migration
{
    public class Migration
    {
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
            if (versionSql < 3 && !Migration2_3.Up(ref versionSql, command))
                return false;
            if (versionSql < 4 && !Migration3_4.Up(ref versionSql, command))
                return false;
            if (versionSql < 5 && !Migration4_5.Up(ref versionSql, command))
                return false;
            if (versionSql < 6 && !Migration5_6.Up(ref versionSql, command))
                return false;
            if (versionSql < 7 && !Migration6_7.Up(ref versionSql, command))
                return false;
            if (versionSql < 8 && !Migration7_8.Up(ref versionSql, command))
                return false;
            if (versionSql < 9 && !Migration8_9.Up(ref versionSql, command))
                return false;
            if (versionSql < 10 && !Migration9_10.Up(ref versionSql, command))
                return false;
            if (versionSql < 11 && !Migration10_11.Up(ref versionSql, command))
                return false;
            if (versionSql < 12 && !Migration11_12.Up(ref versionSql, command))
                return false;
            if (versionSql < 13 && !Migration12_13.Up(ref versionSql, command))
                return false;
            if (versionSql < 14 && !SpareClassOne.Up(ref versionSql, command))
                return false;
            if (versionSql < 15 && !SpareClassTwo.Up(ref versionSql, command))
                return false;
            if (versionSql < 16 && !SpareClassThree.Up(ref versionSql, command))
                return false;
            if (versionSql < 17 && !SpareClassFour.Up(ref versionSql, command))
                return false;
            if (versionSql < 18 && !SpareClassFive.Up(ref versionSql, command))
                return false;
            if (versionSql < 19 && !SpareClassSix.Up(ref versionSql, command))
                return false;
            if (versionSql < 20 && !Migration19_20.Up(ref versionSql, command))
                return false;
            if (versionSql < 21 && !Migration20_21.Up(ref versionSql, command))
                return false;
            if (versionSql < 22 && !Migration21_22.Up(ref versionSql, command))
                return false;
            if (versionSql < 23 && !Migration22_23.Up(ref versionSql, command))
                return false;

            return versionSql == versionProgram;
        }
    }
}
