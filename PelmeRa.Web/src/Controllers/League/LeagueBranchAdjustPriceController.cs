/*
 * Overrides the hooks of a generic sheet-page controller to handle price adjustment sheets of type
 * "LI" for one or more branches. The list page gets its default date range from the user, and
 * OnSqlFilter turns the query form into a SQL condition. On save, OnValidate checks each detail
 * line, then OnSaveEntity assigns the sheet number and normalizes branch ids and discounts before
 * the base save. When items are added, OnGetDataById uses GetTable and GetItemBySheetType to build
 * rows; their reference price column comes from an organization setting. The current session user
 * supplies the operator, organization and price-visibility values throughout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ZalvoRa.Core;

using GalvaVio.Web;

using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using TellaVan.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.League {


    /// <summary>
    /// 加盟店价格调整单(总店)
    /// </summary>
    public class LeagueBranchAdjustPriceController : SheetPageController<LeagueBranchAdjustPrice> {

        /// <summary>
        /// 获取功能Id
        /// </summary>
        protected override string GetFuncId() {
            return "1506";
        }


        /// <summary>
        /// 列表页面数据过滤参数
        /// </summary>
        protected override object OnLoadListPage() {
            // The default operation-date window for the list page comes from the current user's
            // query-day settings.
            var operDaysBegin = user.SheetQueryDaysBegin;
            var operDaysEnd = user.SheetQueryDaysEnd;

            return new { operDaysBegin, operDaysEnd };
        }

        /// <summary>
        /// sql过滤
        /// </summary>
        protected override string OnSqlFilter(dynamic obj) {
            string id = obj.Id;
            string operName = obj.OperName;
            string operDateFrom = obj.OperDateFrom;
            string operDateTo = obj.OperDateTo;
            string approveFlag = obj.ApproveFlag;
            string branchId = obj.BranchId;
 
            // The always-true seed lets each SqlUtil call append its condition with AND, whether
            // or not earlier filters were added.
            string sqlText = "1 = 1";
            // Restricts the list to sheets of type "LI", the type that OnSaveEntity stamps on new
            // sheets.
            SqlUtil.AndQSame(ref sqlText, "a.Type", "LI");
            SqlUtil.AndQDoubleLike(ref sqlText, "a.Id", id.VarToStr());
            SqlUtil.AndQSame(ref sqlText, "a.OperId", operName.DecodeKeyAsStr());
  
            // Open ends are widened: an empty From becomes 2000-01-01 and an empty To becomes
            // today plus ten years, so a missing date never narrows the result.
            var start = string.IsNullOrEmpty(operDateFrom) ? "2000-01-01".VarToDate() : operDateFrom.VarToDate();
            var end = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : operDateTo.VarToDate();
            SqlUtil.AndQSmallDate(ref sqlText, "a.operDate", start.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sqlText, "a.ApproveFlag", approveFlag.VarToStr());
            if(!branchId.IsEmpty()) {
                // BranchId is stored as "id;id;", and prefixing ';' makes each id fenced by
                // separators. For example, "01;012;" becomes ";01;012;", so searching ";01;" does
                // not hit "012".
                SqlUtil.AndQDoubleLike(ref sqlText, "';' + a.BranchId", ";" + branchId.DecodeKeyAsStr() + ";");
            }
 

            return sqlText;
        }

        /// <summary>
        /// 页面加载前，返回的额外数据
        /// </summary>
        protected override object OnLoadPage(LeagueBranchAdjustPrice entity) {
            //供SetControlState调用
            var operBranchProperty = Sess.User.OperBranchProperty;
            // The flag passed to the page is the negation of the user's HideCostPriceFlag.
            var hideCostPriceFlag = !Sess.User.HideCostPriceFlag; //隐藏进价为  权限开启

            // Supplies the PriceFlag dictionary entries so the page can offer the price-mode
            // choices.
            var pickSqs = DictTableBiz.Proxy.GetDict("LeagueItemPrice_PriceFlag", "1=1");
            
            return new {
                operBranchProperty,
                hideCostPriceFlag,
                pickSqs
            };
        }


        /// <summary>
        /// 功能单据控制器需要实现 GetDataById()，即如何selectById
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param) {
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            // The empty schema is filled by GetItemBySheetType with one row per requested item.
            var dt = GetTable();
            #region 增加商品，修改价格方式的逻辑

            return GetItemBySheetType(dt, sheetType, id, param);

            #endregion
        }

        ///<summary>
        /// 表单验证
        ///</summary>
        protected override ObjResult OnValidate(LeagueBranchAdjustPrice entity) {
            // Status stays 0 through every early return, and only reaching the end after all
            // checks pass sets it to 1.
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (entity.BranchId == null) {
                result.Msg = "请选择机构！";
                return result;
            }
            if (entity.Details.Count == 0) {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            if (!WebUI.LenValidate(entity.Memo, 100)) {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            foreach (var entry in entity.Details) {
                // PriceFlag "1" means the line is priced by a ratio, so only Discount is checked.
                // It must be strictly between 0 and 10, so 9.5 passes but 10 or 0 fails. Any other
                // flag requires a positive delivery price instead.
                if (entry.PriceFlag == "1") {
                    if (!(entry.Discount > 0 && entry.Discount < 10)) {
                        return new ObjResult { Msg = "单据明细中【浮动比例】必须大于0且小于10。", Status = 0 };
                    }
                }
                else {
                    if (entry.DeliveryPrice <= 0) {
                        return new ObjResult { Msg = "单据明细中【配送价】必须大于等于0。", Status = 0 };
                    }
                }
            }
            result.Status = 1;
            return result;
        }

        ///<summary>
        /// 页面加载时对对象的额外操作
        ///</summary>
        protected override void OnLoadEntity(LeagueBranchAdjustPrice entity) {
            if (!entity.BranchId.IsEmpty()) {
                // Turns the stored list into ids for the name lookup, e.g. "01;02;" → ["01","02"].
                entity.BranchName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name", entity.BranchId.Trim(';').Split(';'));
            }

            foreach (var entry in entity.Details) {
                //兼容老数据
                if (entry.CustomerItemPrice_PriceFlag.IsEmpty()) {
                    // Older lines without a stored price-mode label get the dictionary name for
                    // their PriceFlag.
                    entry.CustomerItemPrice_PriceFlag = DictTableBiz.Proxy.Load(entry.PriceFlag).Name;
                }
            }
        }

        ///<summary>
        /// new时对对象的额外操作
        ///</summary>
        protected override void OnNewEntity(LeagueBranchAdjustPrice entity) {
            //新建的情况下，默认设置好操作时间，操作人信息
            if (entity.IsNewEntity) {
                // Operator and date are stamped only for new sheets, so reopening an existing
                // sheet keeps its original values.
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
            }
        }

        /// <summary>
        /// 保存实体
        /// </summary>
        protected override void OnSaveEntity(LeagueBranchAdjustPrice entity) {
            if (entity.IsNewEntity) {
                // Sheet numbers are drawn from the "LI" sequence of the user's organization only
                // on first save.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("LI", Sess.User.OrganNo);
                entity.Type = "LI";
            }
            //机构编号统一以;结尾,保存到数据库
            if (!string.IsNullOrEmpty(entity.BranchId)) {
                // Normalizes to exactly one trailing separator: "01;02" and "01;02;;" both become
                // "01;02;". The list filter's ';'-fenced match relies on this.
                entity.BranchId = entity.BranchId.TrimEnd(';') + ";";
            }

            //获取出来折扣，修改为两位精度
            entity.Details.AsEnumerable().Where(entry => Equals(entry.PriceFlag, "1")).ToList().ForEach(entry => {
                // Rounds ratio lines to two decimals via text, e.g. 8.456 → "8.46" → 8.46, before
                // the base save persists them.
                entry.Discount = entry.Discount.ToString("f2").VarToFloat();
            });

            base.OnSaveEntity(entity);
        }

        ///<summary>
        /// 单据审核
        ///</summary>
        protected override ObjResult OnApprove(string id) {
            ObjResult result = new ObjResult();
            // The business layer performs the approval with the current user; if it returns
            // without throwing, success is reported.
            LeagueBranchAdjustPriceBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }

        ///<summary>
        /// 添加商品，包含有规格的商品，h2控件自动带出数据
        ///</summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj) {
            // An empty SelectItemParams document is decoded to get a default parameter object. The
            // pager asks for the first page with one row.
            string sqlParam = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var familyParams = new EntityParams {
                PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 },
                SqlFilter = sqlParam
            };
            SelectItemParams selectItemParams = StrUtil.DecodeParams(familyParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            //拼参数
            selectItemParams.SheetType = "PS";
            selectItemParams.OperId = Sess.User.ID;
            selectItemParams.OperBranchId = Sess.User.OperBranchId;
            selectItemParams.BranchId = Sess.User.OperBranchId;

            //商品条码
            string itemCode = obj.QueryParam.FieldValue;
            //解析出ItemId参数
            DataTable itemBarcode = ItemBiz.Proxy.GetItemIdBarcode(itemCode, false);
            
            // When the typed code resolves to exactly one barcode row, the query filters by that
            // barcode, with quotes doubled for the SQL literal. Otherwise the raw input is turned
            // into a condition by Share.GetValueToSql.
            if(itemBarcode.Rows.Count == 1) {
                selectItemParams.SQL = $@" and Item.Barcode = '{itemBarcode.Rows[0]["Barcode"].ToString().Replace("'", "''")}'";
            }
            else {
                selectItemParams.SQL = Share.GetValueToSql(itemCode, "cb");
            }
            
            return ItemBiz.Proxy.ListItemByProc(familyParams.PagerInfo, selectItemParams);
        }
        protected DataTable GetTable() {
            // These columns are the detail-row shape the page expects. Columns created by name
            // only hold strings, so numbers written into them are stored as text.
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new[] {
                 new DataColumn("ItemId"),
                 new DataColumn("Barcode"),
                 new DataColumn("ItemName"),
                 new DataColumn("UnitId"),
                 new DataColumn("UnitName"),
                 new DataColumn("Size"),
                 new DataColumn("PriceFlag"),
                 new DataColumn("CustomerItemPrice_PriceFlag"),
                 new DataColumn("JZPrice"),
                 new DataColumn("ItemRetailPrice"),
                 new DataColumn("Discount"),
                 new DataColumn("DeliveryPrice"),
                 new DataColumn("Memo"),
            });
            return dt;
        }
        // 修改or增加商品方式
        private ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param) {
            ObjResult result = new ObjResult{Msg = "",Data = dt};

            List<string> itemIds = new List<string>();

            // Normalizes the incoming id list. For example, "('A#1';'B#2')" becomes "A#1,B#2".
            str_item = str_item.Replace("'", "").Replace("(", "").Replace(")", "").Replace(";", ",");

            // With '#' present, each comma segment keeps only the part before the first '#', so
            // "A#1,B#2" yields ids A and B. Without it, each segment is used whole.
            if(str_item.Contains("#")) //带有#线的字符
            {

                string[] arr_str = str_item.Split(',');
                foreach(string s in arr_str) {
                    string[] arr_item = s.Split('#');

                    itemIds.Add(arr_item[0]);
                }
            }
            else {
                string[] arr_str = str_item.Split(',');
                foreach(string s in arr_str) {
                    itemIds.Add(s);
                }
            }

            // Item表，含有价格信息
            var prices = SysSettingBiz.Proxy.LoadByKey("League_Price_Type", Sess.User.OrganNo);
            for(int i = 0; i < itemIds.Count; i++) {
                var item = ItemBiz.Proxy.Load(itemIds[i]);

                var drNew = dt.NewRow();
                drNew["ItemId"] = item.Id;
                drNew["Barcode"] = item.Barcode;
                drNew["ItemName"] = item.Name;
                drNew["UnitId"] = item.UnitId;
                drNew["UnitName"] = item.UnitName;
                drNew["Size"] = item.Size;
                // New rows start in fixed-price mode, not ratio mode "1". OnValidate will then
                // require a positive DeliveryPrice, which starts as the item's own delivery price.
                drNew["PriceFlag"] = 0;
                drNew["CustomerItemPrice_PriceFlag"]= "价格";
                drNew["ItemRetailPrice"] = item.RetailPrice;
                drNew["DeliveryPrice"] = item.DeliveryPrice;


                // 根据 价格设置 确定，加盟商采购价 依赖于哪种价格
                if(prices.Value == "0") {
                    drNew["JZPrice"] = item.SalesPrice.FormatMoney();
                }

                if(prices.Value == "1") {
                    drNew["JZPrice"] = item.DeliveryPrice.FormatMoney();
                }
                if(prices.Value == "2") {
                    drNew["JZPrice"] = item.RetailPrice.FormatMoney();
                }

                if(prices.Value == "3") {
                    drNew["JZPrice"] = item.PurchasePrice.FormatMoney();
                }
                if(prices.Value == "4") {
                    drNew["JZPrice"] = item.VipPrice.FormatMoney();
                }
                if(prices.Value == "5") {
                    drNew["JZPrice"] = item.VipPrice2.FormatMoney();
                }
                if(prices.Value == "6") {
                    drNew["JZPrice"] = item.VipPrice3.FormatMoney();
                }
                if(prices.Value == "7") {
                    drNew["JZPrice"] = item.VipPrice4.FormatMoney();
                }
                if(prices.Value == "8") {
                    drNew["JZPrice"] = item.VipPrice5.FormatMoney();
                }

                // Discount starts at 0. If the user switches a row to ratio mode, OnValidate
                // rejects the row until a value between 0 and 10 is entered.
                drNew["Discount"] = 0;

                dt.Rows.Add(drNew);
            }

            result.Data = dt;

            return result;
        }

    }



}
