/*
 * Answers whether any VIP visit record uses a given visit theme, which VipVisitThemeBiz.Delete
 * checks before deleting. It also deletes the records of one theme and VIP pair.
 */
namespace PelmeRa.Bll.Vip{
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 会员回访登记 业务逻辑
    /// </summary>
	public class VipVisitBiz : EntityBiz<VipVisitBiz, VipVisit>
    {
		#region 一个主题中是否有会员使用该主题做过回访
		/// <summary>
		/// 一个主题中是否有会员使用该主题做过回访
		/// </summary>
		/// <param name="VisitThemeId"></param>
		/// <returns></returns>
		public virtual bool IsExistsUse(string VisitThemeId) {
			return Get<VipVisitDao>().IsExistsUse(VisitThemeId);
		}
		#endregion

		#region 删除指定会员指定回访主键的记录
		/// <summary>
		/// 删除指定会员指定回访主键的记录
		/// </summary>
		public virtual void DeleteByIds(string VisitThemeId, string VipId) {
			Get<VipVisitDao>().DeleteByIds(VisitThemeId, VipId);
		}
		#endregion
    }
}
