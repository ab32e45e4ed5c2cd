/*
 * Approves, converts and deletes purchase plan sheets. Approve records the approval and the stage,
 * then queues an SMS through a procedure when auto-send templates exist for the sheet's type and
 * the SMS setting is not "0". Delete removes branch and entry rows before the header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model;
using PelmeRa.Model.SMS;


namespace PelmeRa.Bll
{
    /// <summary>采购订单的业务逻辑类。</summary>
    public class PurchasePalnBiz : EntityBiz<PurchasePalnBiz, PurchasePaln>
    {

        /// <summary>
        /// 采购订单审核操作
        /// </summary>
        /// <param name="sheetNo">单据号码</param>
        /// <param name="isApprove">True审核False弃审</param>
        /// <param name="userNo">审核人/弃审人编号</param>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<PurchasePaln>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            EntityParams p = new EntityParams();
            // The first two characters of sheetNo are taken as the sheet type, so a shorter
            // sheetNo makes Substring throw. Single quotes are doubled so they stay inside the SQL
            // literal.
            p.SqlFilter = " b.SheetType= '" + sheetNo.Substring(0,2).Replace("'", "''") + "' and a.AutoSendFlag='1' ";
            List<SmsTemplate> list = Session.ListByParams<SmsTemplate>(p);
            // Any setting value other than "0" lets the message be queued.
            string allowSendFlag = SysSettingBiz.Proxy.LoadByKey("Sms_AllowSend_Flag", "").Value;
            if (list.Count > 0 && allowSendFlag != "0")
            {
                AutoSendMessage pp = new AutoSendMessage();
                pp.SheetId = sheetNo;
                pp.ClsType = "0";
                Session.ExecProc(pp);
            }
        }


        /// <summary>采购订单转换
        /// </summary>
        /// <param name="sheetType"></param>
        /// <param name="sheetId"></param>
        public virtual DataTable ToPurchaseOrder(string sheetType,string sheetId)
        {
            Pm_Pr_To_PurchaseOrder pp = new Pm_Pr_To_PurchaseOrder();
            pp.sheetType = sheetType;
            pp.sheetId = sheetId;
            DataTable sheet_Quot_Order = Session.GetProcDataTable(pp);
            // A conversion that yields no rows is reported as null, so callers must test for null.
            if (sheet_Quot_Order.Rows.Count < 1)
            {
                return null;
            }
            return sheet_Quot_Order;
        }

        [Transaction]
        public override void Delete(string key)
        {
            Get<PurchasePalnBranchDao>().DeleteBranch(key);
            Get<PurchasePalnEntryDao>().DeleteEntry(key);
            Session.Delete<PurchasePaln>(key);
        }
    }
}
