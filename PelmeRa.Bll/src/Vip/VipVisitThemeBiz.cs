/*
 * Creates ids for VIP visit themes and guards their deletion, so a theme still used by a visit
 * record cannot be deleted.
 */
namespace PelmeRa.Bll.Vip{
	using System;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 会员回访主题 业务逻辑
    /// </summary>
	public class VipVisitThemeBiz : EntityBiz<VipVisitThemeBiz,VipVisitTheme>
    {
		#region 产生最小一个整数ID
		/// <summary>
		/// 产生最小一个整数ID
		/// </summary>
		public virtual string GetNewId() {
			return Get<VipVisitThemeDao>().GetNewId();
		}
		#endregion
		/// <summary>
		/// 覆盖Delete实体对象（判断会员主题是否被使用）
		/// </summary>
		/// <param name="key"></param>
		public override void Delete(string key) {
			// The usage check runs first, so a used theme throws with its key in the message and
			// Session.Delete is never reached.
			if (EntityBiz<VipVisitBiz,VipVisit>.Proxy.IsExistsUse(key)) {
				throw new Exception("会员主题[" + key + "]已在业务中被使用，不能删除!");
			}
			Session.Delete<VipVisitTheme>(key);
		}
    }
}
