/*
 * Supports the auto-purchase save: it clears the import data kept in the Redis-backed session,
 * moves supplier-direct lines from GlobalAutoPurchase.GridDate into ZPGridDate, and then stamps
 * sheet numbers on both tables. PartToZPDetail must run before AddSheetIdToDetail, because the
 * direct lines get PZ numbers only once they are in ZPGridDate.
 */
using System.Data;
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Purchase;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// The steps of the auto-purchase save that the other parts call: clearing the import session,
    /// splitting off the supplier-direct lines and numbering the sheets.
    /// </summary>
    public partial class AutoPurchaseController : BasePageController
    {
        /// <summary>
        /// 清除导入留在 session 中的条目、主键、状态与错误商品
        /// </summary>
        public bool ClearSession()
        {
            this.SessionExt().RemoveSession(ENTRY_LIST_SESS_ID);
            this.SessionExt().RemoveSession(ENTRY_PK_LIST_SESS_ID);
            this.SessionExt().RemoveSession(ENTRY_STATUS_SESS_ID);
            // Only this last removal decides the return value, so true means an ErrorItem entry
            // was present.
            return this.SessionExt().RemoveSession("ErrorItem");
        }

        /// <summary>
        /// 采购时, 供应商对该门店直送(直通设置 ZP)的商品行移到 ZPGridDate, 生成直通单而不是采购订单
        /// </summary>
        private void PartToZPDetail()
        {
            DataTable all = GlobalAutoPurchase.GridDate;
            // Clone copies the columns without rows, so the direct lines keep the same layout.
            DataTable zp = all.Clone();
            // Select() returns an array snapshot, so removing rows from all.Rows inside the loop
            // does not disturb the iteration.
            foreach (DataRow row in all.Select())
            {
                DataTable branches = DeliveryItemZCBiz.Proxy.GetDeliveryItemBranchBySupplierIdAndItemId(
                    BaseUtil.VarToStr(row["SupplierId"]).Trim(), "ZP", BaseUtil.VarToStr(row["ItemId"]).Trim(), BaseUtil.VarToStr(row["Barcode"]).Trim());
                string branchId = BaseUtil.VarToStr(row["BranchId"]).Trim();
                if (branches.Select().Any(b => BaseUtil.VarToStr(b["BranchId"]).Trim() == branchId))
                {
                    // The row is copied before it is removed, while it still holds its values.
                    zp.ImportRow(row);
                    all.Rows.Remove(row);
                }
            }
            // Null when no line is direct, which makes NumberSheets skip the PZ pass.
            GlobalAutoPurchase.ZPGridDate = zp.Rows.Count > 0 ? zp : null;
        }

        /// <summary>
        /// 给每个(机构, 供应商)的行取一个单号: 采购订单 PO / 预退 PY, 直送部分 PZ
        /// </summary>
        private void AddSheetIdToDetail()
        {
            // SheetType "0" numbers PO sheets; any other value numbers PY sheets.
            NumberSheets(GlobalAutoPurchase.GridDate, GlobalAutoPurchase.SheetType == "0" ? "PO" : "PY");
            NumberSheets(GlobalAutoPurchase.ZPGridDate, "PZ");
        }

        private static void NumberSheets(DataTable lines, string sheetType)
        {
            if (lines == null)
            {
                return;
            }
            if (!lines.Columns.Contains("SheetId"))
            {
                lines.Columns.Add("SheetId");
            }
            // Grouping uses trimmed keys, so rows (B1,S1), (B1,S1) and (B1,S2) get two sheet
            // numbers, one per group.
            foreach (var group in lines.Select().GroupBy(r => new
            {
                BranchId = BaseUtil.VarToStr(r["BranchId"]).Trim(),
                SupplierId = BaseUtil.VarToStr(r["SupplierId"]).Trim()
            }))
            {
                // GetSheetNo is called once per group, so every row in the group shares one
                // number.
                string sheetId = DataBiz<MiscBiz>.Proxy.GetSheetNo(sheetType, group.Key.BranchId);
                foreach (DataRow row in group)
                {
                    row["SheetId"] = sheetId;
                }
            }
        }
    }
}
