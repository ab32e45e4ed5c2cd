/*
 * Carries a recharge id and an encrypted balance string for WCF_Pr_VipCardDeposit_Vip.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("WCF_Pr_VipCardDeposit_Vip")]
    public class VipCardDeposit_Vip : StoredProc
    {
        //充值方案id
        public string RechargeId;
        //余额
        public string EncryptBalance;
    }
}
