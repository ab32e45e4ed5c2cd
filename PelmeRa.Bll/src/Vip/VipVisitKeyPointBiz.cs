/*
 * Manages the key points of a VIP visit theme: it gets new ids from the DAO, deletes a theme's
 * rows, and inserts one row at a time.
 */
namespace PelmeRa.Bll.Vip{
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 会员回访要点 业务逻辑
    /// </summary>
	public class VipVisitKeyPointBiz : EntityBiz<VipVisitKeyPointBiz, VipVisitKeyPoint>
    {
		#region 获得N个新的ID
		/// <summary>
		/// 获得N个新的ID
		/// </summary>
		public virtual string GetNewIds(int Num) {
			return Get<VipVisitKeyPointDao>().GetNewId(Num);
		}

		public virtual string GetNewId() {
			// Same as GetNewIds(1). For any count, the ids come back as a single string whose
			// layout the DAO decides.
			return Get<VipVisitKeyPointDao>().GetNewId(1);
		}
		#endregion

		#region 删除指定行
		/// <summary>
		/// 删除指定行
		/// </summary>
		public virtual void DeleteRow(string ThemeId) {
			Get<VipVisitKeyPointDao>().DeleteRow(ThemeId);
		}
		#endregion

		#region 添加行
		/// <summary>
		/// 添加行
		/// </summary>
		public virtual void InsertRow(string Id, string Name, string ThemeId) {
			Get<VipVisitKeyPointDao>().InsertRow(Id, Name, ThemeId);
		}
		#endregion
    }
}
