/*
 * Supplies the VIP integral setting screens with data. Each read method asks
 * IntegralSettingListNewDao for a reader and copies it into a DataTable with
 * DbUtil.ConvertTableFromReader. DeleteVipBaseIntegral is the only write, and it returns nothing.
 */
namespace PelmeRa.Bll.Vip{
	using System;
	using System.Data;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using LanteTec.Model;
	using PelmeRa.Model;
	using ZalvoRa.Core;

	public class VipBaseIntegralBiz : EntityBiz<VipBaseIntegralBiz, VipBaseIntegral>
	{
		/// <summary>
		/// 积分基础设置
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListBaseAll() {
			// The empty table is replaced by the converted result, and any exception is rethrown.
			// Callers therefore get either the converted table or an exception, never this empty
			// placeholder.
			DataTable settings = new DataTable();
			try {
				settings = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().GetAllVipIntegralBaseSetting());
			} catch (Exception e) {
				throw e;
			}
			return settings;
		}
		/// <summary>
		/// 积分类别设置
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListItemClsSettingAll() {
			DataTable settings = new DataTable();
			try {
				settings = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().GetAllVipIntegralItemClsSetting());
			} catch (Exception e) {
				throw e;
			}
			return settings;
		}
		/// <summary>
		/// 积分品牌设置
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListItemBrandSettingAll() {
			DataTable settings = new DataTable();
			try {
				settings = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().GetAllVipIntegralItemBrandSetting());
			} catch (Exception e) {
				throw e;
			}
			return settings;
		}

		/// <summary>
		/// 清除VipBaseIntegral中的数据
		/// </summary>
		/// <returns></returns>
		public virtual void DeleteVipBaseIntegral() {
			 Get<IntegralSettingListNewDao>().DeleteVipBaseIntegral();
		}
		
		/// <summary>
		/// 会员名称
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListAll() {
			// The numbered ListAll methods differ only in their DAO source: ListAll reads
			// GetAllVipNames, ListAll2 GetDatetime, ListAll3 Getweek and ListAll4 Getmonth.
			return DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().GetAllVipNames());
		}
		/// <summary>
		/// 日期
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListAll2() {
			return DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().GetDatetime());
		}
		/// <summary>
		/// 星期
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListAll3() {
			return DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().Getweek());
		}
		/// <summary>
		/// 月份
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListAll4() {
			return DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().Getmonth());
		}
		/// <summary>
		/// 生日月
		/// </summary>
		/// <returns></returns>
		public virtual DataTable ListBirthday() {
			return DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().GetAllBirthday());
		}
		/// <summary>
		/// 查看某会员规则
		/// </summary>
		/// 
		public virtual DataTable SelectVipBaseIntegral() {
			// The two Select methods take no key, so the DAO decides which rules they return.
			return DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().SelectVipBaseIntegral());
		}
		/// <summary>
		/// 查看可修改的规则
		/// </summary>
		/// 
		public virtual DataTable SelectVipMultipleIntegral() {
			return DbUtil.ConvertTableFromReader(Get<IntegralSettingListNewDao>().SelectVipMultipleIntegral());
		}
    
	}
}
