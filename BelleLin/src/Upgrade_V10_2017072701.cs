/*
 * Creates the POSTemplatePic table when no sqlite_master entry references it, registers
 * POSTemplatePicEntity in ts_t_transtype_info, then calls the base UpgradePos.
 * Upgrade_V10_2017102001 later adds two columns to this table and rewrites the same transtype row.
 */
using MiraRen;

namespace BelleLin
{
	public class Upgrade_V10_2017072701 : UpgradeHelperBase
	{
        public override void UpgradePos(string version)
        {

            #region 小票头图片
            //检查是否有POSTemplatePic这个表


            string sql = "Select count(1) From sqlite_master where tbl_name='POSTemplatePic'";
            // Without a type filter, an index or trigger on POSTemplatePic also counts, and in
            // that case the create is skipped.
            bool tableMissing = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(sql, null).ToString()) == 0;

            if (tableMissing)
            {
                // "if not exists" also guards the create by itself. Id is declared INTEGER primary
                // key, so it aliases the rowid and SQLite fills it in when an insert omits it.
                sql = @"
                    create table if not exists [POSTemplatePic]
                    (
	                    [Id] INTEGER primary key,
	                    [TemplateId] [numeric](16, 0) not null,
	                    [OperId] [varchar](20) NULL DEFAULT ( '' ),
	                    [Position] [varchar](20),
	                    [FileData] image not null
                    )";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(sql, null);

            }

            object countResult;
            string tableSql = "select count(1) from ts_t_transtype_info where name='小票票头与票尾图片打印' and funname='POSTemplatePicEntity'";
            countResult = MiraRen.SQLiteHelper.ExecuteScalar_Base(tableSql, null);
            int count = int.Parse(countResult.ToString());
            if (!string.IsNullOrEmpty(count.ToString()) && count == 0)
            {
                tableSql = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('小票票头与票尾图片打印','POSTemplatePicEntity',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableSql, null);
            }

            #endregion

            base.UpgradePos(version);
        }
	}
}
