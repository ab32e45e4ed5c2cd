/*
 * Business layer for the branch rows of a purchase plan. It deletes a sheet's branch rows and
 * returns the integer that PurchasePalnBranchDao computes for a branch.
 */
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>采购订单门店表的业务逻辑类。</summary>
    public class PurchasePalnBranchBiz : EntityBiz<PurchasePalnBranchBiz, PurchasePalnBranch>
    {
        public virtual void DeleteBranch(string sheetId)
        {
            Get<PurchasePalnBranchDao>().DeleteBranch(sheetId);
        }


        public virtual int GetDeliveryBranch(string branch)
        {
            return Get<PurchasePalnBranchDao>().GetDeliveryBranch(branch);
        }
    }
}
