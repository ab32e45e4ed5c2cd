/*
 * Creates the VipSettle table in the sales database when sqlite_master has no entry for it; an
 * existing table is left as it is, whatever its columns.
 */
namespace BelleLin
{
    /// <summary>
    /// 新增会员结算表
    /// </summary>
    class Upgrade_V10_2016122601 : UpgradeHelperSale
    {
        public override void UpgradePos(string version)
        {
            string sql = "Select count(1) From sqlite_master where tbl_name='VipSettle'";
            object countResult = MiraRen.SQLiteHelper.ExecuteScalar_Sale(sql);
            // count(1) returns one row, with 0 when the table is absent; any entry tied to
            // VipSettle, whether table or index, counts as present.
            bool tableMissing = int.Parse(countResult.ToString()) == 0;
            if (tableMissing)
            {
                // UniquenessStr is the primary key, so two settlements with the same string cannot
                // both be stored, and every column is NOT NULL.
                sql = @"
                  CREATE TABLE VipSettle (
                            [UniquenessStr] VARCHAR(40)  PRIMARY KEY  NOT NULL, 
                            [vipId] VARCHAR(20) NOT NULL, 
                            [SettleAmt] numeric(14,2) NOT NULL, 
                            [OperId] VARCHAR(20) NOT NULL, 
                            [OperDate] VARCHAR(30) NOT NULL, 
                            [PayWay] VARCHAR(5) NOT NULL, 
                            [BranchId] VARCHAR(30) NOT NULL
                      );  ";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Sale(sql);
            }
        }
    }
}
