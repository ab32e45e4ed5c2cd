/*
 * Creates ItemBarcode in the base database when sqlite_master has no entry with that name. Each
 * row pairs an ItemId with a Barcode of up to 16 characters, and nothing in the schema stops
 * several rows sharing one ItemId.
 */
using MiraRen;

namespace BelleLin
{
    /// <summary>
    /// 添加商品多条码表
    /// </summary>
    public class Upgrade_V10_2016080101 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = @"Select count(1) From sqlite_master where tbl_name='ItemBarcode'";
            bool exists = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString()) > 0;
            if (!exists)
            {
                // FlowId is an integer primary key, so SQLite assigns it when an insert leaves it
                // out.
                SQLiteHelper.ExecuteNonQuery_Base(@"
                     Create  TABLE MAIN.[ItemBarcode](
                             [FlowId] integer PRIMARY KEY NOT NULL
                            ,[ItemId] varchar(20)
                            ,[Barcode] varchar(16)
                    );");
            }
        }
    }
}
