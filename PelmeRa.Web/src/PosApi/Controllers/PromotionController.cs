/*
 * Serves promotion data to POS clients by sync position. This covers promotion sheets with their
 * entries, active days, outside items, rules, VIP class grants and gifts. It also returns
 * per-transaction limits and a VIP's used count for a limited promotion. GetPromotionEntity reads
 * a DataSet whose table 0 holds promotion headers and whose tables 1 to 6 each hold one kind of
 * child row. Each child row is attached to the header whose Id matches its SheetId after VarToStr.
 */
using System.Collections.Generic;
using System.Data;
using System.Web.Http;
using MireLio;
using ElleRio.Api;
using Quanerel.Core;
using MireLio.BLL.Shop;
using MireLio.Common;
using ElleRio.Sheet;

namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// 促销相关API控制器
    /// </summary>
    public class PromotionController : BaseApiController
    {
        #region 促销单
        /// <summary>
        /// 获取有关促销的信息
        /// </summary>
        /// <param name="flowId">同步位置</param>
        /// <param name="key">键值</param>
        /// <param name="branchId">门店ID</param>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<PromotionEntity> GetPromotionEntity(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            SyncListResponse<PromotionEntity> result = new SyncListResponse<PromotionEntity>();

            List<PromotionEntryEntity> entries = new List<PromotionEntryEntity>();
            List<PromotionDayEntity> days = new List<PromotionDayEntity>();
            List<PromotionOutSideItemEntity> outsideItems = new List<PromotionOutSideItemEntity>();
            List<PromotionRulesEntry> ruleDetails = new List<PromotionRulesEntry>();
            List<SheetVipClsGrantEntity> vipClsDetails = new List<SheetVipClsGrantEntity>();
            List<PromotionGiftsEntity> promoGifts = new List<PromotionGiftsEntity>();
            // The service fills maxFlowId through out, but the value reaches the response only
            // when the DataSet is not null.
            DataSet ds = ShopSheetServ.GetPromotion(flowId, out maxFlowId, branchId);
            if (ds != null && ds.Tables != null)
            {
                // Table indexes map to child lists: 1 Details, 2 Days, 3 OutsideItems, 4
                // RuleDetails, 5 VipClsDetails and 6 PromoGifts. For example, a DataSet with 3
                // tables fills only Details and Days, and the other lists keep the entity's
                // default values.
                DataTable dt = ds.Tables[0];
                result.List = XmlSendResult.ToEntityList<PromotionEntity>(dt);
                result.MaxFlowId = maxFlowId;
                if (ds.Tables.Count >= 2)
                {
                    entries = XmlSendResult.ToEntityList<PromotionEntryEntity>(ds.Tables[1]);
                    foreach (var entity in result.List)
                    {
                        // A header gets only the rows whose SheetId equals its Id after VarToStr.
                        // Rows for a sheet that is not in table 0 are attached nowhere.
                        entity.Details = entries.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                    }
                }
                if (ds.Tables.Count >= 3)
                {
                    days = XmlSendResult.ToEntityList<PromotionDayEntity>(ds.Tables[2]);
                    foreach (var entity in result.List)
                    {
                        entity.Days = days.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                    }
                }
                if (ds.Tables.Count >= 4)
                {
                    outsideItems = XmlSendResult.ToEntityList<PromotionOutSideItemEntity>(ds.Tables[3]);
                    foreach (var entity in result.List)
                    {
                        entity.OutsideItems = outsideItems.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                    }
                }
                if (ds.Tables.Count >= 5)
                {
                    ruleDetails = XmlSendResult.ToEntityList<PromotionRulesEntry>(ds.Tables[4]);
                    foreach (var entity in result.List)
                    {
                        entity.RuleDetails = ruleDetails.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                    }
                    // The VIP table is read only inside the five-table branch. This has the same
                    // effect as a separate check, since six tables imply five.
                    if (ds.Tables.Count >= 6)
                    {
                        vipClsDetails = XmlSendResult.ToEntityList<SheetVipClsGrantEntity>(ds.Tables[5]);
                        foreach (var entity in result.List)
                        {
                            entity.VipClsDetails = vipClsDetails.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                        }
                    }
                }
                if (ds.Tables.Count >= 7)
                {
                    promoGifts = XmlSendResult.ToEntityList<PromotionGiftsEntity>(ds.Tables[6]);
                    foreach (var entity in result.List)
                    {
                        entity.PromoGifts = promoGifts.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                    }
                }
            }

            // If the DataSet is null, the result is returned with List unset and MaxFlowId at its
            // default.
            return result;
        }
        #endregion

        #region 增加前台单笔limit限制
        [HttpGet]
        public SyncListResponse<OverAlllimitEntity> GetOverAlllimitEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            SyncListResponse<OverAlllimitEntity> result = new SyncListResponse<OverAlllimitEntity>();
            DataSet ds = BaseInfoServ.GetOverAlllimit(flowId,out maxFlowId);
            // Only flowId reaches the service. Table 0 is read without a check, so at least one
            // table must come back.
            result.List = XmlSendResult.ToEntityList<OverAlllimitEntity>(ds.Tables[0]);
            result.MaxFlowId = maxFlowId;

            return result;
        }
        #endregion

        public int GetVipPromotionLimitedUsedTimes(string PromotionSheetId, string vipId)
        {
            // The service's count for this promotion sheet and VIP is returned unchanged.
            return BaseInfoServ.GetVipPromotionLimitedUsedTimes(PromotionSheetId, vipId);
        }
    }
}
