/*
 * Business logic for consignment supplier settlements. Approve runs in one transaction and does
 * not insert the red sheet. It only marks the original as reversed and then approves the red
 * sheet's Id. The other methods feed the settlement form: payable data from the
 * GetConsignSupplierAccount procedure, the last settle date and starting flow ids through
 * SupSettleDao, and an existence check.
 */
using System;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal.Account;
using PelmeRa.Model;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 代销供应商结算单 业务逻辑
    /// </summary>
    public partial class ConsignSupSettleBiz : EntityBiz<ConsignSupSettleBiz, ConsignSupSettle>
    {
        /// <summary>
        /// 审核；红冲时红冲单已由调用方保存，这里把原单标为已红冲(RedState "1")，审核的是红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, string operBranchId, ConsignSupSettle redSheet = null, ConsignSupSettle old = null)
        {
            string sheetId = sheetNo;
            // Both redSheet and old are needed to enter this branch. Session.Insert is not called
            // here, so redSheet has to be stored already when Approve is called.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<ConsignSupSettle>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveConsignSupSettle proc = new ApproveConsignSupSettle();
            proc.SheetId = sheetId;
            // Unlike the plain approvals, this procedure also receives the operator and the
            // operating branch.
            proc.OperId = userNo;
            proc.OperBranchId = operBranchId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 代销供应商应付数据：Tables[0] 入库，Tables[1] 销售
        /// </summary>
        public virtual DataSet GetConsignSupplierAccount(string supplierId, string settleDate, string operId, string branchFlag, string branchId)
        {
            // A trailing semicolon is stripped, so "01;02;" becomes "01;02". Null or empty values
            // are passed on unchanged.
            if (!string.IsNullOrEmpty(branchId))
            {
                branchId = branchId.TrimEnd(';');
            }
            GetConsignSupplierAccount proc = new GetConsignSupplierAccount();
            proc.SupplierId = supplierId;
            proc.SettleDate = settleDate;
            proc.OperId = operId;
            proc.BranchFlag = branchFlag;
            proc.BranchId = branchId;
            return Session.GetProcDataSet(proc);
        }

        /// <summary>
        /// 末次结算日期(beforeDate 非空时取其前的一次)；从未结算为 DateTime.MinValue
        /// </summary>
        public virtual DateTime GetLastPayDate(string supplierId, string beforeDate, string branchFlag, string branchId)
        {
            // The SupSettleDao query also serves SupSettleBiz; this consignment variant adds the
            // before-date and branch filters.
            return Get<SupSettleDao>().GetConsignLastPayDate(supplierId, beforeDate, branchFlag, branchId);
        }

        /// <summary>结算单是否已存在</summary>
        public virtual bool IsExists(string id)
        {
            return Session.Exists<ConsignSupSettle>(id);
        }

        /// <summary>入库明细的起始流水号(现有最大流水号加一)</summary>
        public virtual int GetMaxFlowIdOnEntry()
        {
            // Entry and sale details are numbered separately, each by the table name given to
            // GetMaxFlowId.
            return Get<SupSettleDao>().GetMaxFlowId("ConsignSupSettleEntry");
        }

        /// <summary>销售明细的起始流水号(现有最大流水号加一)</summary>
        public virtual int GetMaxFlowIdOnSale()
        {
            return Get<SupSettleDao>().GetMaxFlowId("ConsignSupSettleSale");
        }
    }
}
