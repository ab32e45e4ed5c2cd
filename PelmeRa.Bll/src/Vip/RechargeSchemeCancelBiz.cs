/*
 * Approves a recharge-scheme cancellation sheet and stops the schemes it lists. Approve records
 * the sheet's stage and approval, then walks the sheet's branch-grant rows. A "*" row finds each
 * listed scheme's control record by scheme id and calls UpdateEffectFlag with a null branch. A
 * specific branch row looks the record up by branch and scheme. Both paths call
 * RechargeSchemeBiz.UpdateSchemeStatus with "0", which only takes effect when IsAllCancel holds.
 * The other two methods work per sheet through the cancel DAO: one approves plan entries, the
 * other sums approval results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using PelmeRa.Bll;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Dal.Vip;

namespace PelmeRa.Bll.Vip
{

	public class RechargeSchemeCancelBiz : EntityBiz<RechargeSchemeCancelBiz, RechargeSchemeCancel>
	{


        [LanteTec.Bll.TransactionAttribute] 
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // Sets the sheet stage before approval is recorded and before the sheet is loaded.
            BizShare.SetMaxStage(this, sheetNo);  // 确定单据的单据阶段 

            // 1) 添加单据的审核信息、阶段
            RechargeSchemeCancel order = this.Session.Load<RechargeSchemeCancel>(sheetNo);
            this.Session.Approve<RechargeSchemeCancel>(sheetNo, userNo);
            

            #region == 2. 充值方案作废单 ==
            // 2) 充值方案作废单分店控制表信息
            DataTable dtb = SheetBranchGrantBiz.Proxy.SelectSheetBranchGrant(sheetNo);
            // 一条作废单中的多个分录的充值方案都是根据分店控制表信息的分店ID(‘*’/‘XXX’)取出对应的充值方案单做审核操作
            for (int i = 0; i < dtb.Rows.Count; i++)
            {
                // The same Details list is walked again for every grant row, so two grant rows and
                // three entries give six lookups and six status updates.
                List<RechargeSchemeCancelEntry> RechargeSchemeCancelEntryList = order.Details;
                // 如果分店控制表信息分店ID为‘*’，直接寻找每条分录所指的充值方案，将所有充值方案单停用。
                if (BaseUtil.VarToStr(dtb.Rows[i]["BranchId"]).Trim() == "*")
                {
                    foreach (RechargeSchemeCancelEntry entry in RechargeSchemeCancelEntryList)
                    {
                        RechargeSchemeManage rs = this.Session.SearchBy<RechargeSchemeManage>("SchemeId", entry.RechargeSchemeId);
                        // The loaded object's EffectFlag change is not followed by a session
                        // update here. The stored change comes from UpdateEffectFlag.
                        rs.EffectFlag = "0";
                        RechargeSchemeManageBiz.Proxy.UpdateEffectFlag(BaseUtil.VarToStr(rs.SchemeId), null, "0");
                        RechargeSchemeBiz.Proxy.UpdateSchemeStatus(rs.SchemeId, "0");
                    }
                }
                else // 分店控制表ID不为‘*’根据分店控制表信息找到对应的分录，在进行审核操作。
                {
                    foreach (RechargeSchemeCancelEntry entry in RechargeSchemeCancelEntryList)
                    {
                        // Looks up by the composite key "BranchId;SchemeId", with the branch taken
                        // from the current grant row and trimmed.
                        RechargeSchemeManage rs = this.Session.SearchBy<RechargeSchemeManage>("BranchId;SchemeId", dtb.Rows[i]["BranchId"].ToString().Trim(), BaseUtil.VarToStr(entry.RechargeSchemeId));
                        rs.EffectFlag = "0";
                        RechargeSchemeManageBiz.Proxy.UpdateEffectFlag(BaseUtil.VarToStr(BaseUtil.VarToStr(entry.RechargeSchemeId)), BaseUtil.VarToStr(dtb.Rows[i]["BranchId"]), "1");
                        RechargeSchemeBiz.Proxy.UpdateSchemeStatus(rs.SchemeId, "0");
                    }
                    #endregion
                }
            }
        }

        #region ==     3. 充值方案作废单审核时更改充值方案单分录审核状态     ==

        #region == 3.1 更改充值方案单分录审核状态 ==
        /// <summary>
        /// For each scheme and plan pair found for the sheet, the plan entry is approved only when
        /// the DAO check, converted with VarToInt, equals exactly 1. A result of 0 or 2 leaves that
        /// entry untouched.
        /// </summary>
        public virtual void RechargeSchemePlanEntryApprove(string sheetNo)
        {
            DataTable dtbl = this.Get<RechargeSchemeCancelDao>().GetRechargeSchemePlanCode(sheetNo);
            if (dtbl.Rows.Count > 0)
            {
                for (int i = 0; i < dtbl.Rows.Count; i++)
                {
                    if (BaseUtil.VarToInt(this.Get<RechargeSchemeCancelDao>().GetRechargeSchemePlanEntry(BaseUtil.VarToStr(dtbl.Rows[i]["RechargeSchemeId"]), BaseUtil.VarToStr(dtbl.Rows[i]["RechargeSchemePlanId"]))) == 1)
                    {
                        this.Get<RechargeSchemeCancelDao>().UpdatePlanEntryApprove(BaseUtil.VarToStr(dtbl.Rows[i]["RechargeSchemeId"]), BaseUtil.VarToStr(dtbl.Rows[i]["RechargeSchemePlanId"])); 
                    }
                }
            }
        }
        #endregion

        #region == 3.2 确认充值方案分录是否审核 ==
        /// <summary>
        /// Adds up the DAO result, converted with VarToInt, for each scheme and sheet pair and
        /// returns the total boxed as an object. Results 1, 0 and 1 give 2, and an empty table
        /// gives 0.
        /// </summary>
        public virtual Object IsPlanEntryApprove(string sheetNo)
        {
            DataTable dtbl = this.Get<RechargeSchemeCancelDao>().GetPlanEntryCode(sheetNo);
            int i = 0;
            if (dtbl.Rows.Count > 0)
            {
                for (int j = 0; j < dtbl.Rows.Count; j++)
                {
                    i += BaseUtil.VarToInt(this.Get<RechargeSchemeCancelDao>().IsPlanEntryApprove(BaseUtil.VarToStr(dtbl.Rows[j]["SchemeId"]), BaseUtil.VarToStr(dtbl.Rows[j]["SheetId"])));
                }
            }
            return i;
        }
        #endregion
        #endregion
	}
}
