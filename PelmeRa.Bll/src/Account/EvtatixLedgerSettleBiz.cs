/*
 * Business operations for bank-interface ledger settlement sheets: an existence check on the DAO,
 * and an approval that also stamps the sheet's own approval fields in the same transaction.
 */
using System;
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;

namespace PelmeRa.Bll.Account
{
    public class EvtatixLedgerSettleBiz : EntityBiz<EvtatixLedgerSettleBiz, EvtatixLedgerSettle>
    {
        /// <summary>
        /// 判断Id是否存在(有更新)
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public virtual bool IsExisIdNew(string Id)
        {
            return this.Get<EvtatixLedgerSettleDao>().IsExisIdNew(Id);
        }

        /// <summary>
        /// 审核银行结算单
        /// </summary>
        /// <param name="sheetNo"></param>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // The framework approval runs first. The sheet is then loaded and its flag, approver
            // and time are set, with isApprove stored even when false.
            this.Session.Approve<EvtatixLedgerSettle>(sheetNo, userNo);
            //同时设置审核标识和审核人、审核日期
            EvtatixLedgerSettle entity = this.Session.Load<EvtatixLedgerSettle>(sheetNo);
            entity.ApproveFlag = isApprove;
            entity.ApproveOper = userNo;
            entity.ApproveDate = DateTime.Now;
            this.Session.Update(entity);
        }
    }
}
