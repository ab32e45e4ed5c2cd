/*
 * Backs the precision marketing sheet pages: it builds list filters, loads a sheet with its branch
 * and member-class grants, group conditions and gift tickets, fills defaults for new sheets, and
 * validates, saves and approves them. Saving runs OnValidate and CheckGiftData first, then the
 * condition model's own check. It then assigns a sheet number when needed and turns the posted
 * conditions, gifts and grant scopes into lists. These lists go to the business layer together.
 * The session user (Sess.User) supplies the operator, organisation and default query dates.
 */
namespace PelmeRa.Web.Controllers.Promotion
{
    using PelmeRa.Bll;
    using PelmeRa.Bll.Vip;
    using PelmeRa.Model;
    using PelmeRa.Model.Vip;
    using PelmeRa.Web.Controllers.Page;
    using PelmeRa.Web.Models;
    using PelmeRa.Web.Models.Promotion;
    using GalvaVio.Web;
    using ZalvoRa.Core;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web.Http;

    public class PrecisionMarketingController : SheetPageController<PrecisionMarketing>
    {
        protected override string GetFuncId()
        {
            return "0378";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts with an always-true predicate so that every condition appended below can be
            // joined onto it.
            string sqlWhere = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref sqlWhere, "a.Id", BaseUtil.VarToStr(obj.Id));
            SqlUtil.AndQSame(ref sqlWhere, "a.OperId", BaseUtil.VarToStr(obj.OperId));
            string operateTimeUp = BaseUtil.VarToStr(obj.OperDateFrom);
            string operateTimeDown = BaseUtil.VarToStr(obj.OperDateTo);
            // A missing start date falls back to 2000-01-01 and a missing end date to ten years
            // after today, so an unset bound leaves that side of the range effectively open.
            DateTime dateUp = String.IsNullOrEmpty(operateTimeUp) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operateTimeUp);
            DateTime dateDown = String.IsNullOrEmpty(operateTimeDown) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operateTimeDown);
            // Both bounds are passed as yyyy-MM-dd strings, so any time-of-day part in the input
            // is dropped.
            SqlUtil.AndQSmallDate(ref sqlWhere, "a.operDate", dateUp.ToString("yyyy-MM-dd"), dateDown.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sqlWhere, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
            SqlUtil.AndQDoubleLike(ref sqlWhere, "a.Name", BaseUtil.VarToStr(obj.Name));
            SqlUtil.AndQSame(ref sqlWhere, "a.EffectFlag", BaseUtil.VarToStr(obj.EffectFlag));
            return sqlWhere;
        }

        /// <summary>
        /// 加载操作员的默认查询日期
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // The list page opens with the operator's own configured query range rather than a
            // fixed one.
            string operDateFrom = Sess.User.SheetQueryDaysBegin;
            string operDateTo = Sess.User.SheetQueryDaysEnd;

            return new
            {
                operateTimeFrom = operDateFrom,
                operateTimeTo = operDateTo
            };
        }

        protected override object OnLoadPage(PrecisionMarketing entity)
        {
            // 对适用门店进行付值
            if (entity.BranchFlag == "1")
            {
                // Grant rows are looked up only when the sheet is limited to chosen branches
                // (BranchFlag "1"), keyed by the sheet Id.
                var sheetBranchGrantList = SheetBranchGrantBiz.Proxy.ListByParams(new EntityParams() { FieldName = "SheetId", FieldValue = entity.Id});
                if (sheetBranchGrantList != null)
                {
                    var ids = sheetBranchGrantList.Select(o => o.BranchId).ToList();

                    // Ids are joined with ";" plus a trailing ";", e.g. A and B become "A;B;", the
                    // same format Save later splits with RemoveEmptyEntries.
                    entity.BranchIds = String.Join(";", ids) + ";";
                    entity.BranchNames = BranchBiz.Proxy.GetBranchNames(entity.BranchIds);
                }
            }

            // 对适用会员类型进行付值
            if (entity.VipClsFlag == "1")
            {
                var sheetVipClsGrantList = SheetVipClsGrantBiz.Proxy.ListByParams(new EntityParams() { FieldName = "SheetId", FieldValue = entity.Id });
                if (sheetVipClsGrantList != null)
                {
                    var vipClsIds = sheetVipClsGrantList.Select(o => o.VipClsId).ToList();
                    entity.VipClsIds = String.Join(";", vipClsIds) + ";";
                    entity.VipClsNames = VipClsBiz.Proxy.GetVipClsNames(entity.VipClsIds);
                }
            }

            // These start empty so a new sheet returns an empty ticket table and a fresh condition
            // model instead of null.
            List<BaseVipGroupEntry> entryList = new List<BaseVipGroupEntry>();
            List<BaseVipGroupSetting> settingList = new List<BaseVipGroupSetting>();
            DataTable ticketsTb = new DataTable();
            VipGroupSettingCondiModel conditionEntity = new VipGroupSettingCondiModel();
            if (!entity.IsNewEntity)
            {
                var precisionMarketingEntryList = PrecisionMarketingEntryBiz.Proxy.ListByParams(new EntityParams() { FieldName = "SheetId", FieldValue = entity.Id});
                // Entries and settings are cast to their base types because SetBaseVipGroupEntry
                // works on those base lists.
                entryList = precisionMarketingEntryList.Select(s => (BaseVipGroupEntry)s).ToList();

                var precisionMarketingSettingList = PrecisionMarketingSettingBiz.Proxy.ListByParams(new EntityParams() { FieldName = "SheetId", FieldValue = entity.Id });
                settingList = precisionMarketingSettingList.Select(s => (BaseVipGroupSetting)s).ToList();

                conditionEntity.SetBaseVipGroupEntry(entryList, settingList);
                ticketsTb = PrecisionMarketingGiftBiz.Proxy.GetGiftTickets(entity.Id);
            }
            else
            {
                // A new sheet has no stored conditions, so the model is seeded with fixed starting
                // values instead.
                conditionEntity.Consumptiontimes1 = "1";
                conditionEntity.Consumptiontimes2 = "10";
                conditionEntity.Consumptiontimes3 = "1m";
                conditionEntity.TotalConsumptionAmount3 = "1m";
                conditionEntity.NonConsumerDate3 = "1m";
            }
            // The page receives the gift tickets as FirstData and the condition model as
            // SecondData.
            return new
            {
                FirstData = ticketsTb,
                SecondData = conditionEntity
            };
        }

        /// <summary>
        /// 初始化营销消息实体
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override void OnNewEntity(PrecisionMarketing entity)
        {
            // Stamps the sheet with the current time and the session user's organisation and ID,
            // and leaves it unapproved and not in effect.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.EffectFlag = false;
            entity.ApproveFlag = false;
            // Both scope flags start at "0", which Save turns into a single "*" grant row covering
            // all branches or member classes.
            entity.BranchFlag = "0";
            entity.VipClsFlag = "0";
            entity.ApproveOper = "";
            entity.MsgTemplate = "【[公司名称]】亲爱的会员，恭喜您获得我们提供的会员礼包一份，请及时到周边门店使用哦，详情可到店咨询";
        }

        protected override ObjResult OnValidate(PrecisionMarketing entity)
        {
            // Status stays 0 until every check passes; each check returns at its first failure, so
            // only one message is reported.
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };

            // 营销活动名称
            if (string.IsNullOrEmpty(entity.Name))
            {
                objResult.Msg = "活动名称不能为空。";
                return objResult;
            }
            if (!WebUI.LenValidate(entity.Name, 40))
            {
                objResult.Msg = "活动名称长度不能超过20个汉字。";
                return objResult;
            }
            // The name is trimmed before the uniqueness check, and the sheet's own Id is passed
            // with it.
            if (PrecisionMarketingBiz.Proxy.IsExistName(entity.Id, entity.Name.Trim()))
            {
                objResult.Msg = "该活动名称已经存在。";
                return objResult;
            }
            // 门店判断
            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchIds))
            {
                objResult.Msg = "请选择门店/机构。";
                return objResult;
            }
            // 会员类型
            if (entity.VipClsFlag == "1" && string.IsNullOrEmpty(entity.VipClsIds))
            {
                objResult.Msg = "请选择会员类别。";
                return objResult;
            }
            // 赠送积分
            if (entity.PresentIntegralFlag && entity.PresentIntegral <= 0)
            {
                objResult.Msg = "赠送积分不能为空。";
                return objResult;
            }

            // 发送消息
            if (entity.SendMsgFlag && entity.MsgTemplate.Trim() == "")
            {
                objResult.Msg = "消息模板不能为空。";
                return objResult;
            }
            objResult.Status = 1;
            return objResult;
        }

        [AcceptVerbs("Post")]
        public ObjResult Save(SaveModel saveModel)
        {
            ObjResult objResult = OnValidate(saveModel.Entity);
            string tipMsg = string.Empty;
            // Because of the short-circuit ||, CheckGiftData runs only when OnValidate passed, so
            // tipMsg is filled only in that case.
            if (objResult.Status == 0 || !CheckGiftData(saveModel.GiftList, saveModel.Entity, out tipMsg))
            {
                objResult.Status = 0;
                objResult.Data = saveModel;
                // Uses tipMsg when OnValidate left no message, otherwise appends ",tipMsg" if
                // there is one; e.g. a gift date error after a passing OnValidate yields just the
                // gift message.
                objResult.Msg = string.IsNullOrEmpty(objResult.Msg) ? tipMsg : (objResult.Msg + (string.IsNullOrEmpty(tipMsg) ? "" : ("," + tipMsg)));
                return objResult;
            }

            VipGroupSettingCondiModel fromdata = saveModel.ConditionData;
            // A non-empty string from the condition model means the conditions are invalid.
            tipMsg = fromdata.Validate();
            if (!String.IsNullOrEmpty(tipMsg))
            {
                objResult.Status = 0;
                objResult.Msg = tipMsg;
                objResult.Data = saveModel;
                return objResult;
            }

            PrecisionMarketing precisionMarketingEntity = saveModel.Entity;
            if (precisionMarketingEntity.IsNewEntity)
            {
                // 使用单号自增生成器生成"会员精准营销"的单号
                precisionMarketingEntity.Id = MiscBiz.Proxy.GetSheetNo("MP", Sess.User.OrganNo);
            }

            List<BaseVipGroupEntry> entryList = null;
            List<BaseVipGroupSetting> settingList = null;
            // The condition model fills both lists through the ref parameters, tagged with the
            // sheet Id.
            fromdata.GetBaseVipGroupEntry(precisionMarketingEntity.Id, ref entryList, ref settingList);

            // 新增（或修改）营销消息的同时，插入（或更新）对应的SheetEntry、SheetSetting对象,
            // 插入（或更新）相关的 SheetVipClsGrant对象及SheetBranchGrant对象
            List<PrecisionMarketingGift> giftList = saveModel.GiftList;
            List<SheetVipClsGrant> vipClsList = new List<SheetVipClsGrant>();
            if (giftList != null && giftList.Count > 0)
            {
                // Every gift is marked with type "1" and its dates normalised to yyyy-MM-dd; dates
                // of gifts with GiftPeriodFlag "1" were already parsed in CheckGiftData.
                giftList.ForEach(o =>
                {
                    o.Type = "1";  // 精准营销中的礼品类型
                    if (!string.IsNullOrEmpty(o.GiftBeginDate))
                    {
                        o.GiftBeginDate = Convert.ToDateTime(o.GiftBeginDate).ToString("yyyy-MM-dd");
                    }
                    if (!string.IsNullOrEmpty(o.GiftEndDate))
                    {
                        o.GiftEndDate = Convert.ToDateTime(o.GiftEndDate).ToString("yyyy-MM-dd");
                    }
                });
            }
            // 保存SheetVipClsGrant 及 保存SheetBranchGrant
            if (precisionMarketingEntity.VipClsFlag == "0")
            {
                // Flag "0" means all member classes, stored as one "*" row; SheetType "MP" matches
                // the sheet number prefix.
                vipClsList.Add(new SheetVipClsGrant { SheetId = precisionMarketingEntity.Id, SheetType = "MP", VipClsId = "*" });
            }
            else
            {
                // Otherwise the stored list is split on ";", so "A;B;" gives rows for A and B and
                // the trailing empty piece is skipped.
                vipClsList.AddRange(
                    precisionMarketingEntity.VipClsIds.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                    Select(s => new SheetVipClsGrant { SheetId = precisionMarketingEntity.Id, SheetType = "MP", VipClsId = s })
                );
            }

            List<SheetBranchGrant> branchList = new List<SheetBranchGrant>();
            if (precisionMarketingEntity.BranchFlag == "0")
            {
                branchList.Add(new SheetBranchGrant { SheetId = precisionMarketingEntity.Id, SheetType = "MP", BranchId = "*" });
            }
            else
            {
                branchList.AddRange(
                    precisionMarketingEntity.BranchIds.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                     Select(s => new SheetBranchGrant { SheetId = precisionMarketingEntity.Id, SheetType = "MP", BranchId = s })
                );
            }

            // The sheet and all related lists are handed over in one call, together with whether
            // the sheet is new.
            PrecisionMarketingBiz.Proxy.SavePrecisionMarketingEntity(precisionMarketingEntity.IsNewEntity, precisionMarketingEntity,
                entryList, settingList, giftList, vipClsList, branchList);


            // IsNewEntity is still true here for a new sheet, since only its Id was changed above.
            if (precisionMarketingEntity.IsNewEntity)
            {
                PrecisionMarketingBiz.Proxy.Insert(precisionMarketingEntity);
            }
            else
            {
                PrecisionMarketingBiz.Proxy.Update(precisionMarketingEntity);
            }
            // Approval runs only on request, and ApproveFlag is set on the returned entity so the
            // response shows the new state.
            if (saveModel.IsApprove)
            {
                PrecisionMarketingBiz.Proxy.Approve(precisionMarketingEntity.Id, Sess.User.ID);
                saveModel.Entity.ApproveFlag = true;
            }
            objResult.Data = saveModel.Entity;
            objResult.Status = 1;
            // The after-save hook and the log entry run only on the success path, with the sheet
            // Id in the log text.
            OnSaveAfter(saveModel.Entity);
            Share.Log("精准营销", "[" + precisionMarketingEntity.Id + "]保存成功。");
            return objResult;
        }

        /// <summary>
        /// Left empty; this sheet's persistence goes through Save.
        /// </summary>
        protected override void OnSaveEntity(PrecisionMarketing entity)
        {
        }

        /// <summary>
        /// Approves the given sheet for the session user and always reports Status 1.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult objResult = new ObjResult();
            PrecisionMarketingBiz.Proxy.Approve(id, Sess.User.ID);
            objResult.Status = 1;
            return objResult;
        }

        private bool CheckGiftData(List<PrecisionMarketingGift> giftList, PrecisionMarketing entity, out string errMsg)
        {
            // Fails only when the presented integral equals 0 (compared with BaseUtil.Dequal,
            // argument 4) and no gift list was posted; an empty but non-null list passes.
            if (BaseUtil.Dequal(entity.PresentIntegral, 0, 4) && giftList == null)
            {
                errMsg = "请先选择营销内容。";
                return false;
            }
            foreach (PrecisionMarketingGift gift in giftList ?? new List<PrecisionMarketingGift>())
            {
                // Only gifts with a fixed validity period ("1") are checked: both dates are
                // required and the begin date must not be after the end date, so equal dates pass.
                if (gift.GiftPeriodFlag == "1")
                {
                    if (string.IsNullOrEmpty(gift.GiftBeginDate) || string.IsNullOrEmpty(gift.GiftEndDate))
                    {
                        errMsg = "礼券有效期不能为空。";
                        return false;
                    }
                    DateTime beginDate = Convert.ToDateTime(gift.GiftBeginDate);
                    DateTime endDate = Convert.ToDateTime(gift.GiftEndDate);
                    if (beginDate > endDate)
                    {
                        errMsg = "礼券有效期的开始时间不能大于结束时间。";
                        return false;
                    }
                }
            }
            // errMsg must be assigned on every path because it is an out parameter; success leaves
            // it empty.
            errMsg = "";
            return true;
        }
    }
}
