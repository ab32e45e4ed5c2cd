/*
 * Approves a customer item price adjustment in one transaction. It records the approver, then sets
 * the stage, and last runs ApproveCustomerItemAdjustPrice on the sheet.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll.DictTable
{
    /// <summary>
    /// 客户商品调价单 业务逻辑
    /// </summary>
    public partial class CustomerItemAdjustPriceBiz : EntityBiz<CustomerItemAdjustPriceBiz, CustomerItemAdjustPrice>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo)
        {
            Session.Approve<CustomerItemAdjustPrice>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveCustomerItemAdjustPrice proc = new ApproveCustomerItemAdjustPrice();
            proc.SheetId = sheetNo;
            // The procedure runs only after approval and stage are recorded, and it rolls back
            // with them on failure.
            Session.ExecProc(proc);
        }
    }
}
