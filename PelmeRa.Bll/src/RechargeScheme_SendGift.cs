/*
 * Pairs a recharge scheme id with a member id for Bi_Pr_RechargeScheme_SendGift, and the class has
 * no other members.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
namespace PelmeRa.Bll
{
    [Proc("Bi_Pr_RechargeScheme_SendGift")]
    public class RechargeScheme_SendGift : StoredProc
    {
        /// <summary>
        /// 充值方案
        /// </summary>
        public string RechargeSchemeId;
        /// <summary>
        /// 会员号
        /// </summary>
        public string VipId;
    }
}
