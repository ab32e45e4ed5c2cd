/*
 * Manages the per-branch control records of published recharge schemes. It deletes them, switches
 * their effect flag, stops one, extends its end date, and lists them by member class and branch or
 * by id. DeferScheme is the only method with checks of its own; the others pass straight to the
 * manage DAO. The last two methods use the plan DAO to read a scheme's plan-sheet rows and rewrite
 * each row's end date.
 */
using System;
using System.Collections.Generic;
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

	public class RechargeSchemeManageBiz : EntityBiz<RechargeSchemeManageBiz, RechargeSchemeManage>
	{
        /// <summary>
        /// 删除充值方案控制定义
        /// </summary>
        /// <param name="SchemeId"></param>
        /// <param name="BranchId"></param>
        public virtual void DeleteRechargeSchemeManageItem(string SchemeId,string BranchId)
        {
            this.Get<RechargeSchemeManageDao>().DeleteRechargeSchemeManageItem(SchemeId, BranchId);
        }

        #region 控制充值方案发布单的分店立刻停用方案
        /// <summary>
        /// 控制充值方案发布单的分店立刻停用方案
        /// </summary>
        /// <param name="schemeId">充值方案ID「SchemeId」</param>
        /// <param name="branchId">分店ID</param>
        /// <param name="isAllStop">是否立刻停用（“0”为停用，“1”为启用）</param>
        public virtual void UpdateEffectFlag(string schemeId, string branchId, string isAllStop)
        {
            this.Get<RechargeSchemeManageDao>().UpdateEffectFlag(schemeId, branchId, isAllStop);
        }
        #endregion

        #region 控制充值方案发布单的分店控制表停用充值方案
        /// <summary>
        /// 控制充值方案发布单的分店控制表停用充值方案
        /// </summary>
        /// <param name="key">充值方案控制表ID「ID」</param>
        /// <returns></returns>
        public virtual bool StopScheme(string key)
        {
            return this.Get<RechargeSchemeManageDao>().StopScheme(key);
        } 
        #endregion

        #region 充值方案延期
        /// <summary>
        /// 充值方案延期
        /// </summary>
        /// <param name="keyAsStr">充值方案ID</param>
        /// <param name="endDate">延期后的时间</param>
        /// <param name="Message">执行失败时的提示信息</param>
        /// <returns></returns>
        public virtual bool DeferScheme(string keyAsStr, DateTime endDate, out string Message)
        {
            // Rejects a missing record, or a new end date earlier than the current one. An equal
            // date passes, because only a strictly smaller date fails.
            RechargeSchemeManage obj = this.Session.Load<RechargeSchemeManage>(keyAsStr);
            if (obj == null)
            {
                Message = "延期的方案不存在！";
                return false;
            }
            if (endDate < obj.EndDate)
            {
                Message = "延期时间小于当前方案结束日期,请重新选择！";
                return false;
            }
            Message = "";
            // This changes only the loaded object; the stored end date is written by
            // DeferRechargeSchemeManage, whose result becomes the return value.
            obj.EndDate = endDate;
            return this.Get<RechargeSchemeManageDao>().DeferRechargeSchemeManage(keyAsStr, endDate);
        } 
        #endregion

        #region  获取充值方案分店控制信息
        /// <summary>
        /// 获取充值方案分店控制信息
        /// </summary>
        /// <param name="vipClsId">会员类型ID</param>
        /// <param name="banchId">分店ID</param>
        /// <returns></returns>
        public virtual DataTable GetList(string vipClsId, string banchId)
        {
            return this.Get<RechargeSchemeManageDao>().GetList(vipClsId, banchId);  
        } 
        #endregion

        #region 获得有效的充值方案
        /// <summary>
        /// 获得有效的充值方案
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual List<RechargeSchemeManage> GetRechargeSchemeEntryList(string Id)
        {
            // ListFromFree maps the DAO result for this id into control-record objects.
            return this.Session.ListFromFree<RechargeSchemeManage>(this.Get<RechargeSchemeManageDao>().GetRechargeSchemeEntryList(Id));
        }
        #endregion

        #region 充值方案延期--其他单据的销售方案结束时间也相应的变更

        #region 获取充值方案单的单据编号
        /// <summary>
        /// 获取充值方案单的单据编号
        /// </summary>
        /// <param name="Id">充值方案ID</param>
        /// <returns>返回充值方案单的单据编号</returns>
        public virtual DataTable selectEndDate(string Id)
        {
            return this.Get<RechargeSchemePlanDao>().selectEndDate(Id);
        }
        #endregion

        #region  获取单据编号并更改结束时间
        /// <summary>
        /// 更改充值方案单的时间
        /// </summary>
        /// <param name="date">充值方案单信息</param>
        /// <param name="endDate">结束时间</param>
        public virtual void updateEndDate(DataTable date, string endDate)
        {
            // Each row must carry SheetId, SchemeId and EndDate columns, or the DataRow indexer
            // throws.
            foreach (DataRow row in date.Rows)
            {
                // The stored value is the row's EndDate text with endDate appended as a string. An
                // EndDate text "X" and endDate "Y" give "XY".
                this.Get<RechargeSchemePlanDao>().updateEndDate(BaseUtil.VarToStr(row["SheetId"]), BaseUtil.VarToStr(row["SchemeId"]),
                        BaseUtil.VarToStr(row["EndDate"]) + endDate);
            }
        }
        #endregion
        #endregion
	}
}
