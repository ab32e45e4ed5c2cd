/*
 * Creates the unique index Idx_Vip_Id on Vip(Id) when sqlite_master holds no index of that name,
 * then runs the base class step.
 */
using MiraRen;
using System.Linq;

namespace BelleLin.Base
{
    public class Upgrade_V10_31_1_20220415 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sqlstrfindtable = "select count(1) from sqlite_master where name='Idx_Vip_Id' and type ='index'";
            // existIndex is true when the count is 0, that is, when the index is not there yet.
            bool existIndex = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString()) == 0;

            if (existIndex)
            {
                // SQLite refuses a unique index if Vip already holds two rows with the same Id.
                sqlstrfindtable = @"CREATE UNIQUE INDEX Idx_Vip_Id ON Vip (Id); ";
                SQLiteHelper.ExecuteNonQuery_Base(sqlstrfindtable);
            }

            base.UpgradePos(version);
        }
    }
}
