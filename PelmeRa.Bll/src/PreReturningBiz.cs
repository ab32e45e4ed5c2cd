/*
 * Builds and manages pre-return sheets (PreReturning): it lists them through a stored procedure,
 * drafts a new one from a receiving note, and approves or stops them. Approve and OrderStop both
 * change the sheet's EffectFlag and then may run the AutoSendMessage procedure, with ClsType "0"
 * after approval and "1" after stopping. Whether a message is sent depends on two things: an
 * auto-send SMS template matching the sheet type, taken from the first two characters of the sheet
 * number, and the Sms_AllowSend_Flag setting.
 */
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;
using System.Collections.Generic;

namespace PelmeRa.Bll
{
    public class PreReturningBiz : EntityBiz<PreReturningBiz, PreReturning>
    {
        /// <summary>
        /// 按存储过程查询。
        /// </summary>
        public virtual List<PreReturning> ListByProc(string SheetType, string OperId, string OperBranchId, string OperSuperGrantFlag, string BranchId, string SupplierId, string CustomerId, string VoucherId, string OptionId)
        {
            // Every argument is copied unchanged into the procedure's parameter object, and
            // ListFromFree maps the returned reader onto PreReturning.
            SelectVoucher dao = new SelectVoucher();
            dao.SheetType = SheetType;
            dao.OperId = OperId;
            dao.OperBranchId = OperBranchId;
            dao.OperSuperGrantFlag = OperSuperGrantFlag;
            dao.BranchId = BranchId;
            dao.SupplierId = SupplierId;
            dao.CustomerId = CustomerId;
            dao.VoucherId = VoucherId;
            dao.OptionId = OptionId;
            return Session.ListFromFree<PreReturning>(Session.GetProcDataReader(dao));
        }

        public virtual PreReturning Create(string VoucherId)
        {
            PreReturning model = new PreReturning();
            // A null or empty VoucherId yields a blank sheet with no details, without reading any
            // receiving note.
            if (string.IsNullOrEmpty(VoucherId))
            {
                return model;
            }
            ReceivingNote receivingNote = Session.Load<ReceivingNote>(VoucherId);
            model.VoucherId = VoucherId;
            model.SalesMan = receivingNote.SalesMan;
            model.SalesManName = receivingNote.SalesManName;
            model.BranchId = receivingNote.BranchId;
            model.BranchName = receivingNote.BranchName;
            // Each copied entry gets a distinct negative FlowId, counting down: with three entries
            // they are -1, -2 and -3.
            int FlowId = -1;
            foreach (ReceivingNoteEntry entry in receivingNote.Details)
            {
                PreReturningEntry detail = new PreReturningEntry();
                detail.FlowId = FlowId;
                FlowId--;
                detail.ItemId = entry.ItemId;
                detail.Barcode = entry.Barcode;
                detail.ItemName = entry.ItemName;
                detail.UnitId = entry.UnitId;
                // The returned quantity starts as the full received quantity.
                detail.ReturnQty = entry.ReceiveQty;
                detail.UnitFactor = entry.UnitFactor;
                detail.ActualQty = entry.ActualQty;
                detail.ActualPrice = entry.ActualPrice;
                detail.SubAmt = entry.SubAmt;
                model.Details.Add(detail);
            }
            return model;
        }

        /// <summary>
        /// 审核销售退货通知单。
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // Approval and the stage update run before the sheet is reloaded, so the EffectFlag
            // change is saved on top of them.
            Session.Approve<PreReturning>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            PreReturning matchingBill = Session.Load<PreReturning>(sheetNo);
            matchingBill.EffectFlag = true;
            Session.Update(matchingBill);
            //自动发送短信
            EntityParams parms = new EntityParams();
            // The sheet type is the first two characters of sheetNo, so a shorter sheetNo makes
            // Substring throw. Single quotes are doubled because the value is placed inside a SQL
            // string literal.
            parms.SqlFilter = " b.SheetType= '" + sheetNo.Substring(0, 2).Replace("'", "''") + "' and a.AutoSendFlag='1' ";
            List<PelmeRa.Model.SMS.SmsTemplate> SmsTemplatelist = Session.ListByParams<PelmeRa.Model.SMS.SmsTemplate>(parms);
            string MobileWare = SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value;
            // A message is sent only when at least one auto-send template matches and the
            // Sms_AllowSend_Flag setting is anything other than "0".
            if (SmsTemplatelist.Count > 0 && MobileWare != "0")
            {
                AutoSendMessage dao = new AutoSendMessage();
                dao.SheetId = sheetNo;
                dao.ClsType = "0";//0 - 审核预申请单，1 - 终止预申请单
                Session.ExecProc(dao);
            }
        }
        /// <summary>
        /// 预申请终止
        /// </summary>
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string CancelReason, out string Message)
        {
            PreReturning model = Session.Load<PreReturning>(sheetNo);
            // These checks run in order, and each one returns early with its reason in Message,
            // leaving the sheet unchanged.
            if (model == null)
            {
                Message = "终止的单据不存在！";
                return;
            }
            if (model.ApproveFlag == false)
            {
                Message = "终止的单据未审核，无需终止删除即可！";
                return;
            }
            if (model.EffectFlag == false)
            {
                Message = "终止的单据已是终止状态，无需终止！";
                return;
            }
            EntityParams parms = new EntityParams();
            parms.SqlFilter = " a.VoucherId ='" + sheetNo.Replace("'", "''") + "' and a.ApproveFlag = '1' ";
            // Any approved returning sheet whose VoucherId is this sheet number blocks the stop.
            if (ReturningBiz.Proxy.ListByParams(parms).Count > 0)
            {
                Message = "终止的单据被退货单引用，不可以被终止！";
                return;
            }
            PreReturning matchingBill = PreReturningBiz.Proxy.Load(sheetNo);
            matchingBill.CancelOper = userNo;
            matchingBill.CancelDate = System.DateTime.Now;
            matchingBill.CancelReason = CancelReason;
            matchingBill.EffectFlag = false;//匹配单置为无效
            PreReturningBiz.Proxy.Update(matchingBill);
            // An empty Message tells the caller the stop succeeded.
            Message = "";
            //自动发送短信
            EntityParams p = new EntityParams();
            p.SqlFilter = " b.SheetType= '" + sheetNo.Substring(0, 2).Replace("'", "''") + "' and a.AutoSendFlag='1' ";
            List<PelmeRa.Model.SMS.SmsTemplate> SmsTemplatelist = Session.ListByParams<PelmeRa.Model.SMS.SmsTemplate>(p);
            string MobileWare = SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value;
            if (SmsTemplatelist.Count > 0 && MobileWare != "0")
            {
                AutoSendMessage dao = new AutoSendMessage();
                dao.SheetId = sheetNo;
                dao.ClsType = "1";//0 - 审核预申请单，1 - 终止预申请单
                Session.ExecProc(dao);
            }
        }
    }
}
