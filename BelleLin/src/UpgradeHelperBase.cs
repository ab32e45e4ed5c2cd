/*
 * Defines the base for schema upgrade steps that run against the SQLite base database. A subclass
 * overrides UpgradePos, or UpgradeTrans, to apply one change set; both defaults do nothing.
 * FileVersionNumber builds a dotted version string from the subclass's own type name. The
 * constructor sets the base connection string before any instance call runs. The static helpers
 * record the applied version in SysSetting, create the Temp_Deleted tables, and drop a fixed list
 * of tables from the base database.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using MiraRen;

namespace BelleLin
{
    /// <summary>
    /// 升级程序操作基类
    /// </summary>
    public abstract class UpgradeHelperBase : SQLiteHelper
    {
        /// <summary>
        /// Read-only and not stored: it is rebuilt from the runtime type on every access, so it
        /// works only when the type name starts with the eight-character prefix "Upgrade_".
        /// </summary>
        public string FileVersionNumber
        {
            get
            {
                // The type name is "Upgrade_" followed by the tag. For Upgrade_V10_2016032901 the
                // 14-character tag "V10_2016032901" becomes "V10.2016032901", then dots are
                // inserted at offsets 8, 11 and 14 to give "V10.2016.03.29.01". A longer tag such
                // as "V10_13_8_20200630" already names its parts and gives "V10.13.8.20200630".
                string result = this.GetType().Name.Substring(8).Replace("_", ".");
                // Only the 14-character form gets extra dots. Each insert measures from the latest
                // dot, so every offset counts from the start of the part the previous insert
                // created.
                if (result.Length == 14)
                {
                // The first dot is at index 3, so the new dot goes at 3+1+4 = 8, right after the
                // four-digit year: "V10.2016.032901".
                result = result.Insert((result.LastIndexOf(".") + 1) + 4, ".");
                // The latest dot is now at 8, so this dot goes at 11: "V10.2016.03.2901".
                result = result.Insert((result.LastIndexOf(".") + 1) + 2, ".");
                // The latest dot is now at 11, so this dot goes at 14: "V10.2016.03.29.01".
                result = result.Insert((result.LastIndexOf(".") + 1) + 2, ".");
                }
                return result;
            }
        }

        /// <summary>
        /// Instance helper calls need this connection string. The static methods can run without an
        /// instance, so UpdateSqliteBase makes the same call itself.
        /// </summary>
        protected UpgradeHelperBase()
        {
            CreateConnectionString_Base();
        }

        #region 1) 初始化相关操作

        /// <summary>
        /// 总部升级
        /// </summary>
        public virtual void UpgradeTrans()
        { }

        /// <summary>
        /// 门店升级
        /// </summary>
        public virtual void UpgradePos(string version)
        { }

        ///<summary>
        /// 更新SysSetting中的版本信息
        ///</summary>
        ///<param name="version"></param>
        public static void UpgradePosVersion(string version)
        {
            // Counts the rows with this id, so the count is 0 when the version row is absent.
            string sql = @"select count(1) from SysSetting where id='System_Version_SQL'";
            int count = int.Parse(ExecuteScalar_Base(sql).ToString());
            //判读Syssetting是否存在指定版本
            if (!string.IsNullOrEmpty(count.ToString()) && count > 0)
            {
                // Only Value changes, so the name, the flag and the description of an existing row
                // stay as they are.
                sql = "update SysSetting set value=@version where Id='System_Version_SQL'";
            }
            else
            {
                // The values are given by position, with no column list, so they must match
                // SysSetting's column order: id, name, value, flag '1' and an empty description.
                sql = "insert into SysSetting values ('System_Version_SQL','版本信息',@version,'1','')";
            }
            // The version is passed as a parameter. A null version is stored as an empty string.
            ExecuteNonQuery_Base(sql, new SQLiteParameter[] { new SQLiteParameter("@version", version ?? "") });
        }

        /// <summary>
        /// Creates three tables keyed by one, two and three Id columns, with the same table_name
        /// and Func fields. IF NOT EXISTS lets repeat calls leave existing tables and rows
        /// untouched.
        /// </summary>
        public static void UpdateSqlite()
        {
            string sql = @"CREATE TABLE IF NOT EXISTS Temp_Deleted(
                         [Id] varchar(50) NOT NULL,
                         [table_name] varchar(50) NULL,
                         [Func] varchar(1) NULL,
                         Primary Key(Id)) ";
            ExecuteNonQuery_Base(sql);
            sql = @"CREATE TABLE IF NOT EXISTS Temp_Deleted2(
                         [Id] varchar(50) NOT NULL,
                         [Id2] varchar(50) NOT NULL,
                         [table_name] varchar(50) NULL,
                         [Func] varchar(1) NULL,
                         Primary Key(Id,Id2)) ";
            ExecuteNonQuery_Base(sql);
            sql = @"CREATE TABLE IF NOT EXISTS Temp_Deleted3(
                         [Id] varchar(50) NOT NULL,
                         [Id2] varchar(50) NOT NULL,
                         [Id3] varchar(50) NOT NULL,
                         [table_name] varchar(50) NULL,
                         [Func] varchar(1) NULL,
                         Primary Key(Id,Id2,Id3)) ";
            ExecuteNonQuery_Base(sql);
        }

        /// <summary>
        /// 删除基础库中未使用的表
        /// </summary>
        public static void UpdateSqliteBase()
        {
            // Static, so the constructor may not have run. This call sets the base connection
            // string before the first query.
            CreateConnectionString_Base();
            string sql = "";

            //会员积分流水表VipPhoto(积分表)
            sql = "pragma table_info('VipPhoto');";
            DataSet ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipPhoto;";
                ExecuteNonQuery_Base(sql);
            }
            //SysLog（订货日志表）未使用
            sql = "pragma table_info('SysLog');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table SysLog;";
                ExecuteNonQuery_Base(sql);
            }
            //与支付宝对账的表 未使用
            sql = "pragma table_info('PayAndCheckAccountFlow');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table PayAndCheckAccountFlow;";
                ExecuteNonQuery_Base(sql);
            }
            //操作员操作日志未使用
            sql = "pragma table_info('UserLog');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table UserLog;";
                ExecuteNonQuery_Base(sql);
            }
            //零售单
            sql = "pragma table_info('Retail');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Retail;";
                ExecuteNonQuery_Base(sql);
            }
            //零售单明细
            sql = "pragma table_info('RetailEntry');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table RetailEntry;";
                ExecuteNonQuery_Base(sql);
            }
            //零售单结算
            sql = "pragma table_info('RetailPay');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table RetailPay;";
                ExecuteNonQuery_Base(sql);
            }
            //取消零售单的客户表
            sql = "pragma table_info('RetailCustomer');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table RetailCustomer;";
                ExecuteNonQuery_Base(sql);
            }
            //取消无用的VipCashFlow
            sql = "pragma table_info('VipCashFlow');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipCashFlow;";
                ExecuteNonQuery_Base(sql);
            }
            //取消无用的RetailCustomer
            sql = "pragma table_info('RetailCustomer');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table RetailCustomer;";
                ExecuteNonQuery_Base(sql);
            }
            //取消无用的VipCashFlow
            sql = "pragma table_info('VipCashFlow');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipCashFlow;";
                ExecuteNonQuery_Base(sql);
            }
            //支付宝零售单明细（取消）
            sql = "pragma table_info('ZFBRetailEntry');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ZFBRetailEntry;";
                ExecuteNonQuery_Base(sql);
            }
            //会员充值
            sql = "pragma table_info('VipRecharge');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipRecharge;";
                ExecuteNonQuery_Base(sql);
            }
            //会员充值明细
            sql = "pragma table_info('VipRechargeEntry');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipRechargeEntry;";
                ExecuteNonQuery_Base(sql);
            }
            //会员结算
            sql = "pragma table_info('VipSettle');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipSettle;";
                ExecuteNonQuery_Base(sql);
            }
            //会员付款方式
            sql = "pragma table_info('VipCardPay');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipCardPay;";
                ExecuteNonQuery_Base(sql);
            }
            //会员结算付款方式
            sql = "pragma table_info('VipSettlePay');";
            ds = ExecuteDataSet_Base(sql);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipSettlePay;";
                ExecuteNonQuery_Base(sql);
            }
        }

        #endregion
    }
}
