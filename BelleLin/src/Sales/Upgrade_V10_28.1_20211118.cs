using System.Data.SQLite;
using MiraRen;
using System.Linq;
namespace BelleLin.Sales
{
    /// <summary>
    /// Adds Id indexes to EvtatixRetail and EvtatixRetailEntry in the sales database.
    /// </summary>
    public class Upgrade_V10_28_1_20211118 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {

            #region 预订单单表 Idx_EvtatixRetail_Id
            string chkSql = "select count(1) from sqlite_master where name='Idx_EvtatixRetail_Id' and type ='index'";
            bool indexMissing = int.Parse(SQLiteHelper.ExecuteScalar_Sale(chkSql, null).ToString()) == 0;
            if (indexMissing)
            {
                // CREATE INDEX fails if EvtatixRetail itself does not exist, because only the index
                // name is checked.
                chkSql = "CREATE INDEX Idx_EvtatixRetail_Id ON EvtatixRetail (Id); ";
                SQLiteHelper.ExecuteNonQuery_Sale(chkSql, null);
            }
            #endregion

            #region 预订单单身 Idx_EvtatixRetailEntry_Id
            chkSql = "select count(1) from sqlite_master where name='Idx_EvtatixRetailEntry_Id' and type ='index'";
            indexMissing = int.Parse(SQLiteHelper.ExecuteScalar_Sale(chkSql, null).ToString()) == 0;
            if (indexMissing)
            {
                chkSql = "CREATE INDEX Idx_EvtatixRetailEntry_Id ON EvtatixRetailEntry (Id); ";
                SQLiteHelper.ExecuteNonQuery_Sale(chkSql, null);
            }
            #endregion


            base.UpgradePos(version);
        }
    }
}
