/*
 * Builds the data a promotion sheet page needs when it opens. For a new sheet it returns empty
 * grids, a "not yet effective" status and the member-scope option list. For a saved sheet it works
 * out a display status from the approval flag and the stored effect flag, begin date and end date.
 * It then fills up to four grids according to the pair of promotion model and promotion function
 * codes. If exactly one branch is set, it overwrites retail prices with that branch's prices.
 * Finally it bundles everything into one anonymous object, using the two private helpers to build
 * the Id/Name and Text/Value tables.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelmeRa.Web.Controllers.Page;
namespace PelmeRa.Web.Controllers.Promotion
{
    public partial class PromotionSheetController : SheetPageController<PromotionM>
    {
        /// <summary>
        /// Returns an anonymous object whose property names the page reads. The new-entity result
        /// has no wxFlag, PromotionRuleInfo or PromotionGiftList properties, while the saved-entity
        /// result has all of them.
        /// </summary>
        protected override object OnLoadPage(PelmeRa.Model.PromotionM entity)
        {
            // The member-scope option list is built before the new/existing split, so both results
            // carry it.
            DataTable datatable = GetPromotionFlagList(entity);
            // Copies the user's flag onto the entity. The new-entity result still sends
            // SuperGrantFlag = false in its own property.
            entity.SuperGrantFlag = user.SuperGrantFlag;
            if (entity.IsNewEntity)
                return new
                {
                    promotionList = new JArray(),
                    rulesEntryDs = new JArray(),
                    isExecutedInfo = new JArray(),
                    outsideItem = new JArray(),
                    ApproveFlag = false,
                    promotionFlag = "未生效",
                    SuperGrantFlag = false,
                    PromotionFlagList = datatable,
                    PromotionDayList = new List<PromotionGifts>()
                };
            else
            {
                // An empty Id counts as not approved, whatever ApproveFlag holds.
                bool ischeckd = entity.Id != "" ? entity.ApproveFlag : false;
                // Status label: 未生效 means not yet effective, 已终止 means terminated, 已生效 means in
                // effect, and 已过期 means expired.
                string mark_flag = string.Empty;
                // Set only when the sheet is in effect and the function code is "6". Once set, it
                // stays true even if the later end-date check relabels the sheet as expired.
                bool wxFlag = false;
                if (!ischeckd)
                {
                    mark_flag = "未生效";
                }
                else
                {
                    // An effect flag of "0" marks the sheet as terminated. Any other value goes on
                    // to the begin-date test.
                    if (EntityBiz<PromotionBiz, PromotionM>.Proxy.getEffectFlag(entity.Id) == "0")
                    {
                        mark_flag = "已终止";
                    }
                    else
                    {
                        // The begin date is compared with today's date, so a sheet starting today
                        // is already in effect.
                        if (DateTime.Parse(EntityBiz<PromotionBiz, PromotionM>.Proxy.getBeginDate(entity.Id)) <= DateTime.Today)
                        {
                            mark_flag = "已生效";
                            if (entity.PromotionFun == "6")
                            {
                                wxFlag = true;
                            }
                        }
                        else
                        {
                            mark_flag = "未生效";
                        }
                    }
                    // This runs for every approved sheet after the branches above, so expiry
                    // overrides all three earlier labels. For example, a terminated sheet whose
                    // end date was yesterday shows as expired.
                    if (DateTime.Parse(EntityBiz<PromotionBiz, PromotionM>.Proxy.getEndDate(entity.Id)) < DateTime.Today)
                    {
                        mark_flag = "已过期";
                    }
                }


                // These tables start out empty with no columns. Any grid that no case below fills
                // is returned as an empty table rather than null, and the price loop can test
                // their columns safely.
                DataTable dt_promotion = new DataTable();
                DataTable dt_rulesEntry = new DataTable();
                DataTable dt_promotionGifts = new DataTable();
                DataTable dt_promotionWayCodes = new DataTable();
                List<PromotionRulesEntry> lstrulesEntry = new List<PromotionRulesEntry>();
                List<PromotionGifts> lstPromotionGifts = new List<PromotionGifts>();

                string strPromotionModel=entity.PromotionModel;
                string strPromotionFun=entity.PromotionFun;
                string strSheetId=entity.Id;

                // 支持多店赠送和促销
                if (entity.BranchFlag != "0")
                {
                    // Turns a comma list into the semicolon form and drops trailing separators.
                    // For example, "B01,B02," becomes "B01;B02", which splits into two ids, so
                    // BranchSelectQty is 2.
                    entity.BranchId = entity.BranchId.Replace(",",";").TrimEnd(';');
                    if (entity.BranchId != null)
                    {
                        var branchIds = entity.BranchId.Trim(';').Split(';');
                        entity.BranchName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name", branchIds);
                        entity.BranchSelectQty = branchIds != null ? branchIds.Count() : 0;
                    }
                }
                // Scope "1" resolves names from the VipCls table and scope "4" from the VipGroup
                // table. These match the "specified member category" and "specified member group"
                // values in GetPromotionFlagList. Any other scope clears both the ids and the
                // names.
                if (entity.PromotionFlag == "1")
                {
                    entity.VipClsId = entity.VipClsId.Replace(",", ";");
                    if (entity.VipClsId != null)
                    {
                        entity.VipClsName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("VipCls", "Name", entity.VipClsId.Trim(';').Split(';'));
                    }
                }
                else if (entity.PromotionFlag == "4")
                {
                    entity.VipClsId = entity.VipClsId.Replace(",", ";");
                    if (entity.VipClsId != null)
                    {
                        entity.VipClsName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("VipGroup", "Name", entity.VipClsId.Trim(';').Split(';'));
                    }
                }
                else {
                    entity.VipClsId = "";
                    entity.VipClsName = "";
                }
                // Each model/function pair decides which grids are loaded. The condition lists
                // overlap, so one function code can fill more than one grid. For example, in model
                // "1", code "3" fills both dt_promotion and dt_promotionGifts, code "1" fills only
                // dt_promotion, and code "5" fills only dt_promotionGifts.
                if (strPromotionModel == "2")
                {
                    if (strPromotionFun == "6" || strPromotionFun == "7" || strPromotionFun == "8" || strPromotionFun == "56")
                    {//邮费，大礼包，赠礼券，购物券
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                    }
                    else if(strPromotionFun=="21")
                    {//抵用券
                        DataTable dt_P = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionInfoById(strSheetId);
                        // Reads the threshold amount from the first row of the sheet's promotion
                        // info, so at least one row is expected for code "21".
                        entity.ShresholdAmt =BaseUtil.VarToFloat(dt_P.Rows[0]["ShresholdAmt"].ToString());
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                    }

                }
                else if (strPromotionModel == "1")
                {//指定
                    if (strPromotionFun == "1" || strPromotionFun == "2" || strPromotionFun == "3" || strPromotionFun == "4"
                        || strPromotionFun == "23" || strPromotionFun == "24" || strPromotionFun == "27" || strPromotionFun == "51"
                        || strPromotionFun == "54" || strPromotionFun == "55" || strPromotionFun == "30" || strPromotionFun == "28" || strPromotionFun == "29")//单品
                    {
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                    }
                    if (strPromotionFun == "3" || strPromotionFun == "4" || strPromotionFun == "23"
                        || strPromotionFun == "25" || strPromotionFun == "26" || strPromotionFun == "27" || strPromotionFun == "51"
                        || strPromotionFun == "54" || strPromotionFun == "55" || strPromotionFun == "28" || strPromotionFun == "29" || strPromotionFun == "5")//单品 组合
                    {
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);
                    }
                }
                else if (strPromotionModel == "3")
                {//加价
                    if (strPromotionFun == "10" || strPromotionFun == "11" || strPromotionFun == "12"
                        || strPromotionFun == "40" || strPromotionFun == "41" || strPromotionFun == "42")
                    {
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                    }
                    if (strPromotionFun == "39" || strPromotionFun == "41" || strPromotionFun == "40" || strPromotionFun == "9"
                        || strPromotionFun == "11" || strPromotionFun == "10")
                    {
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);
                    }
                }
                else if (strPromotionModel == "4")
                {//多品
                    if (strPromotionFun == "13" || strPromotionFun == "31")
                    {
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);
                    }
                    else if (strPromotionFun == "14" || strPromotionFun == "32")
                    {
                        // In these brand-based cases the sheet's entry rows go to the gifts grid.
                        // The rules grid is built by hand from the brand ids listed in
                        // PromotionWayStr.
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_rulesEntry.Columns.Add("Id");
                        dt_rulesEntry.Columns.Add("Name");
                        // Outer commas are trimmed before splitting, so ",b1,b2," yields "b1" and
                        // "b2". One rules row is added per id.
                        foreach (var brandId in entity.PromotionWayStr.Trim(',').Split(','))
                        {
                            // The brand lookup returns a list and only its first item is used. The
                            // brand id is not trimmed, unlike the class ids below.
                            var dsBrand = EntityBiz<ItemBrandBiz, ItemBrand>.Proxy.SearchById(brandId);
                            DataRow dr = dt_rulesEntry.NewRow();
                            dr["Id"] = dsBrand.First().Id;
                            dr["Name"] = dsBrand.First().Name;
                            dt_rulesEntry.Rows.Add(dr);
                        }
                        dt_promotionWayCodes = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);
                    }
                    else if (strPromotionFun == "15" || strPromotionFun == "33")
                    {
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_rulesEntry.Columns.Add("Id");
                        dt_rulesEntry.Columns.Add("Name");
                        foreach (var clsId in entity.PromotionWayStr.Trim(',').Split(','))
                        {
                            // The class lookup returns a single entity, and the id is trimmed of
                            // spaces first.
                            var dsCls = EntityBiz<ItemClsBiz, ItemCls>.Proxy.SearchById(clsId.Trim());
                            DataRow dr = dt_rulesEntry.NewRow();
                            dr["Id"] = dsCls.Id;
                            dr["Name"] = dsCls.Name;
                            dt_rulesEntry.Rows.Add(dr);
                        }
                        dt_promotionWayCodes = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);
                    }
                    else if (strPromotionFun == "16" || strPromotionFun == "34")
                    {
                        var dt = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        // One entry table is split by its Flag column. Rows with Flag '0' become
                        // rules rows and rows with Flag '1' become gift rows. Clone copies only
                        // the schema and ImportRow copies each row, so rows with any other Flag
                        // value appear in neither grid.
                        DataRow[] dr0 = dt.Select("Flag='0'");
                        dt_rulesEntry = dt.Clone();
                        for (int i = 0; i < dr0.Length; i++)
                        {
                            dt_rulesEntry.ImportRow(dr0[i]);
                        }
                        dt_promotionGifts = dt.Clone();
                        DataRow[] dr1 = dt.Select("Flag='1'");
                        for (int j = 0; j < dr1.Length; j++)
                        {
                            dt_promotionGifts.ImportRow(dr1[j]);
                        }
                    }
                }
                else if (strPromotionModel == "5")
                {
                    if (strPromotionFun == "17" || strPromotionFun == "35")
                    {
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                    }
                    // Uses a separate if rather than else-if, but codes 17/35 and 18/36 never
                    // overlap, so at most one of these blocks fills data for a given code.
                    if (strPromotionFun == "18" || strPromotionFun == "36")
                    {
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_rulesEntry.Columns.Add("Id");
                        dt_rulesEntry.Columns.Add("Name");
                        foreach (var brandId in entity.PromotionWayStr.Trim(',').Split(','))
                        {
                            var dsBrand = EntityBiz<ItemBrandBiz, ItemBrand>.Proxy.SearchById(brandId);
                            DataRow dr = dt_rulesEntry.NewRow();
                            dr["Id"] = dsBrand.First().Id;
                            dr["Name"] = dsBrand.First().Name;
                            dt_rulesEntry.Rows.Add(dr);
                        }
                    }
                    else if (strPromotionFun == "19" || strPromotionFun == "37")
                    {
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_rulesEntry.Columns.Add("Id");
                        dt_rulesEntry.Columns.Add("Name");
                        foreach (var clsId in entity.PromotionWayStr.Trim(',').Split(','))
                        {
                            var dsCls = EntityBiz<ItemClsBiz, ItemCls>.Proxy.SearchById(clsId.Trim());
                            DataRow dr = dt_rulesEntry.NewRow();
                            dr["Id"] = dsCls.Id;
                            dr["Name"] = dsCls.Name;
                            dt_rulesEntry.Rows.Add(dr);
                        }
                    }
                    else if (strPromotionFun == "20" || strPromotionFun == "38")
                    {
                        // Same Flag '0'/'1' split as in model "4", for codes 20 and 38.
                        var dt = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        DataRow[] dr0 = dt.Select("Flag='0'");
                        dt_rulesEntry = dt.Clone();
                        for (int i = 0; i < dr0.Length; i++)
                        {
                            dt_rulesEntry.ImportRow(dr0[i]);
                        }
                        dt_promotionGifts = dt.Clone();
                        DataRow[] dr1 = dt.Select("Flag='1'");
                        for (int j = 0; j < dr1.Length; j++)
                        {
                            dt_promotionGifts.ImportRow(dr1[j]);
                        }
                    }
                }
                else if (strPromotionModel == "6")
                {//赠送
                    if (strPromotionFun == "43" || strPromotionFun == "22" || strPromotionFun == "46"
                        || strPromotionFun == "50" || strPromotionFun == "49")
                    {//无条件
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                    }
                    // No earlier check in this model matches codes 45 or 48, so dt_promotion is
                    // still the empty table. It gains Id/Name columns here and gets one row per
                    // class id in PromotionWayStr.
                    if (strPromotionFun == "45" || strPromotionFun == "48")
                    {//单品根据总金额
                        dt_promotion.Columns.Add("Id");
                        dt_promotion.Columns.Add("Name");
                        foreach (var clsId in entity.PromotionWayStr.Trim(',').Split(','))
                        {
                            var dsCls = EntityBiz<ItemClsBiz, ItemCls>.Proxy.SearchById(clsId.Trim());
                            DataRow dr = dt_promotion.NewRow();
                            dr["Id"] = dsCls.Id;
                            dr["Name"] = dsCls.Name;
                            dt_promotion.Rows.Add(dr);
                        }
                    }
                    // Same as the block above, but with brand ids. Only the first brand found for
                    // each id is used.
                    if (strPromotionFun == "44" || strPromotionFun == "47")
                    {//品牌根据总金额
                        dt_promotion.Columns.Add("Id");
                        dt_promotion.Columns.Add("Name");
                        foreach (var brandId in entity.PromotionWayStr.Trim(',').Split(','))
                        {
                            var dsBrand = EntityBiz<ItemBrandBiz, ItemBrand>.Proxy.SearchById(brandId);
                            DataRow dr = dt_promotion.NewRow();
                            dr["Id"] = dsBrand.First().Id;
                            dr["Name"] = dsBrand.First().Name;
                            dt_promotion.Rows.Add(dr);
                        }
                    }
                    if (strPromotionFun == "58")
                    {
                        dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        // The rule details are used only when the loaded sheet has exactly one of
                        // them. Otherwise PromotionRuleInfo stays an empty list.
                        var lstRulesEntry = PromotionMBiz.Proxy.Load(strSheetId);
                        if (lstRulesEntry.RuleDetails.Count == 1)
                        {
                            lstrulesEntry = lstRulesEntry.RuleDetails;
                        }
                    }
                    // In model "6" the gift detail rows are loaded for every function code, after
                    // any of the code-specific blocks above.
                    dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);//明细数据
                    // Loads the sheet a second time to get its gift list. The list is kept only
                    // when both the sheet and its Gifts are non-null, and is otherwise left empty.
                    var lstPromotionModel = PromotionMBiz.Proxy.Load(strSheetId);
                    if (lstPromotionModel != null && lstPromotionModel.Gifts != null)
                    {
                        lstPromotionGifts = lstPromotionModel.Gifts;
                    }
                }
                else if (strPromotionModel == "7")
                {//会员
                    // 指定商品段赠送
                    if (strPromotionFun == "52" || strPromotionFun == "60" || strPromotionFun == "64")
                    {//实时红利赠送 红利乘法赠送
                        // The plain entry rows hold class ids. GetItemClsOrBrandData turns them
                        // into Id/Name rows for the gifts grid, while the rules grid and the
                        // way-codes grid come from their own queries.
                        DataTable dtPlain = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_rulesEntry = PromotionMBiz.Proxy.GetPromotionRulesEntryBySheetId(strSheetId);
                        dt_promotionGifts = GetItemClsOrBrandData(dtPlain, true);    //获取类别的Id和Name
                        dt_promotionWayCodes = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);
                    }
                    // 品牌段赠送

                    if (strPromotionFun == "51" || strPromotionFun == "61" || strPromotionFun == "63")
                    {//会员/积分消费返券 实时红利赠送 红利乘法赠送
                        // Same pattern as the class case, but the entry rows are read as brand
                        // ids. Code 63 also matches the rule-detail block further down, and code
                        // 64 matched the class block above.
                        DataTable dtPlain = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_rulesEntry = PromotionMBiz.Proxy.GetPromotionRulesEntryBySheetId(strSheetId);
                        dt_promotionGifts = GetItemClsOrBrandData(dtPlain, false);//获取品牌的Id和Name
                        dt_promotionWayCodes = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetPromotionOutsideItemBySheetId(strSheetId);
                    }
                    // 无条件赠送
                    if (strPromotionFun == "53" || strPromotionFun == "62")
                    {//会员/积分消费返券
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        dt_rulesEntry = PromotionMBiz.Proxy.GetPromotionRulesEntryBySheetId(strSheetId);
                    }
                    // Codes 63 and 64 reach this block after their grid blocks above, so they end
                    // up with both grids and the single rule detail.
                    if (strPromotionFun == "55" || strPromotionFun == "63" || strPromotionFun == "64")
                    {//园区积分赠送, 红利乘法赠送
                        if (strPromotionFun == "55")
                        {            /// 园区积分赠送
                            // Only code 55 also loads dt_promotion. For 63 and 64 it keeps
                            // whatever earlier blocks left in it.
                            dt_promotion = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        }
                        var lstRulesEntry = PromotionMBiz.Proxy.Load(strSheetId);
                        // As in model "6", rule details are returned only when there is exactly
                        // one.
                        if (lstRulesEntry.RuleDetails.Count == 1)
                        {
                            lstrulesEntry = lstRulesEntry.RuleDetails;
                        }
                    }
                    if (strPromotionFun == "57")
                    {//会员生日赠送
                        dt_rulesEntry = PromotionMBiz.Proxy.GetPromotionRulesEntryBySheetId(strSheetId);
                        dt_promotionGifts = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                    }
                    if (strPromotionFun == "59")
                    {//会员/积分消费返券
                        DataTable dtPlain = EntityBiz<PromotionMBiz, PromotionM>.Proxy.GetEntryinfoBySheetId(strSheetId, "", "");
                        // Code 59 uses the same Flag '0'/'1' split into rules and gifts, and then
                        // also loads the single rule detail.
                        DataRow[] dr0 = dtPlain.Select("Flag='0'");
                        dt_rulesEntry = dtPlain.Clone();
                        for (int i = 0; i < dr0.Length; i++)
                        {
                            dt_rulesEntry.ImportRow(dr0[i]);
                        }
                        dt_promotionGifts = dtPlain.Clone();
                        DataRow[] dr1 = dtPlain.Select("Flag='1'");
                        for (int j = 0; j < dr1.Length; j++)
                        {
                            dt_promotionGifts.ImportRow(dr1[j]);
                        }
                        var lstRulesEntry = PromotionMBiz.Proxy.Load(strSheetId);
                        if (lstRulesEntry.RuleDetails.Count == 1)
                        {
                            lstrulesEntry = lstRulesEntry.RuleDetails;
                        }
                    }
                }

                // 单门店时取门店零售价
                if (!string.IsNullOrEmpty(entity.BranchId.TrimEnd(';')) && !entity.BranchId.TrimEnd(';').Contains(';'))
                {
                    string branchId = entity.BranchId.TrimEnd(';');
                    DataTable dt = null;
                    // Visits the three grids in a fixed order: promotion, rules, then gifts. The
                    // outside-item grid is not touched.
                    for (int i = 0; i <= 2; i++)
                    {
                        if (i == 0)
                        {
                            dt = dt_promotion;
                        }
                        else if (i == 1)
                        {
                            dt = dt_rulesEntry;
                        }
                        else if (i == 2)
                        {
                            dt = dt_promotionGifts;
                        }
                        // Only grids that have a RetailPrice column are rewritten. Every row in
                        // such a grid gets the branch price, so the column it is written into must
                        // exist.
                        if (dt.Columns.Contains("RetailPrice"))
                        {
                            foreach (DataRow drr in dt.Rows)
                            {
                                // Looks up the unit by the row's barcode. The other arguments are
                                // passed as null.
                                var itemUnitInfo = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.GetItemBarcodeUnitPrice(null, drr["barcode"].ToString(), null, null, null);

                                if (itemUnitInfo != null)
                                {
                                    // When the barcode resolves to a unit, its item id and barcode
                                    // are used to find the branch price. VarToFloat converts the
                                    // returned value.
                                    drr["RetailPrice"] = BaseUtil.VarToFloat((EntityBiz<ItemBiz, Item>.Proxy.GetItemBranchRetailPrice(branchId, itemUnitInfo.ItemId, itemUnitInfo.Barcode)));
                                }
                                else
                                {
                                    // When the barcode does not resolve to a unit, the branch
                                    // price is looked up from the row's itemid column with an
                                    // empty barcode.
                                    drr["RetailPrice"] = BaseUtil.VarToFloat((EntityBiz<ItemBiz, Item>.Proxy.GetItemBranchRetailPrice(branchId, drr["itemid"].ToString(), "")));
                                }
                            }
                        }
                    }
                }

                //是否设置了本期生效时间
                var mark_monthDays = string.Empty;
                // GetMonthDays returns the day list and also fills mark_monthDays through ref.
                // That value is then stored on the entity.
                var monthDays = GetMonthDays(ref mark_monthDays, strSheetId, entity.PromotionDayFlag);
                entity.MonthDays = mark_monthDays;
                // The grid names do not match their variables one to one. isExecutedInfo carries
                // dt_promotionGifts and outsideItem carries dt_promotionWayCodes, so the page
                // reads them under these keys.
                return new
                {
                    promotionList = dt_promotion,
                    rulesEntryDs = dt_rulesEntry,
                    isExecutedInfo = dt_promotionGifts,
                    outsideItem = dt_promotionWayCodes,
                    ApproveFlag = ischeckd,
                    promotionFlag = mark_flag,
                    wxFlag = wxFlag,
                    PromotionFlagList = datatable,
                    PromotionDayList = monthDays,
                    PromotionRuleInfo = lstrulesEntry,
                    PromotionGiftList = lstPromotionGifts
                };
            }
        }

        /// <summary>
        /// 根据类别品牌Id获取类别品牌
        /// </summary>
        private DataTable GetItemClsOrBrandData(DataTable dt, bool isCls)
        {
            // Builds an Id/Name table with one row per input row. The input's ItemClsId or BrandId
            // column is resolved through the class or brand lookup, depending on isCls.
            DataTable resDt = new DataTable();
            // A null or empty input is returned as it is, not as an Id/Name table. A null input
            // therefore gives null, and an empty input gives back the same table with its original
            // columns.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return dt;
            }
            resDt.Columns.Add("Id");
            resDt.Columns.Add("Name");
            foreach (DataRow dr in dt.Rows)
            {
                string idA = string.Empty;
                string idB = string.Empty;
                string nameB = string.Empty;
                if (isCls)
                {
                    idA = dr["ItemClsId"].ToString().Trim();
                    // The class lookup returns one entity. When it is null, the output row keeps
                    // an empty Id and Name.
                    ItemCls entityB = EntityBiz<ItemClsBiz, ItemCls>.Proxy.SearchById(idA);
                    if (entityB != null)
                    {
                        idB = entityB.Id;
                        nameB = entityB.Name;
                    }
                }
                else
                {
                    idA = dr["BrandId"].ToString().Trim();
                    // The brand lookup returns a list, and only its first item is used. An empty
                    // or null list leaves the Id and Name empty.
                    List<ItemBrand> listEntityB = EntityBiz<ItemBrandBiz, ItemBrand>.Proxy.SearchById(idA);
                    if (listEntityB != null && listEntityB.Count > 0)
                    {
                        idB = listEntityB.First().Id;
                        nameB = listEntityB.First().Name;
                    }
                }
                // A row is added even when the lookup found nothing. This keeps the output row
                // count equal to the input row count.
                DataRow newDr = resDt.NewRow();
                newDr["Id"] = idB;
                newDr["Name"] = nameB;
                resDt.Rows.Add(newDr);
            }
            return resDt;
        }

        /// <summary>
        /// 获取会员范围选项列表
        /// </summary>
        private DataTable GetPromotionFlagList(PromotionM entity)
        {
            // The option set depends on the Retail_OpenYs system value being "1". Any other value,
            // including an empty default, counts as off.
            bool options = PelmeRa.Bll.DataBiz<MiscBiz>.Proxy.GetSystemValue("Retail_OpenYs", "") == "1";
            DataTable dt = new DataTable();
            dt.Columns.Add("Text");
            dt.Columns.Add("Value");
            Dictionary<string, string> d = new Dictionary<string, string>();
            // There are three cases. With the option on and a flag of PromotionGiftTicket, only
            // "non-member" (2) is offered. With the option on otherwise, the choices are all (0),
            // specified member category (1) and non-member (2). With it off, the list also adds
            // all members (3) and specified member group (4).
            if (options && entity.PromotionFlag == "PromotionGiftTicket")//终端赠券不显示会员
            { d.Add("2", "非会员"); }
            else if (options) { d.Add("0", "所有"); d.Add("1", "指定会员类别"); d.Add("2", "非会员"); }
            else { d.Add("0", "所有"); d.Add("1", "指定会员类别"); d.Add("2", "非会员"); d.Add("3", "所有会员"); d.Add("4", "指定会员群体"); }
            // Each entry becomes one row, with the label in Text and the numeric key in Value.
            foreach (string key in d.Keys)
            {
                var val = d[key];
                DataRow dtRow = dt.NewRow();
                dtRow["Text"] = val;
                dtRow["Value"] = key;
                dt.Rows.Add(dtRow);
            }
            return dt;
        }
    }
}
