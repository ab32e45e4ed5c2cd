/*
 * Approves wholesale special price sheets and stops them again. Approval records the approver,
 * sets the stage, then loads the sheet and marks it effective. StopPrice reports through message,
 * which is empty only when the sheet was actually switched off.
 */
using System;
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll.DictTable
{
    /// <summary>
    /// 批发特价单 业务逻辑
    /// </summary>
    public partial class SalesPriceAdjustBiz : EntityBiz<SalesPriceAdjustBiz, SalesPriceAdjust>
    {
        /// <summary>
        /// 审核: 审核后特价在起止日期内生效
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<SalesPriceAdjust>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            SalesPriceAdjust sheet = Session.Load<SalesPriceAdjust>(sheetNo);
            sheet.EffectFlag = true;
            Session.Update(sheet);
        }

        /// <summary>
        /// 终止生效中的特价单; message 为空表示成功
        /// </summary>
        [Transaction]
        public virtual void StopPrice(string sheetNo, string userNo, string cancelReason, out string message)
        {
            // Find gives null for an unknown sheet number, which is reported instead of thrown.
            SalesPriceAdjust sheet = Session.Find<SalesPriceAdjust>(sheetNo);
            if (sheet == null)
            {
                message = "终止的单据不存在！";
                return;
            }
            // The checks run in order: exists, approved, still effective. Only a sheet that passes
            // all three is stopped.
            if (!sheet.ApproveFlag)
            {
                message = "终止的单据未审核，无需终止删除即可！";
                return;
            }
            if (!sheet.EffectFlag)
            {
                message = "终止的单据已是终止状态，无需终止！";
                return;
            }
            // The stop records who cancelled it, when, and why, together with turning EffectFlag
            // off.
            sheet.EffectFlag = false;
            sheet.CancelOper = userNo;
            sheet.CancelDate = DateTime.Now;
            sheet.CancelReason = cancelReason;
            Session.Update(sheet);
            message = "";
        }
    }
}
