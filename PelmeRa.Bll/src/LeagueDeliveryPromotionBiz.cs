using System;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class LeagueDeliveryPromotionBiz : EntityBiz<LeagueDeliveryPromotionBiz, LeagueDeliveryPromotion>
    {
        /// <summary>
        /// 审核
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<LeagueDeliveryPromotion>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            LeagueDeliveryPromotion sheet = Session.Load<LeagueDeliveryPromotion>(sheetNo);
            sheet.ApproveFlag = isApprove;
            sheet.ApproveOper = userNo;
            sheet.ApproveDate = DateTime.Now;
            // Approval marks the sheet effective only when isApprove holds. All of it runs in one
            // transaction.
            sheet.EffectFlag = isApprove;
            Session.Update(sheet);
        }
    }
}
