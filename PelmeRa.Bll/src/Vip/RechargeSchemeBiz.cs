/*
 * Handles business rules for recharge schemes. It checks ids and names for uniqueness and guards
 * deletion with the CheckDelete procedure. It reports whether plan sheets reference a scheme at
 * all, within their end date, or as approved, and it changes a scheme's status. It also reads a
 * scheme's item, brand, class, gift and staging-limit rows. Most methods are pass-throughs: they
 * fetch a DAO with Get<T>() and either return its result or turn its data reader into a DataTable
 * with DbUtil.ConvertTableFromReader. UpdateSchemeStatus holds the one write rule: status "0" is
 * stored only when IsAllCancel holds for the scheme.
 */
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Dal;
using PelmeRa.Dal.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace PelmeRa.Bll.Vip
{

    /// <summary>
    /// The generic entity base supplies Session, Get&lt;T&gt;() and the standard operations, and
    /// Delete below overrides one of them.
    /// </summary>
    public class RechargeSchemeBiz : EntityBiz<RechargeSchemeBiz, RechargeScheme>
    {
        #region 编号与名称检测
        /// <summary>
        /// A match counts only when its Id, run through VarToStr, is non-empty, so a returned
        /// object with a blank Id is treated as absent.
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            RechargeScheme obj = this.Session.SearchBy<RechargeScheme>("Id", id);

            return obj != null && BaseUtil.VarToStr(obj.Id) != "";
        }

        /// <summary>
        /// Reports a clash only when a different scheme owns the name. The match needs a non-empty
        /// Id that differs, ignoring case, from the id being edited. Editing "A01" to a name held
        /// by "a01" returns false, but the same name held by "B02" returns true. An empty id, as
        /// when creating, makes any match a clash.
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            RechargeScheme obj = this.Session.SearchBy<RechargeScheme>("Name", name);
            return (obj != null) && (BaseUtil.VarToStr(obj.Id) != "") && (BaseUtil.VarToStr(obj.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }
        #endregion

        /// <summary>
        /// Goes through the branch-grant DAO rather than the scheme DAO, and returns whatever int
        /// that DAO reports.
        /// </summary>
        public virtual int DeleterechargeScheme(string Id, string ItemId)
        {
            return this.Get<SheetBranchGrantDao>().DeleterechargeScheme(Id, ItemId);
        }

        /// <summary>
        /// Deletes the scheme row through the session with no reference check of its own;
        /// ValiteDelete and IsSchemeReferred provide that check.
        /// </summary>
        public override void Delete(string key)
        {
            this.Session.Delete<RechargeScheme>(key);
        }

        /// <summary>
        /// Passes the member id and scheme id unchanged to the scheme DAO and returns its count.
        /// </summary>
        public virtual int GetTimesVipOnRechargeScheme(string vipId, string RechargeSchemeId)
        {
            return this.Get<RechargeSchemeDao>().GetTimesVipOnRechargeScheme(vipId, RechargeSchemeId);
        }

        #region 删除检测

        /// <summary>
        /// Returns an empty string when deletion is allowed. Otherwise it returns a message naming
        /// the key. IsSchemeReferred runs the same procedure but returns a bool.
        /// </summary>
        public virtual string ValiteDelete(string key)
        {
            string result = "";
            CheckDelete chk = new CheckDelete();
            chk.Type = "RechargeScheme";
            chk.KeyValue = key;
            // ExecProc writes the verdict back into RetParm on this same object, so RetParm is
            // only meaningful after this call.
            this.Session.ExecProc(chk);
            // Only -1 blocks deletion; 0 or any other value leaves result empty.
            if (chk.RetParm == -1)
            {
                result = "充值方案[" + key + "]已在业务中被使用，不能删除!";
            }
            return result;
        }
        #endregion

        #region 条件查询商品
        public virtual DataTable SelectItem(string ItemId)
        {
            return DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().SelectItem(ItemId));
        }
        #endregion

        #region 检测充值方案是否被引用
        /// <summary>
        /// 检测充值方案是否被引用
        /// </summary>
        /// <param name="schemeId">充值方案ID</param>
        /// <returns></returns>
        public virtual bool IsSchemeReferred(string schemeId)
        {
            CheckDelete chk = new CheckDelete();
            chk.Type = "RechargeScheme";
            chk.KeyValue = schemeId;
            this.Session.ExecProc(chk);
            // Any RetParm other than -1 counts as not referenced.
            return chk.RetParm == -1;
        }
        #endregion

        #region 检查充值方案是否存在于有效期内的充值方案单
        /// <summary>
        /// 检查充值方案是否存在于有效期内的充值方案单
        /// </summary>
        /// <param name="schemeId">充值方案ID</param>
        /// <returns></returns>
        public virtual bool IsSchemeReferredEffect(string schemeId)
        {
            // Fetches the plan rows that reference the scheme and returns true at the first row
            // whose EndDate is today or later. A null or empty table gives false. With rows ending
            // yesterday and today, the first row fails and the second returns true, because the
            // comparison includes today.
            DataTable dtbl = new DataTable();
            dtbl = DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().SelectReferredPlan(schemeId));
            bool result = false;
            if (dtbl != null)
            {
                if (dtbl.Rows.Count > 0)
                {
                    foreach (DataRow row in dtbl.Rows)
                    {
                        // DateTime.Parse reads the text in the current culture and throws on empty
                        // or non-date text. A DBNull EndDate becomes "" through ToString, so such
                        // a row reached before a match ends the call with an exception.
                        if ((DateTime.Parse(row["EndDate"].ToString()) >= DateTime.Today))
                        {
                            result = true;
                            return result;
                        }
                    }
                    return result;
                }
                return result;
            }
            return result;
        }
        #endregion

        #region 检查充值方案是否存在于有效期内"已审核"的充值方案单
        /// <summary>
        /// 检查充值方案是否存在于有效期内"已审核"的充值方案单
        /// </summary>
        /// <param name="schemeId">充值方案ID</param>
        /// <returns></returns>
        public virtual bool IsSchemeReferredAppoved(string schemeId)
        {
            // Any returned row counts, with no EndDate test here; unlike IsSchemeReferredEffect,
            // only the approved-plan query decides what is returned.
            DataTable dtbl = new DataTable();
            dtbl = DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().SelectReferredPlanAppoved(schemeId));
            bool result = false;
            if (dtbl != null)
            {
                return dtbl.Rows.Count > 0;
            }
            return result;
        }
        #endregion

        #region 更新充值方案状态
        /// <summary>
        /// 更新充值方案状态
        /// </summary>
        /// <param name="schemeId">充值方案ID</param>
        /// <param name="schemeStatus">充值方案状态</param>
        /// <returns></returns>
        public virtual bool UpdateSchemeStatus(string schemeId, string schemeStatus)
        {
            // "0" is the only guarded value. If IsAllCancel is false, && short-circuits, the
            // status update is skipped and false is returned. Other values update without a check.
            // RechargeSchemePlanBiz.Approve passes "1" and RechargeSchemeCancelBiz.Approve passes
            // "0".
            if (schemeStatus == "0")
            {
                return this.Get<SheetBranchGrantDao>().IsAllCancel(schemeId) && this.Get<SheetBranchGrantDao>().UpdateSchemeStatus(schemeId, schemeStatus);
            }
            return this.Get<SheetBranchGrantDao>().UpdateSchemeStatus(schemeId, schemeStatus);
        }
        #endregion

        #region 获取充值方案状态
        /// <summary>
        /// 获取充值方案状态
        /// </summary>
        /// <param name="schemeId">充值方案ID</param>
        /// <returns></returns>
        public virtual string GetSchemeStatus(string schemeId)
        {
            // Queries the DAO twice, once to test and once to return, and maps null or empty to
            // "".
            if (!string.IsNullOrEmpty(this.Get<SheetBranchGrantDao>().GetSchemeStatus(schemeId)))
            {
                return this.Get<SheetBranchGrantDao>().GetSchemeStatus(schemeId);
            }
            return "";
        }
        #endregion

        #region 根据充值方案shcemeId取出充值赠送的礼券
        /// <summary>
        /// 根据充值方案shcemeId取出充值赠送的礼券 
        /// </summary>
        /// <param name="SchemeId">充值方案ID</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetRechargeSchemeGiftsBySchemeId(string SchemeId)
        {
            DataTable dt = new DataTable();
            // The catch only rethrows, so a DAO or conversion failure reaches the caller instead
            // of producing the empty table created above.
            try
            {
                dt = DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().GetRechargeSchemeGiftsBySchemeId(SchemeId));
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return dt;

        }
        #endregion

        #region 根据会员种类取会员赠送金额和积分
        /// <summary>
        /// 根据会员种类取会员赠送金额和积分　
        /// </summary>
        /// <param name="VipClsId">会员类型ID</param>
        /// <param name="SendType">赠送类型</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetPaidVipSendGiftByVipClsId(string VipClsId, string SendType)
        {
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().GetPaidVipSendGiftByVipClsId(VipClsId, SendType));
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return dt;
        }
        #endregion

        #region 获取会有效的充值方案
        /// <summary>
        /// 获取会有效的充值方案　
        /// </summary>
        /// <param name="sheetId">单据编号</param>
        /// <param name="SchemeId">充值方案ID</param>
        /// <returns>DataTable</returns>
        public virtual DataTable GetRechargeSchemePlansByPlanId(string sheetId, string SchemeId)
        {
            // RechargeSchemePlanBiz.Approve calls this with the plan sheet id and an empty scheme
            // id. It reads Id, BeginDate, EndDate, gift, present, message and PlanSheetId columns
            // from each row.
            DataTable dt = new DataTable();
            try
            {
                dt = DbUtil.ConvertTableFromReader(this.Get<SheetBranchGrantDao>().GetRechargeSchemePlansByPlanId(sheetId, SchemeId));
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return dt;
        }
        #endregion

        #region 编辑充值方案时查询单据分录时调用的方法

        /// <summary>
        /// 查询指定充值方案的商品行
        /// </summary>
        /// <param name="id">充值方案ID</param>
        /// <returns></returns>
        public virtual DataTable GetItemList(string id)
        {
            // Returns the DAO's DataTable directly, unlike the reader-converting methods above.
            return this.Get<RechargeSchemeDao>().GetItemList(id);
        } 

        /// <summary>
        /// 查询指定充值方案的商品品牌行
        /// </summary>
        /// <param name="id">充值方案ID</param>
        /// <returns></returns>
        public virtual DataTable GetItemBrandList(string id)
        {
            return this.Get<RechargeSchemeDao>().GetItemBrandList(id);
        }

        /// <summary>
        /// 查询指定充值方案的商品类型行
        /// </summary>
        /// <param name="id">充值方案ID</param>
        /// <returns></returns>
        public virtual DataTable GetItemClsList(string id)
        {
            return this.Get<RechargeSchemeDao>().GetItemClsList(id);
        }

        /// <summary>
        /// 查询指定充值方案的商品编号
        /// </summary>
        /// <param name="Id">充值方案ID</param>
        /// <returns></returns>
        public virtual string GetItemIds(string Id)
        {
            // Joins the ItemId column with each value followed by ';'. Rows I1 and I2 give
            // "I1;I2;", and no rows give "". Splitting on ';' yields a final empty entry.
            string ids = string.Empty;
            foreach (DataRow row in this.Get<RechargeSchemeDao>().GetItemList(Id).Rows)
            {
                ids += BaseUtil.VarToStr(row["ItemId"]) + ";";
            }
            return ids;
        }

        /// <summary>
        /// 查询指定充值方案的商品品牌编号
        /// </summary>
        /// <param name="Id">充值方案ID</param>
        /// <returns></returns>
        public virtual string GetItemBrandIds(string Id)
        {
            // Same terminated format as GetItemIds, built from the ItemBrandId column.
            string ids = string.Empty;
            foreach (DataRow row in this.Get<RechargeSchemeDao>().GetItemBrandList(Id).Rows)
            {
                ids += BaseUtil.VarToStr(row["ItemBrandId"]) + ";";
            }
            return ids;
        }

        /// <summary>
        /// 查询指定充值方案的商品类型编号
        /// </summary>
        /// <param name="Id">充值方案ID</param>
        /// <returns></returns>
        public virtual string GetItemClsIds(string Id)
        {
            // Same terminated format as GetItemIds, built from the ItemClsId column.
            string ids = string.Empty;
            foreach (DataRow row in this.Get<RechargeSchemeDao>().GetItemClsList(Id).Rows)
            {
                ids += BaseUtil.VarToStr(row["ItemClsId"]) + ";";
            }
            return ids;
        }

        #endregion

        #region 处理充值分次累计信息

        #region 获取充值分次累计信息
        /// <summary>
        /// 获取充值分次累计信息。
        /// </summary>
        /// <param name="FlowIds"></param>
        /// <returns></returns>
        public virtual List<RechargeStagingLimitFlow> GetRechargeStagingLimitByFlowId(string FlowIds)
        {
            List<RechargeStagingLimitFlow> lstStaging = new List<RechargeStagingLimitFlow>();
            DataTable dtSta = this.Get<RechargeSchemeDao>().GetRechargeStagingLimitByFlowId(FlowIds);
            // Returns null, not an empty list, when the table is null or has no rows, so callers
            // must null-check before iterating.
            if (dtSta == null || dtSta.Rows.Count < 1)
            {
                return null;
            }
            lstStaging = this.Session.ListFromTable<RechargeStagingLimitFlow>(dtSta);

            return lstStaging;
        }

        /// <summary>
        /// 获取所有会员的分次充值情况
        /// </summary>
        /// <returns></returns>
        public virtual List<RechargeStagingLimitFlow> GetRechargeStagingLimit()
        {
            List<RechargeStagingLimitFlow> lstStaging = new List<RechargeStagingLimitFlow>();
            // The procedure object is passed without setting any of its properties, so it asks for
            // every member's staging data.
            PGetRechargeStagingLimitFlow procGetRechargeStagingInfo = new PGetRechargeStagingLimitFlow();
            DataSet dsStaging = this.Session.GetProcDataSet(procGetRechargeStagingInfo);
            // Null comes back only when there is no data set or no table. A first table with zero
            // rows still maps to an empty list.
            if (dsStaging == null || dsStaging.Tables.Count < 1)
            {
                return null;
            }
            DataTable dtSta = dsStaging.Tables[0];
            lstStaging = this.Session.ListFromTable<RechargeStagingLimitFlow>(dtSta);
            return lstStaging;
        }
        #endregion

        #region 更新充值分次累计信息
        /// <summary>
        /// 更新充值分次累计信息。
        /// </summary>
        /// <param name="vipInfo">当前会员</param>
        /// <param name="staging">会员分次累计</param>
        /// <param name="recharge">充值单信息</param>
        /// <param name="isLimit">累计金额是否已经超额 ，避免if  else 里判断重复调用。</param>
        /// <param name="isHandFlag">是否手工核销分次累计充值分录</param>
        /// <param name="OperId">操作员ID</param>
        /// <param name="OperBranchId">操作员分店ID</param>
        [LanteTec.Bll.TransactionAttribute]
        public virtual void UpdateRechargeStaging(VipM vipInfo, RechargeStagingLimitFlow staging, VipRecharge recharge, bool isLimit, bool isHandFlag, string OperId, string OperBranchId, string Sms_AllowSend_Flag)
        {
            // Runs under the transaction attribute and hands every argument unchanged to the
            // scheme DAO. The catch only rethrows, so a failure leaves this method as an
            // exception.
            try
            {
                this.Get<RechargeSchemeDao>().UpdateRechargeStaging(vipInfo, staging, recharge, isLimit, isHandFlag, OperId, OperBranchId, Sms_AllowSend_Flag);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #endregion
    }
}
