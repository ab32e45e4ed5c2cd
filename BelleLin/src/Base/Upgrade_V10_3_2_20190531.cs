/*
 * Extends VipCls with SuperItemClsGrantFlag, BeginTime and EndTime, creates the VipClsItemClsGrant
 * table, and adds a row for it to ts_t_transtype_info. The base class step runs last. The column
 * step builds one SQL string from the ALTER statements for the missing columns and runs it in a
 * single ExecuteNonQuery_Base call. The table and the ts_t_transtype_info row are each checked
 * before being added, so a second run creates neither again.
 */
using MiraRen;
using System.Data;
using System.Linq;

namespace BelleLin.Base
{
    /// <summary>
    /// 1.Update【VipCls】表添加【SuperItemClsGrantFlag】、【BeginTime】、【EndTime】字段 
    /// 2.新建表【VipClsItemClsGrant】
    /// </summary>
    public class Upgrade_V10_3_2_20190531 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            //Update【VipCls】表添加【SuperItemClsGrantFlag】、【BeginTime】、【EndTime】字段 
            string sqlStr = "pragma table_info('VipCls');";
            DataSet tableInfoDataSet = SQLiteHelper.ExecuteDataSet_Base(sqlStr);
            if (tableInfoDataSet.Tables[0].Rows.Count > 0)
            {
                bool hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "SuperItemClsGrantFlag".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr = "alter table VipCls add column SuperItemClsGrantFlag char(1) default('0') null ;";
                }

                hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "BeginTime".ToLower()) > 0;
                if (!hasColumn)
                {
                    // += appends this ALTER statement to the text built so far, so several missing
                    // columns go out together in one call.
                    sqlStr += "alter table VipCls add column BeginTime varchar(4) default('') null ;";
                }

                hasColumn = tableInfoDataSet.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "EndTime".ToLower()) > 0;
                if (!hasColumn)
                {
                    sqlStr += "alter table VipCls add column EndTime varchar(4) default('') null;";
                }
                SQLiteHelper.ExecuteNonQuery_Base(sqlStr);
            }

            //新建表【VipClsItemClsGrant】会员卡授权商品类别表
            string sqlstrfindtable = "Select count(1) From sqlite_master where tbl_name='VipClsItemClsGrant'";
            // exisTable is true when the count is 0, that is, when no sqlite_master entry has this
            // table name.
            bool exisTable = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString()) == 0;

            if (exisTable)
            {
                // The table has no primary key, and both columns default to an empty string.
                sqlstrfindtable = @" 
                    CREATE TABLE [VipClsItemClsGrant](
	                    [VipClsId] [varchar](20)  default('') NOT NULL,
	                    [ItemClsId] [varchar](16)  default('') NOT NULL
                    );";

                SQLiteHelper.ExecuteNonQuery_Base(sqlstrfindtable);
            }


            sqlstrfindtable = "select count(1) from ts_t_transtype_info where name='会员卡授权商品类别' and funname='VipClsItemClsGrantEntity'";

            int exisInventoryTable = int.Parse(SQLiteHelper.ExecuteScalar_Base(sqlstrfindtable).ToString());

            // A row is inserted only when the count is 0. It starts with zero status and count, an
            // empty date and time, and maxFlowId '-1'.
            if (exisInventoryTable == 0)
            {
                sqlstrfindtable = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('会员卡授权商品类别','VipClsItemClsGrantEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(sqlstrfindtable);
            }

            base.UpgradePos(version);
        }
    }
}
