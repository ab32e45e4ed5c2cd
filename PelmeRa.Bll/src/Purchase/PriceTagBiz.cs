/*
 * Approves price-tag sheets and counts their prints. Approve records the approval by userNo
 * through Session.Approve and then sets the stage with BizShare.SetMaxStage; unlike the other
 * sheet types, it runs no approval procedure. AddPrintCount returns the DAO's result.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model.Purchase;

namespace PelmeRa.Bll.Purchase
{
    /// <summary>
    /// 价签单 业务逻辑
    /// </summary>
    public partial class PriceTagBiz : EntityBiz<PriceTagBiz, PriceTag>
    {
        /// <summary>
        /// 审核: 价签单无过账, 只置审核标志与审批阶段
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<PriceTag>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            return Get<PriceTagDao>().AddPrintCount(sheetId);
        }
    }
}
