/*
 * Approves automatic price-adjust sheets and stops approved ones, switching EffectFlag on at
 * approval and off at stop. OrderStop reports failures through the message argument instead of
 * throwing.
 */
using System;
using System.Data.SqlClient;
using LanteTec.Bll;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 自动调价单 业务逻辑: an approved sheet is in effect (EffectFlag) from StartDate to EndDate
    /// until it is stopped.
    /// </summary>
    public partial class AutoPriceAdjustBiz : EntityBiz<AutoPriceAdjustBiz, AutoPriceAdjust>
    {
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<AutoPriceAdjust>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            // EffectFlag is set after the approval and stage update, within the same transaction,
            // so a failure in any step leaves the sheet neither approved nor in effect.
            Session.Execute("update AutoPriceAdjust set EffectFlag='1' where Id=@Id", new SqlParameter("@Id", sheetNo));
        }

        /// <summary>
        /// 终止已审核生效的单据; message 为空表示成功
        /// </summary>
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string cancelReason, ref string message)
        {
            AutoPriceAdjust sheet = Session.Find<AutoPriceAdjust>(sheetNo);
            // The checks run in order: missing sheet, then unapproved, then already stopped. The
            // first failure sets message and returns before any update.
            if (sheet == null)
            {
                message = "终止的单据不存在！";
                return;
            }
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
            // Records who stopped the sheet, when (server clock) and why. A null operator or
            // reason is stored as an empty string.
            Session.Execute("update AutoPriceAdjust set EffectFlag='0', CancelOper=@CancelOper, CancelDate=@CancelDate, CancelReason=@CancelReason where Id=@Id",
                new SqlParameter("@CancelOper", userNo ?? ""), new SqlParameter("@CancelDate", DateTime.Now),
                new SqlParameter("@CancelReason", cancelReason ?? ""), new SqlParameter("@Id", sheetNo));
            message = "";
        }
    }
}
