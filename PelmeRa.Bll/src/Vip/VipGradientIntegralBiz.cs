/*
 * Lists all VIP integral gradient rows through Session.ListAll and empties them with
 * VipGradientIntegralDao.TrunCate, adding nothing to either call.
 */
namespace PelmeRa.Bll.Vip{
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
	using System.Collections.Generic;

    /// <summary>
	/// 会员积分等级业务逻辑
    /// </summary>
	public class VipGradientIntegralBiz : EntityBiz<VipGradientIntegralBiz, VipGradientIntegral>
    {
		public virtual List<VipGradientIntegral> ListAll() {
			return Session.ListAll<VipGradientIntegral>();
		}

		public virtual void TrunCate() {
			Get<VipGradientIntegralDao>().TrunCate();
		}
    }
}
