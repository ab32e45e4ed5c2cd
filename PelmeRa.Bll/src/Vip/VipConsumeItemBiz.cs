/*
 * Extends the end date of a counted, time-limited VIP consumption item after checking that the
 * item exists and that the new date is not earlier.
 */
namespace PelmeRa.Bll.Vip{
	using System;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 计次限期项目 业务逻辑
    /// </summary>
	public class VipConsumeItemBiz : EntityBiz<VipConsumeItemBiz, VipConsumeItem>
    {
		/// <summary>
		/// 计次限期项目延期
		/// </summary>
		/// <param name="keyAsStr"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public virtual bool DeferItem(string keyAsStr, DateTime endDate, out string Message) {

			VipConsumeItem vipConsumeItem = Session.Load<VipConsumeItem>(keyAsStr);

			if (vipConsumeItem == null) {
				Message = @"延期的计次限期项目不存在！";
				return false;
			}

			//延期时间不能小于当前项目的结束日期
			if (endDate < vipConsumeItem.EndDate) {
				// Only an earlier date is refused; an endDate equal to the current EndDate passes
				// and is written.
				Message = "延期时间小于当前项目结束日期,请重新选择！";
				return false;
			}
				
			Message = "";
			vipConsumeItem.EndDate = endDate;
			// The DAO's boolean result becomes the method's result, and Message is empty on this
			// path.
			return Get<RechargeSchemeManageDao>().DeferVipConsumeItem(keyAsStr, endDate);
		}
    }
}
