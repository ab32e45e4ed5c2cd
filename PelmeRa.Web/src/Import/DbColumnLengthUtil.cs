/*
 * Supplies two static helpers for the import pages. GetColumnLength returns a database table's
 * structure as a DataTable through the MiscBiz proxy. InitImportTools turns an import type key
 * into a new tool object that carries that import's template columns, staging table and
 * validation. The class holds no instance state. Its only field, HidSelectedValue, is static and
 * is neither read nor written by these methods.
 */
using System;
using System.Data;
using System.Web;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;

namespace PelmeRa.Web.Import
{
    /// <summary>
    /// Every member is static. HidSelectedValue is one value per process, so it is shared by every
    /// request and user that touches it.
    /// </summary>
    public class DbColumnLengthUtil
    {
        /// <summary>
        /// H隐藏域value
        /// </summary>
        public static string HidSelectedValue;

        #region 根据表名获取数据库表结构
        /// <summary>
        /// 根据表名获取数据库表结构
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public static DataTable GetColumnLength(string tableName)
        {
            // Any failure is rethrown as a plain Exception whose message carries the whole
            // original text, stack trace included.
            try
            {
                // tableName goes to the proxy exactly as received; nothing here checks it for null
                // or empty.
                return DataBiz<MiscBiz>.Proxy.GetTableInfoByName(tableName);
            }
            catch (Exception e)
            {
                // Callers only ever get the base Exception type, so a catch clause for a narrower
                // exception type will not match failures from this method.
                throw new Exception(e.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Maps an import type key to its tool. Each key matches that tool's ImportTypeName. An
        /// unknown or null key matches no case and returns null, so callers must check the result
        /// before use.
        /// </summary>
        public static ImportToolBase InitImportTools(string ImportType)
        {
            // Starts as null so a key that matches no case falls through the switch and is
            // returned as null.
            ImportToolBase theITool = null;
            // String matching is exact and case-sensitive: "vip" or "Vip " matches nothing. A null
            // key matches no case and throws nothing here.
            switch (ImportType)
            {
                // Each call builds a fresh tool instance, so no tool state carries over between
                // imports.
                case "Branch":
                    theITool = new ImportToolBranch();
                    break;
                case "BranchRegion":
                    theITool = new ImportToolBranchRegion();
                    break;

                case "Customer":
                    theITool = new ImportToolCustomer();
                    break;
                case "CustomerItemPrice":
                    theITool = new ImportToolCustomerItemPrice();
                    break;
                case "CustomerRegion":
                    theITool = new ImportToolCustomerRegion();
                    break;

                case "ItemBranch":
                    theITool = new ImportToolItemBranch();
                    break;
                case "ItemBrand":
                    theITool = new ImportToolItemBrand();
                    break;
                case "ItemCls":
                    theITool = new ImportToolItemCls();
                    break;
                case "Item":
                    theITool = new ImportToolItem();
                    break;
                case "ItemSup":
                    theITool = new ImportToolItemSup();
                    break;

                case "Supplier":
                    theITool = new ImportToolSupplier();
                    break;
                case "SupplierRegion":
                    theITool = new ImportToolSupplierRegion();
                    break;

                case "BeginAccountSettings":
                    theITool = new ImportToolBeginAccountSettings();
                    break;

                case "Vip":
                    theITool = new ImportToolVip();
                    break;
                case "VipCls":
                    theITool = new ImportToolVipCls();
                    break;
                case "VipRegion":
                    theITool = new ImportToolVipRegion();
                    break;
                // This tool also adds and fills an encrypted-password column while
                // ValidateColumnLength runs.
                case "VipPwd":
                    theITool = new ImportToolVipPwd();
                    break;
                case "ItemBarcode":
                    theITool = new ImportToolItemBarcode();
                    break;
                case "ItemBarcodeUnit":
                    theITool = new ImportToolItemBarcodeUnit();
                    break;
                case "Deposit":
                    theITool = new ImportToolDeposit();
                    break;
                case "VipConsumeItem":
                    theITool = new ImportToolVipConsumeItem();
                    break;
                case "DeliveryItem":
                    theITool = new ImportToolDeliveryItem();
                    break;
                case "VipOld":
                    theITool = new ImportToolVipOld();
                    break;
            }
            // Returns either a new tool for a known key or null.
            return theITool;
        }
    }
}
