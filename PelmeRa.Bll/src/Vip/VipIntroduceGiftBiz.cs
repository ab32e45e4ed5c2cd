/*
 * Reads three kinds of VIP referral reward settings as DataTables: cash to gift ticket, integral
 * to gift ticket, and integral to integral. It also clears them through VipIntroduceGiftDao and
 * lists the entities through Session.
 */
namespace PelmeRa.Bll.Vip {
	using System;
	using System.Data;
	using System.Collections.Generic;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
	/// <summary>
	/// 会员介绍赠送设置业务逻辑
	/// </summary>
	public class VipIntroduceGiftBiz : EntityBiz<VipIntroduceGiftBiz ,VipIntroduceGift>
    {
		#region 介绍多少现金送礼券
		/// <summary>
		/// 介绍多少现金送礼券
		/// </summary>
		/// <returns></returns>
		public virtual DataTable GetIntroduceCash() {
			// Each Get method starts with an empty table that is only a placeholder. The DAO
			// reader is converted by DbUtil.ConvertTableFromReader, and any exception is rethrown
			// rather than the empty table being returned.
			DataTable settings = new DataTable();
			try {
				settings = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<VipIntroduceGiftDao>().GetIntroduceCash());
			} catch (Exception e) {
				throw e;
			}
			return settings;
		}
		#endregion
		#region 介绍多少积分送礼券
		/// <summary>
		/// 介绍多少积分送礼券
		/// </summary>
		/// <returns></returns>
		public virtual DataTable GetIntroduceGift() {
			DataTable settings = new DataTable();
			try {
				settings = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<VipIntroduceGiftDao>().GetIntroduceGift());
			} catch (Exception e) {
				throw e;
			}
			return settings;
		}
		#endregion
		#region 介绍多少积分送积分
		/// <summary>
		/// 介绍多少积分送积分
		/// </summary>
		/// <returns></returns>
		public virtual DataTable GetIntroduceIntegral() {
			DataTable settings = new DataTable();
			try {
				settings = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<VipIntroduceGiftDao>().GetIntroduceIntegral());
			} catch (Exception e) {
				throw e;
			}
			return settings;
		}
		#endregion
		#region 清除数据
		/// <summary>
		/// 清除数据
		/// </summary>
		/// <returns></returns>
		public virtual void DeleteVipIntroduceGift() {
			Get<VipIntroduceGiftDao>().DeleteVipIntroduceGift();
		}
		#endregion
		/// <summary>
		/// list
		/// </summary>
		/// <returns></returns>
		public virtual List<VipIntroduceGift> ListAll() {
			// Returns every VipIntroduceGift row without a filter.
			return Session.ListAll<VipIntroduceGift>();
		}
	}
}
