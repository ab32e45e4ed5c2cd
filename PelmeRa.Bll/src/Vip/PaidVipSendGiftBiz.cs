/*
 * Handles gift ticket settings per paid VIP class. It deletes the entries of a scheme, checks
 * whether a VIP class and gift ticket class pair exists, and lists all rows, delegating to
 * PaidVipSendGiftDao or Session.
 */
namespace PelmeRa.Bll.Vip{
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
	using System.Collections.Generic;
    /// <summary>
	/// 付费会员类别送券设置业务逻辑
    /// </summary>
	public class PaidVipSendGiftBiz : EntityBiz<PaidVipSendGiftBiz,PaidVipSendGift>
    {
		#region 根据方案ID删除受权记录
		/// <summary>
		/// 根据方案ID删除受权记录
		/// </summary>
		/// <param name="SchemeId"></param>
		public virtual void DeleteEntry(string SchemeId) {
			Get<PaidVipSendGiftDao>().DeleteEntry(SchemeId);
		}
		#endregion
		#region 找出该券对应发的会员是否存在
		/// <summary>
		/// 找出该券对应发的会员是否存在
		/// </summary>
		/// <param name="VipClsId"></param>
		/// <param name="GiftTicketClsId"></param>
		/// <returns></returns>
		public virtual bool GetExistEntry(string VipClsId, string GiftTicketClsId) {
			return Get<PaidVipSendGiftDao>().GetExistEntry(VipClsId, GiftTicketClsId);
		}
		#endregion
		public virtual List<PaidVipSendGift> ListAll() {
			// Loads every row of the entity through Session.ListAll, with no filter.
			return Session.ListAll<PaidVipSendGift>();
		}

		public override void Insert(PaidVipSendGift obj) {
		}
    }
}
