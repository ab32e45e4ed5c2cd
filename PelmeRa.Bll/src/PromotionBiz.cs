/*
 * Approves promotion sheets in one transaction and passes effect-flag and date lookups through to
 * the DAO. Approval runs the framework approval and stage update, creates a gift ticket activity
 * when PromotionModel is 6, marks the sheet effective, and then runs a procedure keyed by the
 * sheet number.
 */
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    public class PromotionBiz : EntityBiz<PromotionBiz, PromotionM>
    {
        /// <summary>
        /// 审核
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<PromotionM>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            PromotionM sheet = Session.Load<PromotionM>(sheetNo);
            if (sheet.PromotionModel == "6") //扭蛋机 卡券类型时创建营销活动
            {
                PromotionMBiz.Proxy.SetGiftTicketActivity(sheet.Id,sheet.ActivityName,sheet.Memo,sheet.BeginDate.ToString(),sheet.EndDate.ToString(),sheet.OperId, sheet.OperBranchId);
            }
            sheet.EffectFlag = true;
            Session.Update(sheet);
            //审核后更新公告内容
            PromotionToBulletinContent proc = new PromotionToBulletinContent();
            proc.SheetId = sheetNo;
            // The procedure runs after Session.Update inside the same transaction, so it comes
            // after the sheet has been marked effective.
            Session.ExecProc(proc);
        }

        public virtual string getEffectFlag(string Id)
        {
            return Get<PromotionDao>().getEffectFlag(Id);
        }

        public virtual void UpEffectFlag()
        {
            Get<PromotionDao>().UpEffectFlag();
        }

        public virtual string getBeginDate(string Id)
        {
            return Get<PromotionDao>().getBeginDate(Id);
        }

        public virtual string getEndDate(string Id)
        {
            return Get<PromotionDao>().getEndDate(Id);
        }
    }
}
