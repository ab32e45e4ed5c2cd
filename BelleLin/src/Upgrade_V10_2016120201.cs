/*
 * Creates the EnquiryTemplate and EnquiryTemplateEntry tables in the base database when they are
 * absent. It then registers an EnquiryTemplateEntity row in ts_t_transtype_info unless a row with
 * the same name and funname already exists. Each of the three parts has its own check, so a partly
 * finished run completes on the next call without creating duplicates.
 */
using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2016120201 : UpgradeHelperBase
    {
        /// <summary>
        /// 增加要货模板
        /// </summary>
        /// <param name="version"></param>
        public override void UpgradePos(string version)
        {
            string sql = "Select count(1) From sqlite_master where tbl_name='EnquiryTemplate'";
            object enquiryTemplateCount = MiraRen.SQLiteHelper.ExecuteScalar_Base(sql);
            bool bHaveTable = int.Parse(enquiryTemplateCount.ToString()) > 0;
            // Any sqlite_master entry tied to the name counts, so an existing table is left as it
            // is, whatever its columns.
            if (!bHaveTable)
            {
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"
                    Create  TABLE MAIN.[EnquiryTemplate](
                    [Id] char(16) PRIMARY KEY NOT NULL
                    ,[Name] varchar(20) NOT NULL
                    ,[OperId] char(8) NOT NULL
                    ,[OperDate] varchar(23) NOT NULL
                    ,[OperBranchId] char(20) NOT NULL
                    ,[Memo] varchar(200)
                    );");
            }
            string sql2 = "Select count(1) From sqlite_master where tbl_name='EnquiryTemplateEntry'";
            object enquiryTemplateEntryCount = MiraRen.SQLiteHelper.ExecuteScalar_Base(sql2);
            bool bHaveTable2 = int.Parse(enquiryTemplateEntryCount.ToString()) > 0;
            if (!bHaveTable2)
            {
                // TemplateId is varchar(20) while EnquiryTemplate.Id is char(16), and no foreign
                // key links the two tables.
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(@"
                    Create  TABLE MAIN.[EnquiryTemplateEntry](
                    [FlowId] integer PRIMARY KEY AUTOINCREMENT NOT NULL
                    ,[Sequence] int NOT NULL
                    ,[TemplateId] varchar(20) NOT NULL
                    ,[ItemId] varchar(20) NOT NULL
                    ,[MinActualQty] numeric(14,3) NOT NULL
                    ,[MaxActualQty] numeric(14,3) NOT NULL
                    ,[Memo] varchar(200) 
                    );");
            }

            // Both name and funname must match; a row with this funname under another name does
            // not count, so a second row would be inserted.
            string _sql = @"select count(1) from ts_t_transtype_info where name='要货模板' and funname='EnquiryTemplateEntity'";
            int _obj = int.Parse(MiraRen.SQLiteHelper.ExecuteScalar_Base(_sql).ToString());
            // _obj is an int, so its text is never empty, and the test comes down to _obj == 0.
            if (!string.IsNullOrEmpty(_obj.ToString()) && _obj == 0)
            {
                // maxFlowId starts at '-1', the same value the Item step writes for ItemEntity,
                // and laststatus and lastcount start at 0.
                _sql = "insert into ts_t_transtype_info(name,funname,laststatus,lastcount,lastdate,lasttime,maxFlowId) values('要货模板','EnquiryTemplateEntity',0,0,'','','-1')";
                MiraRen.SQLiteHelper.ExecuteNonQuery_Base(_sql);
            }
        }
    }
}
