/*
 * Wraps the entry DAO's reader for one scheme id into a DataTable. The summary says the table
 * carries the entry's threshold and its item, brand or class names.
 */
using System.Data;
using PelmeRa.Bll;
using PelmeRa.Model.Vip;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Dal.Vip;

namespace PelmeRa.Bll.Vip
{
	public class RechargeSchemeEntryBiz : EntityBiz<RechargeSchemeEntryBiz, RechargeSchemeEntry>
	{
        #region 查询充值方案时算出门槛、商品／品牌／商品类型名称
        /// <summary>
        /// 查询充值方案时算出门槛、商品／品牌／商品类型名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual DataTable selectRechargeItem(string id)
        {
            return DbUtil.ConvertTableFromReader(this.Get<RechargeSchemeEntryDao>().selectRechargeItem(id));
        }
        #endregion
	}
}
