using MiraRen;
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace BelleLin.Base
{
    class Upgrade_V10_2018110701 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {           
            string sql = "pragma table_info('RechargeSchemeManage');";
            DataSet ds = SQLiteHelper.ExecuteDataSet_Base(sql, null);

            if (ds.Tables[0].Rows.Count > 0)
            {
                bool isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "CashFlag".ToLower()) > 0;
                if (!isNameField)
                {
                    sql = "alter table RechargeSchemeManage add column CashFlag varchar(1);";              
                    // Each update must follow its alter in the string because it writes to the
                    // column being added. Rows with any other PresentType keep NULL in that
                    // column.
                    sql += "update RechargeSchemeManage set CashFlag='1' where PresentType = '0';";
                }

                isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "GiftTicketFlag".ToLower()) > 0;
                if (!isNameField)
                {                    
                    sql += "alter table RechargeSchemeManage add column GiftTicketFlag varchar(1);";                    
                    sql += "update RechargeSchemeManage set GiftTicketFlag='1' where PresentType = '1';";
                }

                isNameField = ds.Tables[0].Rows.Cast<DataRow>().Count(t => t["name"].ToString().ToLower() == "IntegralFlag".ToLower()) > 0;
                if (!isNameField)
                {                    
                    sql += "alter table RechargeSchemeManage add column IntegralFlag varchar(1);";                    
                    sql += "update RechargeSchemeManage set IntegralFlag='1' where PresentType = '2';";
                }
                SQLiteHelper.ExecuteNonQuery_Base(sql, null);
            }


            base.UpgradePos(version);
        }
    }
}
