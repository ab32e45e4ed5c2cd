/*
 * Approves purchase-price promotions and stores the retail promotion sheets generated from them.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Bll.Promotion
{
    /// <summary>
    /// 进价促销单 业务逻辑
    /// </summary>
    public partial class PromotionPurchasePriceMBiz : EntityBiz<PromotionPurchasePriceMBiz, PromotionPurchasePriceM>
    {
        /// <summary>
        /// 审核: 审核后进价促销生效
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<PromotionPurchasePriceM>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            // The sheet is reloaded after approval and its EffectFlag is set. Because this is one
            // transaction, a failed update also undoes the approval.
            PromotionPurchasePriceM sheet = Session.Load<PromotionPurchasePriceM>(sheetNo);
            sheet.EffectFlag = true;
            Session.Update(sheet);
        }

        /// <summary>
        /// 存入由进价促销生成的零售促销单(PX): 明细挂到促销单号下并按顺序编号
        /// </summary>
        [Transaction]
        public virtual void SavePromotionPX(PromotionM promotion, PromotionEntry lastEntry)
        {
            // Sequence starts at 0, so three lines get 0, 1 and 2; each line also takes the
            // promotion's Id.
            int sequence = 0;
            foreach (PromotionEntry entry in promotion.Details)
            {
                entry.SheetId = promotion.Id;
                entry.Sequence = sequence++;
            }
            // promotion.Details must not be null, and the lines are numbered before the insert.
            Session.Insert(promotion);
        }
    }
}
