/*
 * Replaces the item class grants of a VIP class. Save_Before deletes all existing rows for the
 * key, then passes ItemClsId to the DAO in one insert call.
 */
namespace PelmeRa.Bll.Vip{
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
    /// <summary>
	/// 会员类别折扣业务逻辑
    /// </summary>
	public class VipClsItemClsGrantBiz : EntityBiz<VipClsItemClsGrantBiz, VipClsItemClsGrant>
    {
			
		public virtual void Save_Before(string key, string ItemClsId = "") {
			// 删除 以前的记录
			Get<VipClsItemClsGrantDao>().delete(key);
			// 插入新的记录
			Get<VipClsItemClsGrantDao>().Save_Before(key, ItemClsId);
		}
    }
}
