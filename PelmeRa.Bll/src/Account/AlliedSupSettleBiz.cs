/*
 * Approves allied supplier settlement sheets and reads supplier account data for settlement.
 * Approval can also post a reversal: the new reversing sheet is inserted and the original is
 * marked as reversed, then the framework approval, the stage update and a stored procedure all run
 * in one transaction. The account query hands its filters to a stored procedure, while the
 * pay-date and list lookups go to the DAO.
 */
using System;
using PelmeRa.Model;
using PelmeRa.Dal;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;
using LanteTec.Model;
using LanteTec.Bll;
using LanteTec.Dal;
using System.Data;
using ZalvoRa.Core;
namespace PelmeRa.Bll.Account
{
    public class AlliedSupSettleBiz: EntityBiz<AlliedSupSettleBiz, AlliedSupSettle>
    {

        ///<summary>
        ///审核结算单
        ///</summary>
        [Transaction]
        public virtual void Approve(string sheetno, string userNo, string operBranchId, AlliedSupSettle redSheet = null,AlliedSupSettle old = null)
        {
		
            string sheetId = sheetno;
            // A reversal needs both sheets; if only one is given, the call is a plain approval of
            // sheetno.
            if (redSheet != null&&old!=null) //红冲单
            {
                // From here on the reversing sheet is the one approved and processed, and sheetno
                // is no longer used.
                sheetId = redSheet.Id;
                // The reversing sheet is inserted before Session.Approve runs, so the approval can
                // find it by its Id.
                this.Session.Insert(redSheet);
                old.RedState = "1"; //已冲销
                old.RedSheetId = redSheet.Id;
                this.Session.Update(old);
            }
		
            this.Session.Approve<AlliedSupSettle>(sheetId, userNo);
		
            BizShare.SetMaxStage(this, sheetId);
            ApproveAlliedSupSettle _procedure = new ApproveAlliedSupSettle();
            _procedure.SheetId = sheetId;
            _procedure.OperId = userNo;
            _procedure.OperBranchId = operBranchId;
            this.Session.ExecProc(_procedure);
        }


        public virtual DataTable ListBySupplierId(string supplierId, string settleDate, string operId)
        {
            return this.Get<AlliedSupSettleDao>().ListBySupplierId(supplierId, settleDate, operId);
        }

        public virtual DataTable GetAlliedSupplierAccount(string supplierId, string settleDate, string operId,string branchFlag =null,string branchId =null)
        {

            // TrimEnd strips every trailing semicolon, so "01;02;;" becomes "01;02"; null or empty
            // values go to the procedure unchanged.
            if (!String.IsNullOrEmpty(branchId))
            {
                //去掉最后的";"
                branchId = branchId.TrimEnd(';');
            }
            GetAlliedSupplierAccount _procedure = new GetAlliedSupplierAccount();
            _procedure.SupplierId = supplierId;
            _procedure.SettleDate = settleDate;
            _procedure.OperId = operId;
            _procedure.BranchFlag = branchFlag;
            _procedure.BranchId = branchId;
            return this.Session.GetProcDataTable(_procedure);
        }

        public virtual DateTime GetLastPayDate(string supplierId)
        {
            return this.Get<AlliedSupSettleDao>().GetLastPayDate(supplierId);
        }

    }

}
