/*
 * Passes an operator id, a branch id and an encrypted balance string to Vip_Pr_VipDepositClear,
 * and the class defines no methods of its own.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    /// <summary>
    /// 会员押金清零
    /// </summary>
    [Proc("Vip_Pr_VipDepositClear")]
    public class Vip_Pr_VipDepositClear : StoredProc
    {
        public string OperId;
        public string BranchId;
        /// <summary>
        /// 加密余额
        /// </summary>
        public string EncryptBalance;
    }
}
