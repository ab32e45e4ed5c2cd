/*
 * Serves an MVC page for gift exchange plan sheets of type "VP" on top of the generic sheet page
 * controller, which calls the overridden hooks below. List queries get a SQL filter built from
 * posted JSON keys. Branch and member class ids are stored comma-separated but edited
 * semicolon-separated, so OnLoadEntity and OnSaveEntity convert them in opposite directions. On
 * save, a new sheet gets its number first, then branch grants are written with that number.
 * Validation checks header fields before it checks details. Detail rows for goods or gift ticket
 * classes are built into a DataTable from GetTable, whose columns must match the names filled in
 * GetItemBySheetType.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Promotion;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System.Web.UI;

namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// Hooks run by SheetPageController for GiftExChangePlan sheets; it keeps no state of its own
    /// beyond the session user it reads.
    /// </summary>
    public class GiftExChangePlanController : SheetPageController<GiftExChangePlan>
    {
        protected override string GetFuncId()
        {
            return "0685";
        }

        protected override string OnSqlFilter(object obj)
        {
            // The always-true seed lets each AndQ helper append a condition without checking
            // whether one came before; a null obj yields just this seed, with no date range.
            string SqlFilter = " 1 = 1 ";
            if (obj != null)
            {
                string OperDateFrom = "";
                string OperDateTo = "";
                // The date keys are only collected here and applied once after the loop, so their
                // position among the keys does not matter.
                foreach (var item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                    {
                        OperDateFrom = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        OperDateTo = item.Value.ToString();
                    }
                    else if (item.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref SqlFilter, "a.Id", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.OperId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(item.Value));
                    }
                    else if (Regex.IsMatch(item.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref SqlFilter, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                    }
                }
                // A missing start falls back to 2000-01-01 and a missing end to ten years after
                // today, so the date condition is always added once obj is present.
                DateTime DateBegin = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
                DateTime DateEnd = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
                SqlUtil.AndQSmallDate(ref SqlFilter, "a.operDate", DateBegin.ToString("yyyy-MM-dd"), DateEnd.ToString("yyyy-MM-dd"));
            }
            return SqlFilter;
        }

        protected override object OnLoadListPage()
        {
            // Gives the list page the session user's default sheet query day range.
            string sheetQueryDaysBegin = this.user.SheetQueryDaysBegin,
                sheetQueryDaysEnd = this.user.SheetQueryDaysEnd;
            return new
            {
                SheetQueryDaysBegin = sheetQueryDaysBegin,
                SheetQueryDaysEnd = sheetQueryDaysEnd,
            };
        }

        protected override object OnLoadPage(GiftExChangePlan entity)
        {
            string BranchNames = "", VipClsNames = "";
            // BranchId arrives here in semicolon form, possibly with a trailing ';', which is
            // trimmed before splitting so no empty id is matched.
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                var arrBranchId = entity.BranchId.TrimEnd(';').Split(';');
                var BranchList = EntityBiz<BranchBiz, Branch>.Proxy.ListAll();
                BranchNames = string.Join(";", BranchList.Where(i => arrBranchId.Contains(i.Id)).Select(i => i.Name));
            }
            if (!string.IsNullOrEmpty(entity.VipClsId))
            {
                var arrVipClsId = entity.VipClsId.TrimEnd(';').Split(';');
                var VipClsList = EntityBiz<VipClsBiz, VipCls>.Proxy.ListAll();
                VipClsNames = string.Join(";", VipClsList.Where(i => arrVipClsId.Contains(i.Id)).Select(i => i.Name));
            }
            // Status label: unapproved plans keep the first label; approved plans past EndDate are
            // expired even if EffectFlag is false, because the date check comes first; otherwise
            // EffectFlag false marks them terminated. Example: approved, EndDate yesterday,
            // EffectFlag false gives the expired label.
            var ApproveFlagName = "未生效";
            if (entity.ApproveFlag)
            {
                if (entity.EndDate < DateTime.Today)
                {
                    ApproveFlagName = "已过期";
                }
                else
                {
                    ApproveFlagName = "已生效";
                    if (!entity.EffectFlag)
                    {
                        ApproveFlagName = "已终止";
                    }
                }
            }
            var SendWayList = new List<string>();
            if (entity.SendWay == "0")
            {
                SendWayList.Add("短信");
            }
            else if (entity.SendWay == "1")
            {
                SendWayList.Add("微信");
            }
            else if (entity.SendWay == "2")
            {
                SendWayList.Add("短信");
                SendWayList.Add("微信");
            }
            // Only the status label and the joined branch and member class names are returned to
            // the page.
            return new
            {
                ApproveFlagName = ApproveFlagName,
                BranchNames = BranchNames.TrimEnd(','),
                VipClsNames = VipClsNames.TrimEnd(','),
            };
        }

        protected override void OnNewEntity(GiftExChangePlan entity)
        {
            // Defaults for a new sheet: the session user is the operator, BeginDate is today at
            // midnight while EndDate is one month from the current time, including its time of
            // day.
            entity.OperDate = DateTime.Now;
            //默认经办人
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.BranchFlag = "0";
            entity.PromotionFlag = "1";
            entity.BeginDate = DateTime.Today;
            entity.EndDate = DateTime.Now.AddMonths(1);
            entity.PlanFlag = "0";
            entity.SendWay = null;
            entity.GiftValidPeriodFlag = "0";
            entity.MessageTemplate = "尊敬的会员，恭喜您获得[公司名称][门店名称][活动名称]，赠券[赠券张数]张，券号为[券号]，有效期为[有效期]，适用门店为[适用门店]。详情到店了解或咨询店面电话[店面电话]";
        }

        /// <summary>
        /// Converts stored comma lists to the semicolon form the page edits. Example: VipClsId
        /// "01,02," becomes "01;02", because saving appends a trailing comma that is trimmed here.
        /// </summary>
        protected override void OnLoadEntity(GiftExChangePlan entity)
        {
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                entity.BranchId = entity.BranchId.Replace(',', ';');
            }
            if (!string.IsNullOrEmpty(entity.VipClsId))
            {
                entity.VipClsId = entity.VipClsId.Replace(',', ';').Trim(';');
            }
            // New entities get the default message template again, whatever the loaded value was.
            if (entity.IsNewEntity)
            {
                entity.MessageTemplate = "尊敬的会员，恭喜您获得[公司名称][门店名称][活动名称]，赠券[赠券张数]张，券号为[券号]，有效期为[有效期]，适用门店为[适用门店]。详情到店了解或咨询店面电话[店面电话]";
            }
        }

        protected override void OnSaveEntity(GiftExChangePlan entity)
        {
            // The sheet number is taken before the grants below, which are keyed by entity.Id and
            // entity.Type.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("VP", Sess.User.OrganNo);
                entity.Type = "VP";
            }
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // Reverse of OnLoadEntity: "A;B;" becomes "A,B", and VipClsId "01;02;" becomes
                // "01,02," with a trailing comma.
                entity.BranchId = entity.BranchId.TrimEnd(';').Replace(';', ',');
            }
            if (!string.IsNullOrEmpty(entity.VipClsId))
            {
                entity.VipClsId = entity.VipClsId.TrimEnd(';').Replace(';', ',') + ",";
            }
            // Flag "0" writes a single grant with the "*" id; otherwise one grant is written per
            // comma-separated branch id.
            if (entity.BranchFlag == "0")//BranchFlag 0：适用全部门店 1：指定适用门店
            {
                var badminId = "*";
                EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.InsertSheetBranchGrantZero(entity.Id, entity.Type, badminId);
            }
            else if (entity.BranchId != "")
            {
                var badminId = (entity.BranchId.Split(',')).ToList();
                EntityBiz<SheetBranchGrantBiz, SheetBranchGrant>.Proxy.InsertSheetBranchGrant(entity.Id, entity.Type, badminId);
            }
            var list = new List<GiftExChangePlanEntry>();
            var item = entity.Details;
            // Each detail line takes the header PlanFlag so lines and header agree when saved.
            foreach (var detail in entity.Details)
            {
                detail.PlanFlag = entity.PlanFlag;
            }
        }

        protected override ObjResult OnValidate(GiftExChangePlan entity)
        {
            // Status stays 0 with a message at the first failed check; Status becomes 1 only when
            // every header and detail check passes.
            ObjResult res = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                res.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return res;
            }
            if (entity.Details.Count == 0)
            {
                res.Msg = "单据明细不能为空！";
                return res;
            }
            // Both dates are compared with today's date, so today itself is accepted.
            if (entity.BeginDate < DateTime.Now.Date)
            {
                res.Msg = "开始日期不能小于今天！";
                return res;
            }
            if (entity.EndDate < DateTime.Now.Date)
            {
                res.Msg = "结束日期不能小于今天！";
                return res;
            }
            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                res.Msg = "机构范围选择指定门店时，机构列表不能为空！";
                return res;
            }
            if (entity.PromotionFlag == "2" && string.IsNullOrEmpty(entity.VipClsId))
            {
                res.Msg = "促销范围选择指定会员时，会员类别不能为空！";
                return res;
            }
            // Gift validity dates are required only when both PlanFlag and GiftValidPeriodFlag are
            // "1"; they are tested by their string form.
            if (entity.PlanFlag == "1" && entity.GiftValidPeriodFlag == "1")
            {
                if (string.IsNullOrWhiteSpace(BaseUtil.VarToStr(entity.GiftBeginDate)) || string.IsNullOrWhiteSpace(BaseUtil.VarToStr(entity.GiftEndDate)))
                {
                    res.Msg = "请选择礼券开始有效日期和结束有效日期。";
                    return res;
                }
            }
            if (entity.SendWay == "0" && entity.SendWay == "2")
            {
                var biz = EntityBiz<SysSettingBiz, SysSetting>.Proxy;
                var sysSetting = biz.Find("Vip_Intergral_ToBalance");
            }
            string BranchIds = entity.BranchId,
                   VipClsIds = entity.VipClsId,
                   Id = entity.Id,
                   BeginDate = entity.BeginDate.ToString("yyyy-MM-dd"),
                   EndDate = entity.EndDate.ToString("yyyy-MM-dd"),
                   BranchFlag = entity.BranchFlag,
                   PromotionFlag = entity.PromotionFlag;
            // Each detail is checked for an overlapping plan with the same item and barcode in the
            // same period, using this sheet's id, scopes and PlanFlag; the first column of the
            // first returned row is shown as the conflicting sheet.
            foreach (var item in entity.Details)
            {
                var resItem = EntityBiz<GiftExChangePlanBiz, GiftExChangePlan>.Proxy.CheckItem(item.ItemId, item.Barcode, Id, BranchIds, VipClsIds, BeginDate, EndDate, BranchFlag, PromotionFlag, entity.PlanFlag);
                if (resItem != null && resItem.Rows.Count > 0)
                {
                    res.Msg = "编号为" + item.ItemId + "条码为" + item.Barcode + "的礼品在[" + resItem.Rows[0][0].ToString() + "]单据同一时间段中已经存在，请重新选择礼品！";
                    return res;
                }
                // For PlanFlag "0", items whose SellWay is "C" are rejected and the quantity must
                // be at least 1.
                if (entity.PlanFlag == "0")
                {
                    var itembiz = EntityBiz<ItemBiz, Item>.Proxy;
                    var itemInfo = itembiz.Load(item.ItemId);
                    if (itemInfo != null && itemInfo.SellWay == "C")
                    {
                        res.Msg = "代销商品" + item.ItemId + "不允许进行积分兑换！";
                        return res;
                    }
                    if (item.ItemQty <= 0)
                    {
                        res.Msg = "单据明细中【兑换数量】必须大于0。";
                        return res;
                    }
                }
            }
            res.Status = 1;
            return res;
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult res = new ObjResult();
            // Approves with flag true as the session user; once Approve returns, Status is set to
            // 1.
            EntityBiz<GiftExChangePlanBiz, GiftExChangePlan>.Proxy.Approve(id, true, Sess.User.ID);
            res.Status = 1;
            return res;
        }

        protected override object OnGetDataById(object queryParam, object param)
        {
            // The Id comes from queryParam, while SheetType and IsEnable come from param; IsEnable
            // is what selects gift tickets ("1") or ordinary goods.
            string id = ((dynamic)queryParam).Id;
            string sheetType = ((dynamic)param).SheetType;
            string IsEnable = ((dynamic)param).IsEnable;
            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param, IsEnable);
        }

        /// <summary>
        /// Adds rows to dt for each non-empty ';'-separated part of id and returns dt in
        /// ObjResult.Data.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, object param, string GiftType)
        {
            string branchId = ((dynamic)param).BranchId;
            var msg = "";
            foreach (var idPart in id.Split(';'))
            {
                if (idPart != null && idPart.Length > 0)
                {
                    if (GiftType != "1")//正常礼品调出
                    {
                        // Drops the text from the last '$' onward, e.g. "1001$x" becomes "1001";
                        // when there is no '$' or it is the first character, the whole part is
                        // trimmed instead.
                        var itemId = idPart.LastIndexOf('$') > 0 ? idPart.Substring(0, idPart.LastIndexOf('$')) : idPart.Trim();
                        var foundItems = EntityBiz<ItemBiz, Item>.Proxy.ItemByProcNew(out msg, "VP", Sess.User.ID, Sess.User.OperBranchId, branchId, null, null, null, itemId, "0", 0, null, "", "", "");
                        // An item lookup may return several goods, and each becomes its own row
                        // with Integral 0, ItemQty 1 and LimitQty 0 as starting values.
                        foreach (var foundItem in foundItems)
                        {
                            DataRow dr = dt.NewRow();
                            dr["ItemId"] = foundItem.Id;
                            dr["ItemName"] = foundItem.Name;
                            dr["Barcode"] = foundItem.Barcode;
                            dr["UnitId"] = foundItem.UnitId;
                            dr["UnitName"] = foundItem.UnitName;
                            dr["Size"] = foundItem.Size;
                            dr["Integral"] = 0;
                            dr["ItemQty"] = 1;
                            dr["LimitQty"] = 0;
                            dt.Rows.Add(dr);
                        }
                    }
                    else//礼品券调出
                    {
                        // Gift ticket parts use '#' the same way, add exactly one row per part,
                        // and put the ticket type name in the UnitName column.
                        var itemId = idPart.LastIndexOf('#') > 0 ? idPart.Substring(0, idPart.LastIndexOf('#')) : idPart.Trim();
                        var giftTicketCls = EntityBiz<GiftTicketClsInfoMBiz, GiftTicketClsInfoM>.Proxy.Load(itemId);
                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = giftTicketCls.Id;
                        dr["Barcode"] = "";
                        dr["ItemName"] = giftTicketCls.Name;
                        dr["UnitId"] = "";
                        dr["UnitName"] = giftTicketCls.GiftTicketTypeName;
                        dr["Size"] = "";
                        dr["Integral"] = 0;
                        dr["ItemQty"] = 1;
                        dr["LimitQty"] = 0;
                        dt.Rows.Add(dr);
                    }
                }
            }
            return new ObjResult()
            {
                Data = dt
            };
        }

        protected override DataTable cb_InitializeDataSource(object obj)
        {
            // An empty SelectItemParams document is decoded so the object starts with its default
            // values before the fields below are set.
            string SqlFilter1 = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams param = new EntityParams();
            // Asks for the first page with one row only.
            param.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            param.SqlFilter = SqlFilter1;
            SelectItemParams expressParams = StrUtil.DecodeParams(param.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            expressParams.SheetType = "VP";
            expressParams.OperId = Sess.User.ID;
            expressParams.OperBranchId = Sess.User.OperBranchId;
            string fieldValue = ((dynamic)obj).QueryParam.FieldValue;
            #region 关键字查询
            DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(fieldValue, false, "", "");
            // A single keyword match is narrowed to its barcode; otherwise the keyword becomes a
            // generic condition through Share.GetValueToSql. Single quotes are doubled so each
            // value stays inside its quoted literal.
            if (dt.Rows.Count == 1)
            {
                expressParams.SQL = $" and Item.Barcode = '{dt.Rows[0]["Barcode"].ToString().Replace("'", "''")}'";
            }
            else
            {
                expressParams.SQL = Share.GetValueToSql(fieldValue, "cb");
            }
            if (dt.Rows.Count > 0)
            {
                // If any match has flag "1", the first such row overrides the condition with both
                // its id and barcode and clears the supplier filter. Example: two matches, the
                // second flagged, filters by the second row's id and barcode.
                var lk = dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();

                if (lk.Count > 0)
                {
                    expressParams.SQL = $" and Item.Id = '{lk[0]["Id"].ToString().Replace("'", "''")}' and Item.Barcode='{lk[0]["Barcode"].ToString().Replace("'", "''")}' ";
                    expressParams.SupplierId = null;
                }
            }
            #endregion
            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(param.PagerInfo, expressParams);
        }

        private DataTable GetTable()
        {
            // Columns added by name are string-typed, so the numeric defaults written in
            // GetItemBySheetType are stored as text.
            return new DataTable()
            {
                Columns = { "ItemId", "ItemName", "Barcode", "UnitId", "UnitName", "Size", "Integral", "ItemQty", "LimitQty" }
            };
        }
    }
}
