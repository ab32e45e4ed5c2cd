/*
 * Creates the ItemOrClsDisplay table in the Base database when sqlite_master shows none. It then
 * moves a comma-separated list of ItemCls ids from the SysSetting row 'System_Retail_rejectCls'
 * into that table and deletes the row. The import is skipped when System_ShowClsflag is '1', and
 * any exception in the step is caught and dropped.
 */
using System;
using System.Linq;
using System.Text;
using MiraRen;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

namespace BelleLin.Sales
{
    class Upgrade_V10_2019030601 : UpgradeHelperBase
    {
        public override void UpgradePos(string version)
        {
            try
            {
                string sql_count = @"Select count(1) From sqlite_master where tbl_name='ItemOrClsDisplay'";
                // The table's presence is the only marker checked, so the import is tried only in
                // the run that creates the table.
                bool IsCount = Int32.Parse(SQLiteHelper.ExecuteScalar_Base(sql_count).ToString()) > 0;

                if (!IsCount)
                { //不存在
                    //创建表
                    SQLiteHelper.ExecuteNonQuery_Base(@"
                     Create  TABLE MAIN.[ItemOrClsDisplay](
                             [FlowId] integer PRIMARY KEY NOT NULL
                            ,[DispalyType] varchar(1) NOT NULL
                            ,[OrginType] varchar(1) NOT NULL
                            ,[ID] varchar(20) NOT NULL
                            ,[Barcode] varchar(16) NULL
                    );");

                    //导入历史数据
                    string sql_historydata = "Select ifnull(value,'') From SysSetting where id='System_Retail_rejectCls'";
                    // ifnull turns a NULL value into an empty string, and an empty list skips the
                    // import.
                    string flowids = SQLiteHelper.GetString(SQLiteHelper.ExecuteScalar_Base(sql_historydata));
                    if (!string.IsNullOrEmpty(flowids))
                    {
                        string orgtype = "0";
                        string sql_count_flag = "Select count(1) From SysSetting where id='System_ShowClsflag' and value='1'";
                        bool IsCount_flag = Int32.Parse(SQLiteHelper.ExecuteScalar_Base(sql_count_flag).ToString()) > 0;
                        if (!IsCount_flag)
                        {
                            string sql_data = string.Empty;
                            // For example, '3,7' splits into "3" and "7"; only the whole string is
                            // trimmed, not each piece.
                            string[] arr_str = flowids.Trim().Split(',');

                            if (arr_str != null && arr_str.Length > 0)
                            {
                                string[] paramNames = new string[arr_str.Length];
                                SQLiteParameter[] parameters = new SQLiteParameter[arr_str.Length];
                                for (int i = 0; i < arr_str.Length; i++)
                                {
                                    // Each id gets its own placeholder, such as @id0 and @id1 for
                                    // two ids, so values are bound as parameters and not pasted
                                    // into the SQL.
                                    paramNames[i] = "@id" + i;
                                    parameters[i] = new SQLiteParameter(paramNames[i], arr_str[i]);
                                }
                                string ids = string.Join(",", paramNames);
                                // Only ids found in ItemCls produce rows. Each row gets
                                // DispalyType '0' and OrginType '0', and SQLite fills FlowId as
                                // the integer primary key.
                                string sql_insert = string.Format(@" insert into ItemOrClsDisplay(DispalyType,OrginType,ID) select '{0}','{1}',Id from ItemCls where id in ({2})", "0", orgtype, ids);
                                SQLiteHelper.ExecuteNonQuery_Base(sql_insert, parameters);

                                //清除历史设置 sysSetting
                                string sql_delete = @"delete from syssetting where trim(id)='System_Retail_rejectCls'";
                                SQLiteHelper.ExecuteNonQuery_Base(sql_delete);

                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
