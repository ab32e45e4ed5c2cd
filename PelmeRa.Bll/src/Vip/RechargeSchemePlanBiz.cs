/*
 * Approves recharge-scheme publication sheets and answers lookups about them. Approve records
 * approval and stamps the plan. It marks each scheme on the sheet as approved through
 * RechargeSchemeBiz.UpdateSchemeStatus with "1", then writes control records. When the sheet's
 * BranchFlag is "1" it writes one record per granted branch; otherwise it writes a single record
 * with branch "*". Each record copies the scheme row's dates, gift and present settings and
 * message template, with EffectFlag "1" and PlanId taken from PlanSheetId. The remaining methods
 * check ids and names and pass filters to the plan DAO.
 */
using System;
using System.Data;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using LanteTec.Bll;
using LanteTec.Model;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Dal.Vip;

namespace PelmeRa.Bll.Vip
{
	public class RechargeSchemePlanBiz : EntityBiz <RechargeSchemePlanBiz,RechargeSchemePlan>
	{
        #region 审核充值方案发布单
        /// <summary>
        /// 审核充值方案发布单
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="isApprove"></param>
        /// <param name="userNo"></param>
        [LanteTec.Bll.TransactionAttribute]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // Approval, stamping and control-record inserts all run under the method's transaction
            // attribute. Session.Approve runs here before SetMaxStage.
            this.Session.Approve<RechargeSchemePlan>(sheetNo, userNo);

            BizShare.SetMaxStage(this, sheetNo);  // 确定单据的单据的阶段 

            // The reloaded plan is stamped with isApprove, the approving user and the current
            // time, then saved with Update.
            RechargeSchemePlan planObj = this.Session.Load<RechargeSchemePlan>(sheetNo);

            planObj.ApproveFlag = isApprove;
            planObj.ApproveOper = userNo;
            planObj.ApproveDate = DateTime.Now;
            this.Session.Update(planObj);

            // 充值方案发布控制
            RechargeSchemeManage rechargeSchemeManage = new RechargeSchemeManage();

            // 单单充值方案发布单信息
            DataTable dataTableManager = RechargeSchemeBiz.Proxy.GetRechargeSchemePlansByPlanId(planObj.Id, "");

            // A null or empty table means no status updates and no control records, but the
            // approval above still stands.
            if (dataTableManager != null && dataTableManager.Rows.Count > 0)
            {
                for (int i = 0; i < dataTableManager.Rows.Count; i++)
                {
                    // A status of "1" goes through UpdateSchemeStatus unchecked, because only "0"
                    // is guarded by IsAllCancel.
                    RechargeSchemeBiz.Proxy.UpdateSchemeStatus(BaseUtil.VarToStr(dataTableManager.Rows[i]["Id"]), "1"); //根据审核的充植方案生效。审核时更新该方案的状态为已审核状态。

                    DataTable branchGrants = new DataTable();
                    // Branch grants are reread for each scheme row, so N schemes and M granted
                    // branches insert N×M records. Two schemes and three branches give six.
                    if (planObj.BranchFlag == "1") // 主单分店控制为1———对应分店控制表
                    {
                        // 分店控制表信息
                        branchGrants = SheetBranchGrantBiz.Proxy.SelectSheetBranchGrant(sheetNo);

                        // 逐条插入分店控制表
                        for (int j = 0; j < branchGrants.Rows.Count; j++)
                        {
                            rechargeSchemeManage.BranchId = branchGrants.Rows[j]["BranchId"].ToString();
                            rechargeSchemeManage.VipClsIdStr = planObj.VipClsId; 
                            rechargeSchemeManage.SchemeId = BaseUtil.VarToStr(dataTableManager.Rows[i]["Id"]);
                            rechargeSchemeManage.BeginDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["BeginDate"]); 
                            rechargeSchemeManage.EndDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["EndDate"]);
                            rechargeSchemeManage.EffectFlag = "1";
                            rechargeSchemeManage.GiftTicketClsId = BaseUtil.VarToStr(dataTableManager.Rows[i]["GiftTicketClsId"]);
                            rechargeSchemeManage.GiftNumber = BaseUtil.VarToInt(dataTableManager.Rows[i]["GiftNumber"]);
                            rechargeSchemeManage.GiftValidPeriodFlag = BaseUtil.VarToStr(dataTableManager.Rows[i]["GiftValidPeriodFlag"]);
                            rechargeSchemeManage.GiftBeginDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["GiftBeginDate"]);
                            rechargeSchemeManage.GiftEndDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["GiftEndDate"]);
                            rechargeSchemeManage.GiftBeginValidDays = BaseUtil.VarToInt(dataTableManager.Rows[i]["GiftBeginValidDays"]);
                            rechargeSchemeManage.GiftValidDays =   BaseUtil.VarToFloat(dataTableManager.Rows[i]["GiftValidDays"]);
                            rechargeSchemeManage.MessageTemplate = BaseUtil.VarToStr(dataTableManager.Rows[i]["MessageTemplate"]);
                            rechargeSchemeManage.PresentIntegral = BaseUtil.VarToFloat(dataTableManager.Rows[i]["PresentIntegral"]);
                            rechargeSchemeManage.PresentType = BaseUtil.VarToStr(dataTableManager.Rows[i]["PresentType"]);
                            rechargeSchemeManage.VipClsCardFlag = BaseUtil.VarToStr(dataTableManager.Rows[i]["VipClsCardFlag"]);
                            rechargeSchemeManage.PlanId = BaseUtil.VarToStr(dataTableManager.Rows[i]["PlanSheetId"]);
                            RechargeSchemeManageBiz.Proxy.Insert(rechargeSchemeManage);
                        }
                    }
                    else  // 主单分店控制为0———“*”
                    {        
                        // "*" is the all-branches marker, the same value the cancel sheet tests in
                        // its branch grants.
                        rechargeSchemeManage.BranchId = "*";
                        rechargeSchemeManage.VipClsIdStr = planObj.VipClsId;
                        rechargeSchemeManage.SchemeId = BaseUtil.VarToStr(dataTableManager.Rows[i]["Id"]);
                        rechargeSchemeManage.BeginDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["BeginDate"]);
                        rechargeSchemeManage.EndDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["EndDate"]);
                        rechargeSchemeManage.EffectFlag = "1";
                        rechargeSchemeManage.GiftTicketClsId = BaseUtil.VarToStr(dataTableManager.Rows[i]["GiftTicketClsId"]); 
                        rechargeSchemeManage.GiftNumber = BaseUtil.VarToInt(dataTableManager.Rows[i]["GiftNumber"]);
                        rechargeSchemeManage.GiftValidPeriodFlag = BaseUtil.VarToStr(dataTableManager.Rows[i]["GiftValidPeriodFlag"]);
                        rechargeSchemeManage.GiftBeginDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["GiftBeginDate"]);
                        rechargeSchemeManage.GiftEndDate = BaseUtil.VarToDate(dataTableManager.Rows[i]["GiftEndDate"]);
                        rechargeSchemeManage.GiftBeginValidDays = BaseUtil.VarToInt(dataTableManager.Rows[i]["GiftBeginValidDays"]);
                        rechargeSchemeManage.GiftValidDays = BaseUtil.VarToFloat(dataTableManager.Rows[i]["GiftValidDays"]);
                        rechargeSchemeManage.MessageTemplate = BaseUtil.VarToStr(dataTableManager.Rows[i]["MessageTemplate"]);
                        rechargeSchemeManage.PresentIntegral = BaseUtil.VarToFloat(dataTableManager.Rows[i]["PresentIntegral"]);
                        rechargeSchemeManage.PresentType = BaseUtil.VarToStr(dataTableManager.Rows[i]["PresentType"]);
                        rechargeSchemeManage.VipClsCardFlag = BaseUtil.VarToStr(dataTableManager.Rows[i]["VipClsCardFlag"]);
                        rechargeSchemeManage.PlanId = BaseUtil.VarToStr(dataTableManager.Rows[i]["PlanSheetId"]); 
                        RechargeSchemeManageBiz.Proxy.Insert(rechargeSchemeManage);

                    }
                } 
            } 
        }
        #endregion

        #region 编号与名称检测
        /// <summary>
        /// Same rule as the scheme id check: a match needs a non-empty Id.
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            RechargeSchemePlan obj = this.Session.SearchBy<RechargeSchemePlan>("Id", id);

            return obj != null && BaseUtil.VarToStr(obj.Id) != "";
        }

        /// <summary>
        /// A clash needs another sheet holding the name, compared by Id ignoring case. An empty id
        /// makes any match a clash.
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            RechargeSchemePlan obj = this.Session.SearchBy<RechargeSchemePlan>("Name", name);
            return (obj != null) && (BaseUtil.VarToStr(obj.Id) != "") && (BaseUtil.VarToStr(obj.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }
        #endregion

        #region  查询会员充值方案
        /// <summary>
        /// 查询会员充值方案
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public virtual DataTable GetRechargeSchemePlans(string strWhere)
        {
            return this.Get<RechargeSchemePlanDao>().GetRechargeSchemePlans(strWhere);
        } 
        #endregion


        #region 充值方案发布单中对应的充值方案的过滤
        /// <summary>
        /// 充值方案发布单中对应的充值方案的过滤，该方法初衷是为了实现，充值方案的过期状态，及在发布其他单据时，过滤掉其他单据已经审核通过的充值方案数据。
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual Object IsExistRechargeSchemeCancel(string Id)
        {
            // Returns the DAO's object result unconverted.
            return this.Get<RechargeSchemePlanDao>().IsExistRechargeSchemeCancel(Id);
        }
        #endregion

        #region 检测充值方案
        /// <summary>
        /// 检测充值方案 
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual Object IsExistRechargeSchemeCancelApprove(string Id)
        {
            // Returns the DAO's object result unconverted, like IsExistRechargeSchemeCancel.
            return this.Get<RechargeSchemePlanDao>().IsExistRechargeSchemeCancelApprove(Id);
        }
        #endregion

        #region "会员充值方案发布单"参照"充值方案单"
        /// <summary>
        /// "会员充值方案发布单"参照"充值方案单"-当前分店管理的未生效的充值方案和编辑充值方案发布单的充值方案
        /// </summary>
        /// <param name="strWhere"></param>
        /// <param name="operatorId"></param>
        /// <param name="isRechargeSchemePlan"></param>
        /// <returns></returns>
        public virtual DataTable GetRechargeSchemes(string strWhere, string operatorId, string isRechargeSchemePlan)
        {
            return this.Get<RechargeSchemePlanDao>().GetRechargeSchemes(strWhere, operatorId, isRechargeSchemePlan);
        }
        #endregion
	}
}
