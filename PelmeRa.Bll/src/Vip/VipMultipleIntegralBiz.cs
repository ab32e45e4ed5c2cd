/*
 * Backs the VIP integral multiple settings. Lookup lists come from VipMultipleIntegralDao through
 * DbUtil.ConvertTable, and several Delete methods each clear one group of settings. The DF and DG
 * pairs read and insert their multiple values, and GetAlMonth builds a key-to-multiple map from a
 * reader.
 */
namespace PelmeRa.Bll.Vip{
	using System;
	using System.Data;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
	using ZalvoRa.Core;
	using System.Collections.Generic;

    /// <summary>
	/// 会员积分倍数业务逻辑
    /// </summary>
	public class VipMultipleIntegralBiz : EntityBiz<VipMultipleIntegralBiz,VipMultipleIntegral>
    {
		public virtual void TrunCateVipMultipleIntegral() {
			Get<VipMultipleIntegralDao>().TrunCateVipMultipleIntegral();
		}

		/// <summary>
		/// ListAll through ListAll5 map, in order, to GetAllVipNames, GetDatetime, Getweek,
		/// Getmonth and GetVipCls.
		/// </summary>
		public virtual DataTable ListAll() {
			return DbUtil.ConvertTable(Get<VipMultipleIntegralDao>().GetAllVipNames());
		}
		public virtual DataTable ListAll2() {
			return DbUtil.ConvertTable(Get<VipMultipleIntegralDao>().GetDatetime());
		}
		public virtual DataTable ListAll3() {
			return DbUtil.ConvertTable(Get<VipMultipleIntegralDao>().Getweek());
		}
		public virtual DataTable ListAll4() {
			return DbUtil.ConvertTable(Get<VipMultipleIntegralDao>().Getmonth());
		}
		public virtual DataTable ListAll5() {
			return DbUtil.ConvertTable(Get<VipMultipleIntegralDao>().GetVipCls());
		}


		/// <summary>
		/// DeleteIntegral, DeleteIntegraldb, DeleteIntegraldc and DeleteIntegraldd call Deleteda,
		/// Deletedb, Deletedc and Deletedd in turn, and none of them returns a count.
		/// </summary>
		public virtual void DeleteIntegral() {
			 Get<VipMultipleIntegralDao>().Deleteda();
		}
		public virtual void DeleteIntegraldb()
		{
			Get<VipMultipleIntegralDao>().Deletedb();
		}
		public virtual void DeleteIntegraldc()
		{
			Get<VipMultipleIntegralDao>().Deletedc();
		}
		public virtual void DeleteIntegraldd()
		{
			Get<VipMultipleIntegralDao>().Deletedd();
		}
		/// <summary>
		/// 清除会员类别倍数设置中的数据
		/// </summary>
		/// <returns></returns>
		public virtual void DeleteIntegralVC() {
			Get<VipMultipleIntegralDao>().DeleteVC();
		}
		/// <summary>
		/// 清除付费会员类别倍数设置中的数据
		/// </summary>
		/// <returns></returns>
		public virtual void DeleteIntegralDF() {
			Get<VipMultipleIntegralDao>().DeleteDF();
		}
		/// <summary>
		/// 清除银卡会员类别倍数设置中的数据
		/// </summary>
		/// <returns></returns>
		public virtual void DeleteIntegralDG() {
			Get<VipMultipleIntegralDao>().DeleteDG();
		}


		/// <summary>
		/// Returns the DAO's string as is; nothing is parsed or trimmed here.
		/// </summary>
		public virtual string SelectIntegralDG() {
			return Get<VipMultipleIntegralDao>().GetAllDG();
		}
		public virtual string SelectIntegralDF() {
			return Get<VipMultipleIntegralDao>().GetAllDF();
		}
		/// <summary>
		/// Both insert methods pass Type and IntegralMulti through as strings, and no numeric check
		/// is made here.
		/// </summary>
		public virtual void InsertIntegralDF(string Type,string IntegralMulti) {
			Get<VipMultipleIntegralDao>().InsertMuDF(Type,IntegralMulti);
		}
		public virtual void InsertIntegralDG(string Type, string IntegralMulti) {
			Get<VipMultipleIntegralDao>().InsertMuDG(Type,IntegralMulti);
		}

		/// <summary>
		/// 获取其他月份的倍数设置
		/// </summary>
		/// <returns></returns>
		public virtual Dictionary<string, string> GetAlMonth() {
			// A repeated key in column 0 throws ArgumentException from Add. Keys and values are
			// trimmed. The reader is closed when this method returns or throws.
			using (IDataReader result = Get<VipMultipleIntegralDao>().GettwoMonth()) {
			Dictionary<string, string> multiple = new Dictionary<string, string>();
			while (result.Read()) {
				// Column 0 gives the key and column 1 the value, and a DBNull in either becomes an
				// empty string through ToString. For example, a row (3, 1.5) maps "3" to "1.5".
				multiple.Add(result[0].ToString().Trim(), result[1].ToString().Trim());
			}
			return multiple;
			}
		}
    }
}
