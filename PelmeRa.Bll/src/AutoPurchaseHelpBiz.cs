/*
 * Supplies the purchasing screens with data. The auto-purchase query and new sheet numbers come
 * from stored procedures run through Session. Item lookups by id string, id list or barcode list,
 * and the promotion check, go through AutoPurchaseDao. Each item lookup turns the DAO's reader
 * into a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal.Purchase;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>商品采购的业务逻辑类。</summary>
    public class AutoPurchaseHelpBiz : EntityBiz<AutoPurchaseHelpBiz, PelmeRa.Model.AutoPurchaseHelp>
    {
        public virtual DataTable GetAutoPurchaseData(PAutoPurchase pap)
        {
            return Session.GetProcDataTable(pap);
        }

        public virtual string GetSheetNo(string sheetType, string OperBranchId)
        {
            PGetSheetNo p = new PGetSheetNo();
            p.SheetType = sheetType;
            p.OperBranchId = OperBranchId;
            Session.ExecProc(p);
            // The sheet number comes back through the parameter object, so p.SheetNo is read only
            // after Session.ExecProc has run the procedure.
            return p.SheetNo;
        }


        public virtual DataTable GetItemDataTable(string branchId, string itemIdstr, string lowPricePriority)
        {
            DataTable dt = new DataTable();
            IDataReader dr = Get<AutoPurchaseDao>().GetItemDataTable(branchId, itemIdstr, lowPricePriority);
            // When the DAO returns no reader, the caller gets an empty table with no columns
            // instead of null.
            if (dr == null) { return dt; }
            return DbUtil.ConvertTable(dr);
        }

        public virtual DataTable GetItemDataTableByIds(string branchId, string itemIdstr, string lowPricePriority)
        {
            DataTable dt = new DataTable();
            IDataReader dr = Get<AutoPurchaseDao>().GetItemDataTableByIds(branchId, itemIdstr, lowPricePriority);
            if (dr == null) { return dt; }
            return DbUtil.ConvertTable(dr);
        }

        public virtual DataTable GetItemDataTableByBarcode(string branchId, List<string> dic, string lowPricePriority)
        {
            DataTable dt = new DataTable();
            IDataReader dr = Get<AutoPurchaseDao>().GetItemDataTableByBarcode(branchId, dic, lowPricePriority);
            if (dr == null) { return dt; }
            return DbUtil.ConvertTable(dr);
        }

        public virtual bool IsPromotionFlagOnPurchase(string itemId, string barcode, string branchId)
        {
            AutoPurchaseDao dao = Get<AutoPurchaseDao>();
            return dao.IsPromotionFlagOnPurchase(itemId, barcode, branchId);
        }
    }
}
