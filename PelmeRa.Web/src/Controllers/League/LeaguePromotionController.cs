/*
 * Serves the list, edit, validation, save and approval pages of a delivery promotion sheet stored
 * with type "LC", by overriding hooks of a generic sheet page controller. The list path turns the
 * page's query object into a SQL WHERE fragment in OnSqlFilter, then OnGetData loads the rows and
 * clears the effect flag on those not currently running. The edit path fills defaults in
 * OnNewEntity, checks the sheet in OnValidate, then OnSaveEntity adds a sheet number and rounds
 * discounts before handing off to the base save. Item picking goes through cb_InitializeDataSource
 * for code lookups and through OnGetDataById, which uses GetTable and GetItemBySheetType to build
 * default detail rows.
 */
using System;
using System.Collections.Generic;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using System.Web;
using PelmeRa.Web.Models;
using PelmeRa.Bll.DictTable;
using System.Linq;
using System.Data;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers.League
{
    /// <summary>
    /// 加盟配送促销单
    /// </summary>
    public class LeaguePromotionController : PelmeRa.Web.Controllers.Page.SheetPageController<LeagueDeliveryPromotion>
    {
        protected override string GetFuncId()
        {
            return "1507";
        }

        protected override object OnLoadListPage()
        {
            // The day offsets from the current user's settings go back to the list page as its
            // default query range.
            var days1 = user.SheetQueryDaysBegin;
            var days2 = user.SheetQueryDaysEnd;

            return new { days1, days2 };
        }

        protected override string OnSqlFilter(object obj)
        {
            string id = ((dynamic)obj).Id;
            string operName = ((dynamic)obj).OperName;
            string operDateFrom = ((dynamic)obj).OperDateFrom;
            string operDateTo = ((dynamic)obj).OperDateTo;
            string approveFlag = ((dynamic)obj).ApproveFlag;
            string effectFlag = ((dynamic)obj).EffectFlag;

            // Starting with "1 = 1" lets every later condition be appended as " and ..." whether
            // or not earlier ones were added.
            string sql = "1 = 1";

            SqlUtil.AndQSame(ref sql, "a.Type", "LC");
            SqlUtil.AndQDoubleLike(ref sql, "a.Id", id.VarToStr());
            SqlUtil.AndQSame(ref sql, "a.OperId", operName.DecodeKeyAsStr());

            // Empty bounds widen the range to 2000-01-01 through ten years from today, so a blank
            // date field filters nothing in practice.
            DateTime beginDate = string.IsNullOrEmpty(operDateFrom) ? "2000-01-01".VarToDate() : operDateFrom.VarToDate();
            DateTime endDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : operDateTo.VarToDate();
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", beginDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));

            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", approveFlag.VarToStr());

            // Effect filter: "3" keeps effective sheets whose date range covers today, "2" keeps
            // sheets not yet effective or effective but starting after today, and "1" keeps
            // effective sheets whose end date has passed; any other value adds no condition.
            if (effectFlag == "3")
            {
                sql = sql + " and a.EffectFlag = '1' and a.BeginDate <= '" + DateTime.Today.ToString() + "' and a.EndDate >= '" + DateTime.Today.ToString() + "' ";
            }
            if (effectFlag == "2")
            {
                sql = sql + " and (a.EffectFlag = '0' or (a.EffectFlag = '1' and a.BeginDate > '" + DateTime.Today.ToString() + "'))";
            }
            if (effectFlag == "1")
            {
                sql = sql + " and a.EffectFlag = '1' and a.EndDate < '" + DateTime.Today.ToString() + "' ";
            }

            return sql;
        }

        protected override object OnGetData(EntityParams ps)
        {
            List<LeagueDeliveryPromotion> promotions = new List<LeagueDeliveryPromotion>();
            try
            {
                // The list starts empty, so if this load throws, the catch logs the message and an
                // empty list is returned instead of an error.
                promotions = LeagueDeliveryPromotionBiz.Proxy.ListByParams(ps);

                foreach (var promotion in promotions)
                {
                    // Only an approved sheet whose range covers today keeps its stored effect
                    // flag; every other row is shown with EffectFlag false. Example: approved,
                    // BeginDate tomorrow, so BeginDate > Today and the flag is cleared.
                    if (promotion.ApproveFlag == true)
                    {
                        if (!(promotion.EndDate < DateTime.Now.Date || promotion.BeginDate > DateTime.Today))
                        {
                            continue;
                        }
                    }

                    promotion.EffectFlag = false;
                }
            }
            catch (Exception ex)
            {
                SysUtil.ExecLog("加盟配送促销单", ex.Message);
            }

            return promotions;
        }

        /// <summary>
        /// 装载单据
        /// </summary>
        protected override object OnLoadPage(LeagueDeliveryPromotion entity)
        {
            var branchFlagDict = DictTableBiz.Proxy.GetDict("BranchFlag", "1=1");
            var promotionTypeDict = DictTableBiz.Proxy.GetDict("PromotionType", "1=1");

            return new { branchFlagDict, promotionTypeDict };
        }

        /// <summary>
        /// 加载数据 
        /// </summary>
        protected override object OnGetDataById(object queryParam, object param)
        {
            // The query Id carries the picked item ids, not a sheet number, and is parsed by
            // GetItemBySheetType.
            string sheetNo = ((dynamic)queryParam).Id;
            string sheetType = ((dynamic)param).SheetType;

            DataTable dt = GetTable();

            return GetItemBySheetType(dt, sheetType, sheetNo, param);
        }

        /// <summary>
        /// 确认按钮
        /// </summary>
        protected override ObjResult OnValidate(LeagueDeliveryPromotion entity)
        {
            // Status stays 0 on every early return, and the first failed check's message is the
            // one reported.
            ObjResult result = new ObjResult();
            result.Status = 0;
            result.Msg = "";

            if (entity.BranchFlag == "1" && entity.BranchId.IsEmpty())
            {
                result.Msg = "请选择指定机构。";
                return result;
            }

            // An unset DateTime formats as "0001-01-01", which is how an empty date from the form
            // is detected.
            string strBeginDate = entity.BeginDate.ToString("yyyy-MM-dd");
            string strEndDate = entity.EndDate.ToString("yyyy-MM-dd");
            if (strBeginDate == "0001-01-01" || strEndDate == "0001-01-01")
            {
                result.Msg = "开始日期或结束日期不能为空！";
                return result;
            }
            if (!string.IsNullOrEmpty(strBeginDate) && !string.IsNullOrEmpty(strEndDate) && strBeginDate.VarToDate() > strEndDate.VarToDate())
            {
                result.Msg = "开始日期不能大于结束日期！";
                return result;
            }

            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            // A discount entry (PromotionFlag "1") must have 0 < Discount < 1 and then skips the
            // price check; e.g. 0.85 passes and 1 fails. Every other entry must have
            // PromotionPrice above 0.
            foreach (LeagueDeliveryPromotionEntry entry in entity.Details)
            {
                if (entry.PromotionFlag == "1")
                {
                    if (!(entry.Discount <= 0) && !(entry.Discount >= 1))
                    {
                        continue;
                    }
                    else
                    {
                        return new ObjResult { Msg = "单据明细中【折扣】必须大于0且小于1。", Status = 0 };
                    }
                }
                if (entry.PromotionPrice <= 0)
                {
                    return new ObjResult { Msg = "单据明细中【特价】必须大于0。", Status = 0 };
                }
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 装载实体
        /// </summary>
        protected override void OnLoadEntity(LeagueDeliveryPromotion entity)
        {
            // BranchId holds ids separated by semicolons; trimming the outer ones first keeps the
            // split from yielding empty ids, so ";B01;B02;" becomes B01 and B02.
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                entity.BranchName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name", entity.BranchId.Trim(';').Split(';'));
            }

            foreach (LeagueDeliveryPromotionEntry entry in entity.Details)
            {
                // The flag name is looked up in the dictionary only when the entry has none, so a
                // name already carried by the entry is kept.
                if (entry.PromotionFlagName.IsEmpty())
                {
                    entry.PromotionFlagName = DictTableBiz.Proxy.Load(entry.PromotionFlag).Name;
                }
            }
        }

        protected override void OnNewEntity(LeagueDeliveryPromotion entity)
        {
            if (entity.IsNewEntity)
            {
                entity.BranchFlag = "0";
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                entity.ApproveOper = Sess.User.ID;
                // Formatting to "yyyy-MM-dd" and parsing back drops the time, so the default range
                // runs from today at midnight to the same day next month.
                entity.BeginDate = DateTime.Now.ToString("yyyy-MM-dd").VarToDate();
                entity.EndDate = DateTime.Now.AddMonths(1).ToString("yyyy-MM-dd").VarToDate();
            }
        }

        protected override void OnSaveEntity(LeagueDeliveryPromotion entity)
        {
            // Sheet number, type and operator fields are set only on first save, so later saves
            // keep the original number and creator.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("LC", Sess.User.OrganNo);
                entity.Type = "LC";
                entity.EffectFlag = false;
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
            }

            // Discounts are rounded to two decimals through a "f2" string before the base save
            // persists them; e.g. 0.8567 becomes "0.86" and then 0.86.
            entity.Details.AsEnumerable().Where(entry => entry.PromotionFlag == "1").ToList().
            ForEach(entry => entry.Discount = (entry.Discount).ToString("f2").VarToFloat());

            base.OnSaveEntity(entity);
        }

        /// <summary>
        /// 审核
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();

            // Any exception from the approval propagates; when it returns, success is reported
            // without further checks.
            LeagueDeliveryPromotionBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;

            return result;
        }

        /// <summary>
        /// 选择商品后的回调
        /// </summary>
        protected override DataTable cb_InitializeDataSource(object obj)
        {
            // Deserialising this empty XML yields a SelectItemParams with default values, which
            // the following lines then fill in.
            string str_xml = "<?xml version='1.0' encoding='utf-16'?> \r\n                                                            " +
                            "<SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                            " +
                            "xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams ps = new EntityParams();
            // The pager asks for the first page with one row.
            ps.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            ps.SqlFilter = str_xml;
            SelectItemParams itemParams = ps.SqlFilter.DecodeParams(typeof(SelectItemParams)) as SelectItemParams;

            //配送促销单
            itemParams.SheetType = "PS";
            itemParams.OperId = Sess.User.ID;
            itemParams.OperBranchId = Sess.User.OperBranchId;
            itemParams.BranchId = Sess.User.OperBranchId;

            string itemCode = ((dynamic)obj).QueryParam.FieldValue;
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(itemCode, false,"","");
            // A code that resolves to exactly one item is matched on that item's barcode; any
            // other count falls back to the general filter built from the typed text.
            if (dt.Rows.Count == 1)
            {
                itemParams.SQL = string.Format(" and Item.Barcode = '{0}'", dt.Rows[0]["Barcode"]);
            }
            else
            {
                itemParams.SQL = Share.GetValueToSql(itemCode, "cb");
            }
            return ItemBiz.Proxy.ListItemByProc(ps.PagerInfo, itemParams);
        }

        protected System.Data.DataTable GetTable()
        {
            // Column layout of the detail rows returned to the edit page; UnitId is declared here
            // but GetItemBySheetType does not fill it.
            return new DataTable { Columns = { "ItemId", "ItemName", "UnitId", "PromotionFlag", "PromotionFlagName", "PromotionPrice", "Discount" } };
        }

        private ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, object param)
        {
            ObjResult result = new ObjResult();
            result.Msg = "";
            List<string> itemIds = new List<string>();
            // Quotes and parentheses are removed and semicolons become commas, so both separators
            // split the same way.
            str_item = str_item.Replace("'", "").Replace("(", "").Replace(")", "").Replace(";", ",");

            string temp = "";
            // When entries carry a "#" suffix, only the part before it is kept as the item id;
            // e.g. "A01#x;A02#y" gives ids A01 and A02.
            if (str_item.Contains("#"))
            {
                foreach (string idEntry in str_item.Split(','))
                {
                    string[] idParts = idEntry.Split('#');
                    temp += idParts[0] + ",";
                    itemIds.Add(idParts[0]);
                }
            }
            else
            {
                foreach (string idEntry in str_item.Split(','))
                {
                    temp += idEntry + ",";
                    itemIds.Add(idEntry);
                }
            }

            string[] itemId = temp.Split(',').Where(t => (t.VarToStr()).Length > 0).ToArray<string>();
            List<string> newitemIds = new List<string>();
            List<string> newbarcodes = new List<string>();
            for (int i = 0; i < itemIds.Count; i++)
            {
                // One item load per id; each picked item becomes one detail row in pick order.
                Item item = ItemBiz.Proxy.Load(itemIds[i]);
                newitemIds.Add(item.Id);
                newbarcodes.Add(item.Barcode);

                DataRow dr = dt.NewRow();
                dr["ItemId"] = item.Id;
                dr["ItemName"] = item.Name;
                // New rows default to flag 0 with the special-price name, the item's delivery
                // price as promotion price, and a zero discount, for the user to edit.
                dr["PromotionFlag"] = 0;
                dr["PromotionFlagName"] = "特价";
                dr["PromotionPrice"] = item.DeliveryPrice;
                dr["Discount"] = 0;

                dt.Rows.Add(dr);
            }

            result.Data = dt;

            return result;
        }

    }
}
