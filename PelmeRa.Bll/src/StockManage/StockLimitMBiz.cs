/*
 * Approves stock limit sheets in one transaction. It sets the approval flag and stage, then copies
 * each detail line's max and min quantity into the stock targets of every branch listed on the
 * sheet. It also exposes the DAO's daily average sales figure.
 */
using LanteTec.Bll;
using PelmeRa.Dal.StockManage;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll.StockManage
{
    /// <summary>
    /// 库存上下限设置单 业务逻辑
    /// </summary>
    public partial class StockLimitMBiz : EntityBiz<StockLimitMBiz, StockLimitM>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再把各行的上下限写入单据各机构的库存指标
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<StockLimitM>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            StockLimitM sheet = Session.Load<StockLimitM>(sheetNo);
            // BranchId holds ';'-separated codes and may be null; e.g. "01; ;02" writes targets
            // for 01 and 02 and skips the blank entry.
            foreach (string branchId in (sheet.BranchId ?? "").Split(';'))
            {
                if (branchId.Trim().Length == 0)
                {
                    continue;
                }
                foreach (StockLimitEntry entry in sheet.Details)
                {
                    Get<StockLimitMDao>().InsertOrUpdateStockTarget(branchId.Trim(), entry.ItemId, entry.MaxQty, entry.MinQty);
                }
            }
        }

        /// <summary>
        /// 机构商品的日均销量(DMS)
        /// </summary>
        public virtual double StockLimitDMS(string branchId, string itemId)
        {
            return Get<StockLimitMDao>().StockLimitDMS(branchId, itemId);
        }
    }
}
