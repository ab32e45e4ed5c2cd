using System;
using System.Data.SQLite;
using System.Linq;
using MiraRen;
namespace BelleLin
{
    /// <summary>
    /// Base class for steps that upgrade the sales database. The derived class name carries the
    /// version that FileVersionNumber reads.
    /// </summary>
    public abstract class UpgradeHelperSale:SQLiteHelper
    {
        /// <summary>
        /// 程序版本号
        /// </summary>
        public string FileVersionNumber
        {
            // The getter parses the class name, so a class must be named Upgrade_ followed by its
            // tag.
            get
            {
                // Upgrade_V10_2017090801 gives "V10_2017090801", which becomes "V10.2017090801".
                var version =this.GetType().Name.Substring(8).Replace("_",".");
                // Only a 14-character dated tag gets its date split; a longer tag such as
                // "V10_16_1_20210130" already names its parts and gives "V10.16.1.20210130".
                if (version.Length == 14)
                {
                // Each insert is placed relative to the last dot, which moves after every insert.
                // For the example above, this step gives "V10.2017.090801".
                version = version.Insert(version.LastIndexOf(".") + 5, ".");
                // For the example, this gives "V10.2017.09.0801".
                version = version.Insert(version.LastIndexOf(".") + 3, ".");
                // For the example, the result is "V10.2017.09.08.01".
                version = version.Insert(version.LastIndexOf(".") + 3, ".");
                }
                // The name is read again on every get, so nothing is cached. "Upgrade_" is 8
                // characters, so a class name shorter than 8 makes Substring throw
                // ArgumentOutOfRangeException, and a name of exactly 8 returns an empty string.
                // The 14-character test checks length only. "V1_0_201709081" also has 14
                // characters and becomes "V1.0.2017.09.08.1", because each insert counts from
                // whatever dot is last.
                return version;
            }
        }
        #region 辅助处理
        /// <summary>
        /// Every step builds the sales connection string when it is constructed, before any _Sale
        /// helper call runs.
        /// </summary>
        protected UpgradeHelperSale()
        {
            // UpdateSqliteSale repeats this call because it is static and can run before any step
            // instance exists.
            CreateConnectionString_Sale();
        }
        /// <summary>
        /// The base implementation does nothing. Overrides call base.UpgradePos last, so any shared
        /// work added here runs after the step's own changes.
        /// </summary>
        public virtual void UpgradePos(string version)
        {

        }
        /// <summary>
        /// 交班库升级脚本
        /// </summary>
        public virtual void UpgradeTrans()
        {

        }

        /// <summary>
        /// Returns true if SysSetting already has a row with this id. The key is passed as a
        /// parameter, not spliced into the SQL.
        /// </summary>
        protected bool IsExistsByKey(string key)
        {
            // Any count above zero gives true, including a count of several rows sharing the id.
            // Convert.ToInt32 turns a null scalar into 0, so a null result reads as false rather
            // than throwing.
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar_Sale("Select count(1) from SysSetting where id = @key ", new SQLiteParameter[] { new SQLiteParameter("@key", key) })) > 0;
        }

        /// <summary>
        /// 删除多余表，解决一起遗留问题
        /// </summary>
        public static void UpdateSqliteSale()
        {
            // This is needed here because the method is static: no constructor has necessarily run
            // to build the sales connection string.
            CreateConnectionString_Sale();
            // sql and chkSql are reassigned before every use below, so no text from one table's
            // block carries into the next.
            string sql = "";
            string chkSql = "pragma table_info('Payment');";
            var ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            // A table is dropped only when this check passes. Each table gets its own
            // check-and-drop pair, so removing or adding a name does not affect the others.
            if (ds.Tables.Count > 0)
            {
                // Drop Table is written without IF EXISTS, so whether the statement is issued
                // depends entirely on the probe just above.
                sql = "Drop Table Payment;";
                // The helper's return value is discarded, so the method reports neither which
                // tables it removed nor how many.
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ItemBrand');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            // From here on, every block repeats the Payment pattern: reassign chkSql, probe, test
            // ds.Tables.Count, then drop by name.
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ItemBrand;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // PromotionEntry is probed and dropped long before Promotion. Because each block
            // stands alone, list order only fixes the sequence of DROP statements, not which
            // tables end up removed.
            chkSql = "pragma table_info('PromotionEntry');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table PromotionEntry;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ItemCls');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ItemCls;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('Currency');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Currency;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('DictTable');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table DictTable;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('Operator');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Operator;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // The probe and drop for SysSetting run like any other block. Nothing in this method
            // recreates the table afterwards.
            chkSql = "pragma table_info('SysSetting');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                // SysSetting is dropped here, so IsExistsByKey fails on the sales database after
                // this method runs, unless the table is created again.
                sql = "Drop Table SysSetting;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('VipCls');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipCls;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('Branch');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Branch;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('Promotion');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Promotion;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('Unit');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Unit;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ItemPic');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ItemPic;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('InvoicePrintTemplate');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table InvoicePrintTemplate;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ItemBarcode');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ItemBarcode;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ItemBarcodeUnit');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ItemBarcodeUnit;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ItemBarcodeUnitBranch');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ItemBarcodeUnitBranch;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('POSTemplatePic');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table POSTemplatePic;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('BulletinContent');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table BulletinContent;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // This drops only the sales copy. The base copy of VipClsDiscount is handled by
            // Upgrade_V10_2017090801.
            chkSql = "pragma table_info('VipClsDiscount');";
            // The _Sale helper is used here too, so only the sales database is probed and changed
            // by this block.
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipClsDiscount;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('EnquiryTemplate');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table EnquiryTemplate;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('EnquiryTemplateEntry');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table EnquiryTemplateEntry;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // Like every probe in this method, this one runs on the sales connection built at the
            // start of the method.
            chkSql = "pragma table_info('SysHotKeyConfig');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                // The hotkey table is dropped from the sales database. Upgrade_V10_2018062701
                // writes its hotkey row to the base database.
                sql = "Drop Table SysHotKeyConfig;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('VipCreditBranchGrant');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipCreditBranchGrant;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('GiftTicketCls');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table GiftTicketCls;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // The table name is used exactly as written in both statements, so it must match the
            // stored table name for the probe and the drop to find it.
            chkSql = "pragma table_info('EvtatixItem');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table EvtatixItem;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // Vip is dropped after VipCls, VipClsDiscount and VipCreditBranchGrant. With
            // independent blocks, a Vip table is still removed if none of those related tables was
            // present.
            chkSql = "pragma table_info('Vip');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Vip;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // Item is dropped after ItemBarcode, ItemBranch-related tables and ItemPic have had
            // their own independent probes. No block reads data from another before dropping.
            chkSql = "pragma table_info('Item');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Item;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ts_t_transtype_info');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ts_t_transtype_info;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ReserveItemSetting');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ReserveItemSetting;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // Each probe is a separate round trip through ExecuteDataSet_Sale, so this method
            // issues one query per listed table even when none of them exists.
            chkSql = "pragma table_info('SysMacAddr');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table SysMacAddr;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('POSTemplate');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table POSTemplate;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('RechargeSchemeManage');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table RechargeSchemeManage;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('BranchManageScope');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table BranchManageScope;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('BranchManageScopeEntry');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table BranchManageScopeEntry;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // ItemBranch appears here, far from the other Item tables. Its position has no effect,
            // because no block depends on an earlier one.
            chkSql = "pragma table_info('ItemBranch');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ItemBranch;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('VipClsBranchGrant');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipClsBranchGrant;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('VipBaseIntegral');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipBaseIntegral;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('VipMultipleIntegral');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipMultipleIntegral;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // After a successful run, a second call finds none of these tables and issues no
            // drops, since every probe fails the Tables.Count test.
            chkSql = "pragma table_info('VipReferComSetting');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table VipReferComSetting;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // The three Temp_Deleted tables are checked one at a time, so any subset of them can
            // be present.
            chkSql = "pragma table_info('Temp_Deleted');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Temp_Deleted;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('Temp_Deleted2');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Temp_Deleted2;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('Temp_Deleted3');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table Temp_Deleted3;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // GiftTicketActivityEntry is handled separately from GiftTicketCls earlier in the
            // list. Each name still gets its own probe.
            chkSql = "pragma table_info('GiftTicketActivityEntry');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table GiftTicketActivityEntry;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            chkSql = "pragma table_info('ComboItem');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                // ComboItem is dropped before its entry tables. No foreign keys are declared in
                // the shown code, so this order is not required.
                sql = "Drop Table ComboItem;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // ComboItemEntry is probed on its own, so it is dropped even if ComboItem was absent
            // and its block was skipped.
            chkSql = "pragma table_info('ComboItemEntry');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ComboItemEntry;";
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }

            // This is the last table in the list. A table added after it runs only if every
            // earlier block returned without throwing.
            chkSql = "pragma table_info('ComboItemEntryReplace');";
            ds = SQLiteHelper.ExecuteDataSet_Sale(chkSql, null);
            if (ds.Tables.Count > 0)
            {
                sql = "Drop Table ComboItemEntryReplace;";
                // The method ends without recreating any of the dropped tables and without any
                // step after the final drop.
                SQLiteHelper.ExecuteNonQuery_Sale(sql, null);
            }
        }
        #endregion
    }
}
