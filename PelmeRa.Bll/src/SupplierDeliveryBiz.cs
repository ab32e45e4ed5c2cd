/*
 * Approves and stops supplier delivery sheets and updates enquiry quantities. Approve marks the
 * sheet approved, records its stage, sets EffectFlag, runs the ApprovePurchaseOrder procedure and
 * may queue an SMS. OrderStop refuses with a message when the sheet is missing, unapproved,
 * already stopped or cited by an approved receiving note. Otherwise it runs the
 * StopDirectDeliveryOrder procedure and may queue an SMS of another class. Each SMS is queued only
 * when auto-send templates exist for the sheet type and the SMS setting is not "0".
 */
using System;
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model.SMS;
using PelmeRa.Model;



namespace PelmeRa.Bll
{
    /// <summary>供应商配送单的业务逻辑类。</summary>
    public class SupplierDeliveryBiz : EntityBiz<SupplierDeliveryBiz, PelmeRa.Model.SupplierDelivery>
    {
        #region 审核
        /// <summary>
        /// 采购订单审核操作
        /// </summary>
        /// <param name="sheetNo">单据号码</param>
        /// <param name="isApprove">True审核False弃审</param>
        /// <param name="userNo">审核人/弃审人编号</param>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<PelmeRa.Model.SupplierDelivery>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);

            //根据明细表更新总单数据
            PelmeRa.Model.SupplierDelivery sup = Session.Load<PelmeRa.Model.SupplierDelivery>(sheetNo);
            // A true EffectFlag marks the sheet as in force, and OrderStop treats a false flag as
            // already stopped.
            sup.EffectFlag = true;
            Session.Update(sup);
            ApprovePurchaseOrder op = new ApprovePurchaseOrder();
            op.SheetId = sup.Id;
            Session.ExecProc(op);

            EntityParams p = new EntityParams();
            // The first two characters of sheetNo name the sheet type, so a shorter sheetNo makes
            // Substring throw. Doubled quotes keep the value inside the SQL literal.
            p.SqlFilter = " b.SheetType= '" + sheetNo.Substring(0, 2).Replace("'", "''") + "' and a.AutoSendFlag='1' ";
            List<SmsTemplate> list = Session.ListByParams<SmsTemplate>(p);
            string allowSendFlag = SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value;
            if (list.Count > 0 && allowSendFlag != "0")
            {
                AutoSendMessage aa = new AutoSendMessage();
                aa.SheetId = sheetNo;
                aa.ClsType = "0";
                Session.ExecProc(aa);
            }
        }
        #endregion

        #region 终止订单
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string CancelReason, out string Message)
        {
            // Each early return assigns Message, as the out parameter requires. The checks run in
            // this order before anything is written.
            PelmeRa.Model.SupplierDelivery supply = Session.Load<PelmeRa.Model.SupplierDelivery>(sheetNo);
            if (supply == null)
            {
                Message = "终止的单据不存在！";
                return;
            }
            if (!supply.ApproveFlag)
            {
                Message = "终止的单据未审核，无需终止删除即可！";
                return;
            }
            if (!supply.EffectFlag)
            {
                Message = "终止的单据已是终止状态，无需终止！";
                return;
            }
            EntityParams p1 = new EntityParams();
            // Stopping is blocked when any approved receiving note has this sheet as its
            // VoucherId; unapproved notes do not block it.
            p1.SqlFilter = " a.VoucherId ='" + sheetNo.Replace("'", "''") + "' and ApproveFlag = '1' ";
            if (ReceivingNoteBiz.Proxy.ListByParams(p1).Count > 0)
            {
                Message = "终止的单据被验收入库单引用，不可以被终止！";
                return;
            }
            StopDirectDeliveryOrder op = new StopDirectDeliveryOrder();
            op.SheetId = sheetNo;
            op.CancelOper = userNo;
            // The cancel date is sent as text in the current culture's default DateTime format.
            op.CancelDate = DateTime.Now.ToString();
            op.CancelReason = CancelReason;
            Session.ExecProc(op);
            // Message comes from the procedure's output, and the SMS below is queued whatever it
            // says.
            Message = op.Message;
            EntityParams p = new EntityParams();
            p.SqlFilter = " b.SheetType= '" + sheetNo.Substring(0, 2).Replace("'", "''") + "' and a.AutoSendFlag='1' ";
            List<SmsTemplate> list = Session.ListByParams<SmsTemplate>(p);
            string allowSendFlag = SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value;
            if (list.Count > 0 && allowSendFlag != "0")
            {
                AutoSendMessage aa = new AutoSendMessage();
                aa.SheetId = sheetNo;
                // ClsType "1" sets this send apart from the "0" sent on approval.
                aa.ClsType = "1";
                Session.ExecProc(aa);
            }
        }
        #endregion

        #region 修改询价单数量
        [Transaction]
        public virtual void UpdateEnquiryRequestEntryQty(string sheetId)
        {
            Get<SupplierDeliveryDao>().UpdateEnquiryRequestEntryQty(sheetId);
        }
        #endregion
    }
}
