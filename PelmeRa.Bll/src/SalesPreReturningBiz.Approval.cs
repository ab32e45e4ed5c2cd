/*
 * Approves a sales return request in one transaction by setting only its approval flag and stage;
 * isApprove is not read and no procedure runs.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class SalesPreReturningBiz
    {
        /// <summary>
        /// 审核销售退货申请: 申请单无库存过账, 只置审核标志与审批阶段
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<SalesPreReturning>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
        }
    }
}
