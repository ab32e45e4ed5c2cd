/*
 * Checks gift-exchange plans for overlapping gifts and approves them. CheckItem passes the item
 * and the plan's date, branch, vip-class and plan-type ranges to the PmCheckGifItem procedure and
 * returns its result set. Approve marks the plan approved and effective, then writes one
 * GiftExChangePlanManage row per branch per gift line. GiftExChangePlanManageBiz later queries and
 * stops those rows.
 */
using System;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Model.Vip;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Vip
{
    /// <summary>
    /// 赠品兑换计划 业务逻辑
    /// </summary>
    public partial class GiftExChangePlanBiz : EntityBiz<GiftExChangePlanBiz, GiftExChangePlan>
    {
        /// <summary>
        /// 同一礼品(商品、条码)是否已在别的计划中与本计划的时间、门店、会员范围重叠；有则返回该计划
        /// </summary>
        public virtual DataTable CheckItem(string itemId, string barcode, string sheetId, string branchIds, string vipClsIds,
            string beginDate, string endDate, string branchFlag, string vipFlag, string planFlag)
        {
            PmCheckGifItem proc = new PmCheckGifItem();
            proc.CheckType = "I";
            proc.CheckId = itemId;
            proc.Barcode = barcode;
            proc.SheetId = sheetId;
            proc.BranchId = branchIds;
            proc.VipClsId = vipClsIds;
            proc.BeginDate = beginDate;
            proc.EndDate = endDate;
            proc.BranchFlag = branchFlag;
            proc.VipFlag = vipFlag;
            proc.PlanFlag = planFlag;
            return Session.GetProcDataTable(proc);
        }

        /// <summary>
        /// 审核：写审核人与审核阶段，计划生效，每个门店(全部门店为 '*')每行礼品记一条生效记录
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<GiftExChangePlan>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);

            GiftExChangePlan plan = Session.Load<GiftExChangePlan>(sheetNo);
            plan.EffectFlag = true;
            Session.Update(plan);

            // A branch flag of "0", or an empty branch list, yields a single "*" entry. Otherwise
            // BranchId is split on commas or semicolons with empty parts dropped; for example,
            // "01;02," gives "01" and "02".
            string[] branches = BaseUtil.VarToStr(plan.BranchFlag) == "0" || string.IsNullOrEmpty(BaseUtil.VarToStr(plan.BranchId))
                ? new string[] { "*" }
                : plan.BranchId.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Rows multiply: 2 branches and 3 gift lines insert 6 manage rows. Each row copies the
            // plan's dates, vip classes and plan flag, and each is marked effective with "1".
            foreach (string branchId in branches)
            {
                foreach (GiftExChangePlanEntry entry in plan.Details)
                {
                    GiftExChangePlanManage m = new GiftExChangePlanManage();
                    m.SheetId = plan.Id;
                    // Trim removes spaces left by the split; for example, "01, 02" yields "02"
                    // rather than " 02".
                    m.BranchId = branchId.Trim();
                    m.VipClsId = plan.VipClsId;
                    m.BeginDate = plan.BeginDate;
                    m.EndDate = plan.EndDate;
                    m.ItemId = entry.ItemId;
                    m.Barcode = entry.Barcode;
                    m.Integral = entry.Integral;
                    m.ItemQty = entry.ItemQty;
                    m.LimitQty = entry.LimitQty;
                    m.EffectFlag = "1";
                    m.PlanFlag = plan.PlanFlag;
                    Session.Insert(m);
                }
            }
        }
    }
}
