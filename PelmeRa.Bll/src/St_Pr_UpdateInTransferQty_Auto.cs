/*
 * Holds just a branch id string for St_Pr_UpdateInTransferQty_Auto, and the class itself runs no
 * logic.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 作废商品调拨商品，重新更新调拨在途
    /// </summary>
    [Proc("St_Pr_UpdateInTransferQty_Auto")]
    public class St_Pr_UpdateInTransferQty_Auto : StoredProc
    {
        public string BranchId;
    }
}
