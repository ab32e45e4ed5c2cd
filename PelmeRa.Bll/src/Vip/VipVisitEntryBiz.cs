/*
 * Adds or removes the detail entries of a VIP visit record through VipVisitEntryDao, passing Key
 * and Points to the DAO unchanged.
 */
namespace PelmeRa.Bll.Vip{
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 会员回访记录明细 业务逻辑
    /// </summary>
	public class VipVisitEntryBiz : EntityBiz<VipVisitEntryBiz, VipVisitEntry>
    {
		#region 添加一条明细记录
		/// <summary>
		/// 添加一条明细记录
		/// </summary>
		public virtual void InsertEntry(string Key, string Points) {
			Get<VipVisitEntryDao>().InsertEntry(Key, Points);
		}
		#endregion
		#region 删除指定的明细记录
		/// <summary>
		/// 删除指定的明细记录
		/// </summary>
		public virtual void DeleteEntry(string Key) {
			Get<VipVisitEntryDao>().DeleteEntry(Key);
		}
		#endregion
    }
}
