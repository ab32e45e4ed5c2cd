/*
 * Reads referrer commission settings either as a DataTable converted from the DAO reader (ListAll)
 * or as entities through Session.ListAll (ListAll2), and clears them with DeleteReferCom.
 */
namespace PelmeRa.Bll.Vip{
	using System.Data;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
	using ZalvoRa.Core;
	using System.Collections.Generic;
    /// <summary>
	/// 推荐者佣金设置 业务逻辑
    /// </summary>
	public class VipReferComSettingBiz : EntityBiz<VipReferComSettingBiz,VipReferComSetting>
    {
		public virtual DataTable ListAll() {
			return DbUtil.ConvertTableFromReader(Get<VipReferComSettingDao>().GetAllReferComSetting());
		}
		public virtual List<VipReferComSetting> ListAll2() {
			return Session.ListAll<VipReferComSetting>();
		}

		public virtual void DeleteReferCom() {
			 Get<VipReferComSettingDao>().DeleteReferCom();
		}
    }
}
