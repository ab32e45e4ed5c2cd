/*
 * Adds PicWidth and PicHeight varchar(5) columns to POSTemplatePic when they are missing, then
 * replaces the POSTemplatePicEntity row in ts_t_transtype_info with a fresh one. The column checks
 * are skipped when the table does not exist, but the row rewrite runs regardless. The base
 * UpgradePos is not called.
 */
using System;
using System.Data;
using System.Linq;
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2017102001 : UpgradeHelperBase
	{
		public override void UpgradePos(string version)
		{
            string sql = "pragma table_info('POSTemplatePic');";
            var ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(sql, null);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Names are compared exactly here, without the lowercasing used in the other
                // upgrades.
                var isHavePicWidth = (from DataRow dr in ds.Tables[0].Rows
                              where dr["name"].ToString() == "PicWidth"
                              select dr).Count() > 0;

                if (!isHavePicWidth)
                {
                    sql = "alter table POSTemplatePic add column PicWidth varchar(5) NULL;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }


                var isHavePicHeight = (from DataRow dr in ds.Tables[0].Rows
                              where dr["name"].ToString() == "PicHeight"
                              select dr).Count() > 0;

                if (!isHavePicHeight)
                {
                    sql = "alter table POSTemplatePic add column PicHeight varchar(5) NULL;";
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);
                }
            }

            #region 小票头图片打印调整
            object countResult;
            string tableSql = "select count(1) from ts_t_transtype_info where funname='POSTemplatePicEntity'";
            countResult = MiraRen.SQLiteHelper.ExecuteScalar_Base(tableSql, null);
            int count = int.Parse(countResult.ToString());
            // The condition holds for any int, so every run deletes all POSTemplatePicEntity rows,
            // whatever their name. It then inserts one new row, which resets laststatus and
            // lastcount to 0 and maxFlowId to '-1'.
            if (!string.IsNullOrEmpty(count.ToString()))
            {
                // Deleting before the insert leaves exactly one row for this funname, even if
                // several existed.
                tableSql = @"delete from  ts_t_transtype_info where  funname='POSTemplatePicEntity'";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableSql, null);

                tableSql = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('小票票头与票尾图片打印','POSTemplatePicEntity',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableSql, null);
            }

            #endregion
        }
	}
}
