/*
 * Creates the InvoicePrintTemplate table in the base database when it is missing. It then
 * registers the template in ts_t_transtype_info under the name 发票打印模板 and funname
 * InvoicePrintTemplateEntity, unless such a row already exists.
 */
using System.Linq;
using MiraRen;
namespace BelleLin
{
    /// <summary>
    /// 添加发票模板表
    /// </summary>
    public class Upgrade_V10_2016062401 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string sql = @"Select count(1) From sqlite_master where tbl_name='InvoicePrintTemplate'";
            bool exists = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString()) > 0;
            if (!exists)
            {
                // The sqlite_master count and IF NOT EXISTS both guard this create. Either one
                // alone skips it when the table is already there.
                SQLiteHelper.ExecuteNonQuery_Base(@"
                     Create TABLE IF NOT EXISTS InvoicePrintTemplate(
                             [Id] varchar(20) PRIMARY KEY NOT NULL
                            ,[Name] varchar(255) NOT NULL
                            ,[Context] NTEXT
                            ,[DetailItemRowHeight] decimal(12,2)
                            ,[BranchGrantFlag] char(1)
                            ,[DefaultValue] char(1)
                    );");
            }
            //在ts_t_transtype_info添加发票打印模板信息
            sql = @"select count(1) from ts_t_transtype_info where name='发票打印模板' and funname='InvoicePrintTemplateEntity'";
            int x = int.Parse(SQLiteHelper.ExecuteScalar_Base(sql).ToString());
            // An int's string form is never empty, so only x == 0 decides whether the registration
            // row is inserted.
            if (!string.IsNullOrEmpty(x.ToString()) && x == 0)
            {
                // The new row starts with status and count 0, an empty date and time, and
                // maxFlowId '-1'. The same -1 value is written for VipEntity in the 2016080501
                // step.
                sql = @"insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('发票打印模板','InvoicePrintTemplateEntity',0,0,'','','-1')";
                SQLiteHelper.ExecuteNonQuery_Base(sql);
            }
        }
    }
}
