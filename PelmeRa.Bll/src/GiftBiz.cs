/*
 * Adjusts a member's points in one transaction: it writes a ledger entry through GiftDao, then
 * updates the member's points.
 */
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 礼品 业务逻辑
    /// </summary>
    public partial class GiftBiz : EntityBiz<GiftBiz, Gift>
    {
        /// <summary>
        /// 积分增减：记一笔积分流水(结余为原积分加增减值)，并改会员当前积分；增加的积分也计入累计积分
        /// </summary>
        [Transaction]
        public virtual void GiftAwardGift(string vipId, double integral, string operId, string operBranchId, string memo)
        {
            // The ledger entry is written before the member record changes.
            Get<GiftDao>().AwardIntegralGiftD(operBranchId, vipId, integral, operId, memo);
            VipM vip = Session.Load<VipM>(vipId);
            vip.Integral = vip.Integral + integral;
            // Only gains count toward the running total. For example, 500 points plus 100 gives
            // 600 and adds 100 to the total, while minus 50 gives 450 and leaves the total
            // unchanged.
            if (integral > 0)
            {
                vip.TotalIntegral = vip.TotalIntegral + integral;
            }
            Session.Update(vip);
        }
    }
}
