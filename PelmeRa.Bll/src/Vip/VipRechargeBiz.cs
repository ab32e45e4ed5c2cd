namespace PelmeRa.Bll.Vip{
	using PelmeRa.Model;
	using PelmeRa.Dal;
    /// <summary>
	/// 会员充值 业务逻辑
    /// </summary>
	public class VipRechargeBiz : EntityBiz<VipRechargeBiz, VipRecharge>
    {
		/// <summary>
		/// 根据流水号获取充值单号
		/// </summary>
		/// <param name="FlowId"></param>
		/// <returns></returns>
		public virtual string GetVipRechargeIdFlowId(string FlowId) {
			// Looks up the recharge sheet id for a flow id. The DAO decides what a missing id
			// returns.
			return Get<VipRechargeDao>().GetVipRechargeIdFlowId(FlowId);
		}
    }
}
