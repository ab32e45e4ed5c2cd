/*
 * Approves store payment documents and checks or clears their items through StorePayDao.
 */
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Bll;
using PelmeRa.Dal.Cash;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 门店支出单 业务逻辑类。
    /// </summary>
    public class StorePayBiz : EntityBiz<StorePayBiz, StorePay>
    {
        /// <summary>
        /// 单据审核
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo,bool isApprove, string userNo)
        {

            // The session records the approval first, then BizShare.SetMaxStage sets the sheet's
            // final approval stage, and both run under the method's Transaction attribute.
            Session.Approve<StorePay>(sheetNo, userNo);
            
            BizShare.SetMaxStage(this, sheetNo);

        }

        /// <summary> 判断支出单是否可以修改
        /// </summary>
        public virtual int IsUse(string id)
        {
            // Returns the DAO's integer result as it is.
            return Get<StorePayDao>().IsUse(id);
        }

        /// <summary>
        /// 删除明细，如果日常支出明细也删除
        /// </summary>
        public virtual void DeleteDepositItem(string id)
        {
            Get<StorePayDao>().DeleteDepositItem(id);
        }
    }
}
