/*
 * Business operations on delivery notes: completing a note, listing and totalling notes with the
 * same filter arguments, editing consignee details, and recording in-transit stock. Most methods
 * hand their arguments straight to DeliveryNoteDao. DeliveryNoteDone and StockInTransitOutQty also
 * run stored procedures through the session, and both carry the Transaction attribute.
 */
using System;
using System.Collections.Generic;
using PelmeRa.Model;
using ZalvoRa.Core;
using LanteTec.Dal;
using LanteTec.Bll;
using PelmeRa.Bll.Delivery;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 配送通知单Biz类
    /// </summary>	
    public class DeliveryNoteBiz : EntityBiz<DeliveryNoteBiz, DeliveryNote>
    {
        /// <summary>
        /// 完成配送
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="sheetAmt"></param>
        /// <param name="userNo"></param>
        /// <param name="operBranchId"></param>
        /// <returns></returns>
        [Transaction]
        public virtual bool DeliveryNoteDone(string sheetNo, double sheetAmt, string userNo, string operBranchId, DeliveryNote dn)
        {
            // The flag update writes the status, operator and amount fields from dn. The balance
            // procedure runs only when this update reports at least one affected row; otherwise
            // the method returns false and no procedure is executed.
            if (Get<DeliveryNoteDao>().UpdateFlag(dn.Id, dn.DeliveryOper, dn.OperId1, dn.OperDate1, dn.OperId2, dn.OperDate2, dn.Status, dn.SheetAmt, dn.Payee) > 0)
            {
                // The procedure takes its sheet number and amount from the sheetNo and sheetAmt
                // arguments rather than from dn. It records userNo as both operator and approver,
                // and passes dn.VoucherId as the related sheet.
                BalanceDeliveryNodeDone proc = new BalanceDeliveryNodeDone();
                proc.SheetId = sheetNo;
                proc.SheetAmt = sheetAmt;
                proc.OperId = userNo;
                proc.ApproveOper = userNo;
                proc.OperBranchId = operBranchId;
                proc.RTSheetId = dn.VoucherId;
                Session.ExecProc(proc);
                return true;
            }
            else
            {
                return false;
            }
        }
        public virtual List<DeliveryNote> ListBySqlParams(IPagerInfo PagerInfo, string fieldName, string fieldValue, string SheetType, string OperId, string SqlFilter, DataTableRef tableRef = null)
        {
            // OnGetTotalData accepts the same filter arguments, so totals can be computed for the
            // list this method pages.
            return Session.ListFromFree<DeliveryNote>(Get<DeliveryNoteDao>().listByParamsD(PagerInfo, fieldName, fieldValue, SheetType, OperId, SqlFilter, tableRef));
        }

        public virtual string getUpdate(string Consignee, string ConMobile, string ConAddr, string SendDate, string Id, string Memo)
        {
            return Get<DeliveryNoteDao>().getUpdate(Consignee, ConMobile, ConAddr, SendDate, Id, Memo);
        }

        public virtual int Update(DeliveryNote entity)
        {
            return Get<DeliveryNoteDao>().Update(entity);
        }



        /// <summary>
        /// 在途库存
        /// </summary>
        /// <param name="type"></param>
        [Transaction]
        public virtual void StockInTransitOutQty(string type, DeliveryNote dn)
        {
            // The branch comes from the retail sheet referenced by dn.VoucherId, not from the
            // delivery note itself.
            string BranchId = RetailBiz.Proxy.Load(dn.VoucherId).BranchId;
            SalesTransitOutQty proc = new SalesTransitOutQty();
            proc.type = type;
            proc.SheetId = dn.Id;
            proc.BranchId = BranchId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 修改微信订单O2O状态
        /// </summary>
        /// <param name="O2OId"></param>
        /// <param name="status"></param>
        /// <param name="PayFlag"></param>
        /// <param name="ServerIp"></param>
        /// <param name="Port"></param>
        /// <returns></returns>
        public virtual bool updateO2OStatus(string O2OId, string status, string PayFlag, string ServerIp, string Port)
        {
            // ServerIp and Port are passed through unchanged to the DAO, together with the order
            // id and the status values.
            return Get<DeliveryNoteDao>().updateO2OStatus(O2OId, status, PayFlag, ServerIp, Port);
        }
        public virtual Object OnGetTotalData(IPagerInfo PagerInfo, string fieldName, string fieldValue, string SheetType, string OperId, string SqlFilter)
		{
			return Get<DeliveryNoteDao>().OnGetTotalData(PagerInfo,fieldName,fieldValue,SheetType,OperId,SqlFilter);
		}
    }
}
