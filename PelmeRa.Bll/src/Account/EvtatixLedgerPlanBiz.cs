/*
 * Business operations for ledger payment-time plans. Most lookups and the duplicate-name checks go
 * straight to EvtatixLedgerPlanDao. Approval runs the framework approval first and then stamps the
 * plan's own approval fields. Stopping a plan only rewrites its effect flag. Settlement sheets for
 * the bank interface are generated by a stored procedure that reports how many succeeded.
 */
using System;
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;
using System.Collections.Generic;
using ZalvoRa.Core;
namespace PelmeRa.Bll.Account
{
    public class EvtatixLedgerPlanBiz : EntityBiz<EvtatixLedgerPlanBiz, EvtatixLedgerPlan>
    {
        
        /// <summary>
        /// 是否生效
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual string GetEffectFlag(string Id)
        {
            // The effect flag, begin date and end date come back as strings exactly as the DAO
            // returns them.
            return this.Get<EvtatixLedgerPlanDao>().GetEffectFlag(Id);
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual string GetBeginDate(string Id)
        {
            return this.Get<EvtatixLedgerPlanDao>().GetBeginDate(Id);
        }

        /// <summary>
        /// 截止时间
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual string GetEndDate(string Id)
        {
            return this.Get<EvtatixLedgerPlanDao>().GetEndDate(Id);
        }

        /// <summary>
        /// 判断名称是否重复（有更新）
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public virtual bool IsExisNameNew(string Id, string sheetName)
        {
            // The Id is passed along with the name, so the DAO can tell the record being updated
            // apart from other records that use the same name.
            return this.Get<EvtatixLedgerPlanDao>().IsExisNameNew(Id, sheetName);
        }
        /// <summary>
        /// 判断名称是否重复
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public virtual string RepeatValidate(EvtatixLedgerPlan entity)
        {
            return this.Get<EvtatixLedgerPlanDao>().RepeatValidate(entity);
        }

        /// <summary>
        /// 取结算方式
        /// </summary>
        /// <returns></returns>
        public virtual List<EvtatixLedgerPayWay> GetEvtatixLedgerPayWayList()
        {
            try
            {
                // The DAO supplies the query, and ListFromFree maps its rows to
                // EvtatixLedgerPayWay objects.
                return this.Session.ListFromFree<EvtatixLedgerPayWay>(this.Get<EvtatixLedgerPlanDao>().GetEvtatixLedgerPayWayList());
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// 审核设置批量支付时间方案
        /// </summary>
        /// <param name="sheetNo"></param>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // Both steps share one transaction. If the load or update fails, the framework
            // approval is rolled back together with it.
            this.Session.Approve<EvtatixLedgerPlan>(sheetNo, userNo);
            //同时设置审核标识和审核人、审核日期
            EvtatixLedgerPlan entity = this.Session.Load<EvtatixLedgerPlan>(sheetNo);
            // isApprove is stored as given, so passing false still records the approving user and
            // the current time.
            entity.ApproveFlag = isApprove;
            entity.ApproveOper = userNo;
            entity.ApproveDate = DateTime.Now;
            this.Session.Update(entity);
        }

        /// <summary>
        /// 停用
        /// </summary>
        /// <param name="sheetNo"></param>
        [Transaction]
        public virtual void Stop(string sheetNo, string effectFlag, string userNo)
        {

            EvtatixLedgerPlan entity = this.Session.Load<EvtatixLedgerPlan>(sheetNo);

            // The flag is written as supplied. Its value is not checked and the approval state is
            // not looked at.
            entity.EffectFlag = effectFlag;
            this.Session.Update(entity);
        }

        /// <summary>
        ///  生成银行接口的结算单
        /// </summary>
        [Transaction]
        public virtual int ExecuteCreateLedgerSettle(string sheetIds)
        {
            Dm_Pr_Auto_CreateEvtatixLedgerSettle le = new Dm_Pr_Auto_CreateEvtatixLedgerSettle();
            //执行方式 0为用户手动执行,1定时执行
            le.Type = "0";
            // All selected sheet ids go to the procedure as one string.
            le.SheetArray = sheetIds;
            this.Session.ExecProc(le);
            // SuccessNum is read after ExecProc, so it holds what the procedure set during the
            // call.
            return le.SuccessNum;
        }
    }

}
