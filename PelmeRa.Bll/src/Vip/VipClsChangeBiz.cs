/*
 * Handles VIP class change sheets. Approve marks the sheet approved and then applies the class
 * change. The other methods store or read discount entry data per VIP class through
 * VipClsChangeDao.
 */
namespace PelmeRa.Bll.Vip{
	using System;
	using System.Data;

	using LanteTec.Model;
	using PelmeRa.Model.Vip;
	using PelmeRa.Dal.Vip;
	using PelmeRa.Model;
	using ZalvoRa.Core;
	using LanteTec.Bll;
    /// <summary>
	/// 会员类别 业务逻辑
    /// </summary>
	public class VipClsChangeBiz : EntityBiz<VipClsChangeBiz, VipClsChange> {
        /// <summary>
        /// 审核。
        /// </summary>
        /// <param name="sheetNo">单据ID</param>
        /// <param name="isApprove">true</param>
        /// <param name="userNo">审核员编号</param>
        [LanteTec.Bll.TransactionAttribute]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo) {
            // Approval comes first and the class update second. An update count of 0 or less
            // throws, which is the only way a failed update is reported.
            Session.Approve<VipClsChange>(sheetNo, userNo);
            int updateRet = Get<VipClsChangeDao>().UpdateVipCls(sheetNo);
            if (updateRet <= 0) {
                throw new Exception("会员类别更新失败！");
            }
        }
		#region 抓取会员优惠（设置打折商品项目、同类产品不同折扣规则设置）
		public virtual void InsertEntryData(string VipClsId, string EntryData) {
			// EntryData is passed to the DAO as one string, whose format is defined there.
			Get<VipClsChangeDao>().InsertEntryData(VipClsId, EntryData);
		}
		public virtual DataTable GetEntryDataByVipClsId(string VipClsId, string DiscountType) {
			DataTable dt = new DataTable();
			try {
				// Any exception from the reader or its conversion is rethrown, so the empty table
				// is never returned in place of a failure.
				dt = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<VipClsChangeDao>().GetEntryDataByVipClsId(VipClsId, DiscountType));
			} catch (Exception ex) {
				throw ex;
			}
			return dt;
		}
		#endregion
		#region 抓取会员优惠（全部打折商品项目、每日特定商品优惠）
		public virtual void InsertPaidVipRebateSet(string VipClsId, string EntryData) {
			Get<VipClsChangeDao>().InsertPaidVipRebateSet(VipClsId, EntryData);
		}
		public virtual DataTable GetPaidVipRebateByVipClsId(string VipClsId, string DiscountType) {
			DataTable dt = new DataTable();
			try {
				dt = ZalvoRa.Core.DbUtil.ConvertTableFromReader(Get<VipClsChangeDao>().GetPaidVipRebateByVipClsId(VipClsId, DiscountType));
			} catch (Exception ex) {
				throw ex;
			}
			return dt; 
		}
		#endregion

    }
}
