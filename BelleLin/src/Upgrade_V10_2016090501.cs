using System.Linq;

namespace BelleLin
{
    public class Upgrade_V10_2016090501 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            string tableinfo_sql = "pragma table_info('RechargeSchemeManage');";
            System.Data.DataSet ds = MiraRen.SQLiteHelper.ExecuteDataSet_Base(tableinfo_sql);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The query string is reused to collect the ALTER statements; clearing it here
                // lets the final check tell whether any statement was appended.
                tableinfo_sql = "";
                // Each check scans every row for an exact, case-sensitive match on the name
                // column, and each later check repeats the scan for its own column.
                bool columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "VipClsCardFlag") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column VipClsCardFlag char(1);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PresentType") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column PresentType char(1);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "PresentIntegral") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column PresentIntegral numeric(14,2);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GiftTicketClsId") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column GiftTicketClsId varchar(6);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GiftValidPeriodFlag") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column GiftValidPeriodFlag char(1);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GiftBeginDate") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column GiftBeginDate varchar(30);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GiftEndDate") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column GiftEndDate varchar(30);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "GiftValidDays") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column GiftValidDays numeric(16,0);";
                }
                columnExists = ds.Tables[0].Rows.Cast<System.Data.DataRow>().Count(t => t["name"].ToString() == "MessageTemplate") > 0;
                if (!columnExists)
                {
                    tableinfo_sql += "alter table RechargeSchemeManage add column MessageTemplate varchar(500);";
                }
                // For example, if only PresentType and MessageTemplate are missing, the string
                // holds those two ALTER statements, each ending in its semicolon, and both run in
                // this one call; with nothing missing the string stays empty and no call is made.
                if (tableinfo_sql != "")
                    MiraRen.SQLiteHelper.ExecuteNonQuery_Base(tableinfo_sql);
            }
        }
    }
}
