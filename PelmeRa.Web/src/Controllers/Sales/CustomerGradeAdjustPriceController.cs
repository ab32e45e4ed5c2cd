/*
 * Handles customer-grade price adjustment sheets of type "CL" by overriding hooks of
 * SheetPageController: list defaults, filter text, entity setup, validation, saving and approval.
 * New sheets are stamped with the current user, branch, time and a generated sheet number before
 * the base save runs. For editing, OnGetDataById builds an empty grid with GetTable.
 * GetItemBySheetType then adds one row per item or barcode match from a ';'-separated entry
 * string. SetCellValue normalises the price-flag cells of each grid row.
 */
namespace PelmeRa.Web.Controllers.Sales
{using System;
using System.Web.Mvc;
    using System.Collections.Generic;
    using PelmeRa.Bll;
    using PelmeRa.Bll.DictTable;
    using PelmeRa.Model;
    using PelmeRa.Model.BaseInfo;
    using PelmeRa.Web.Models;
    using GalvaVio.Web;
    using ZalvoRa.Core;
    using LanteTec.Model;
    using System.Data;
    using PelmeRa.Web.Controllers.Page;
    using System.Linq;

    /// <summary>
    /// 客户价格调整单
    /// </summary>
    public class CustomerGradeAdjustPriceController : SheetPageController<CustomerGradeAdjustPrice>
    {
        protected override string GetFuncId()
        {
            return "0511";
        }
        /// <summary>
        /// 载入列表
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // Gives the list page the user's default query day range, under the property names
            // SheetQueryDaysFirst and SheetQueryDaysSecond.
            string SheetQueryDaysFirst = user.SheetQueryDaysBegin;
            string SheetQueryDaysSecond = user.SheetQueryDaysEnd;
            return new { SheetQueryDaysFirst, SheetQueryDaysSecond };
        }

        /// <summary>
        /// 表单过滤
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            string pId = obj.Id;
            string pOperId = obj.OperName;
            string pDateFrom = obj.OperDateFrom;
            string pDateTo = obj.OperDateTo;
            string pApproveFlag = obj.ApproveFlag;
            string pCustomerGradeId = obj.CustomerGradeId;
            // The "1 = 1" seed gives the SqlUtil helpers a base condition to append further
            // conditions onto.
            string strsql = "1 = 1";

            // Restricts results to type "CL", the same type OnSaveEntity assigns to new sheets.
            SqlUtil.AndQSame(ref strsql, "a.Type", "CL");//表单类别
            SqlUtil.AndQDoubleLike(ref strsql, "a.Id", BaseUtil.VarToStr(pId));
            SqlUtil.AndQSame(ref strsql, "a.OperId", BaseUtil.DecodeKeyAsStr(pOperId));

            // Empty dates become 2000-01-01 and today plus ten years, so an open range still has
            // both bounds; with no dates given, every sheet from 2000-01-01 up to ten years ahead
            // matches.
            DateTime dateFrom = string.IsNullOrEmpty(pDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(pDateFrom);
            DateTime dateTo = string.IsNullOrEmpty(pDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(pDateTo);
            // Both bounds are formatted as yyyy-MM-dd, so any time part of the input is dropped.
            SqlUtil.AndQSmallDate(ref strsql, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref strsql, "a.ApproveFlag", BaseUtil.VarToStr(pApproveFlag));
            SqlUtil.AndQSame(ref strsql, "a.CustomerGradeId", BaseUtil.DecodeKeyAsStr(pCustomerGradeId));

            return strsql;
        }

        /// <summary>
        /// 加载数据到列表（T）每次翻页都加载数据，如果不需要 页面不会自动切换。
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(CustomerGradeAdjustPrice entity)
        {
            // Discount is 1 when the sheet has no customer grade, otherwise the grade's stored
            // discount; dt carries the dictionary entries for the price-flag choices.
            return new
            {
                Discount = string.IsNullOrEmpty(entity.CustomerGradeId) ? 1d : CustomerGradeBiz.Proxy.Load(entity.CustomerGradeId).Discount,
                dt = DictTableBiz.Proxy.GetDict("CustomerItemPrice_PriceFlag", "1=1")
            };
        }

        /// <summary>
        /// 实体初始化
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(CustomerGradeAdjustPrice entity)
        {
            entity.OperBranchId = Sess.User.OrganNo;
        }

        /// <summary>
        /// 业务逻辑校验
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(CustomerGradeAdjustPrice entity)
        {
            // Status starts at 0 and becomes 1 only after every check passes; a failed check
            // returns early with Msg set.
            ObjResult rslt = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                rslt.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return rslt;
            }
            rslt.Status = 1;
            return rslt;
        }
        protected override void OnSaveEntity(CustomerGradeAdjustPrice entity)
        {
            // Only new sheets get operator, branch, date, number and type, so editing a sheet
            // keeps its original stamps and number.
            if (entity.IsNewEntity)
            {
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                entity.OperDate = DateTime.Now;
                // The sheet number is requested with the "CL" type and the user's branch.
                entity.Id = MiscBiz.Proxy.GetSheetNo("CL", Sess.User.OrganNo);
                entity.Type = "CL";//表单类别
            }
            // The base save runs after the stamping so that it sees the completed entity.
            base.OnSaveEntity(entity);
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            // Approval is delegated with the current user's ID, and Status 1 is returned once the
            // call comes back.
            CustomerGradeAdjustPriceBiz.Proxy.Approve(id, Sess.User.ID);
            return new ObjResult { Status = 1 };
        }


        #region 价格调整单正式表的添加和编辑模块的处理

        /// <summary>
        /// 输入处理方式：单据编辑获取商品列表
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // Id carries the item entry string that GetItemBySheetType parses, not a sheet key.
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            //创建表格的结果集
            DataTable dt = GetTable();

            var result = GetItemBySheetType(dt, sheetType, id, param);

            return result;
        }

        /// <summary>
        /// 根据输入方式组装商品列表的不同模式
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="sheetType"> //单据编辑方式</param>
        /// <param name="strItem"></param>
        /// <returns></returns>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string strItem, dynamic param)
        {
            string CustomerGradeId = param.CustomerGradeId;
            EntityParams ep = new EntityParams();
            // Each ';'-separated entry is cut at its last '$' when that sign is past position 0;
            // otherwise the whole entry is trimmed. For example "A01#6901$5" becomes "A01#6901".
            var sheetPriceArray = strItem.Split(';');
            for (int i = 0; i < sheetPriceArray.Length; i++)
            {
                var priceEntry = sheetPriceArray[i];
                var dot = priceEntry.LastIndexOf('$') > 0 ? priceEntry.Substring(0, priceEntry.LastIndexOf('$')) : priceEntry.Trim();
                //是否查询条码表
                bool isBarcodeFlag = false;
                // A '#' splits the entry into item ID and barcode, and the filter then requires
                // both to match; single quotes are doubled inside the filter.
                if (dot.Contains("#"))
                {
                    var barcode = dot.Split('#')[1];
                    dot = dot.Split('#')[0];
                    ep.SqlFilter = "  a.Id = '" + dot.Replace("'", "''") + "' and a.Barcode = '" + barcode.Replace("'", "''") + "'";
                    isBarcodeFlag = true;
                }
                else
                {
                    //不查条码表
                    ep.SqlFilter = "a.Id = '" + dot.Replace("'", "''") + "'";
                }

                // Only the first matching item is used, and an entry with no match adds no row.
                List<Item> got = ItemBiz.Proxy.ListByParams(ep);
                List<string> lstItemIds = new List<string>();
                List<string> lstBarcoes = new List<string>();
                if (got.Count > 0)
                {
                    lstItemIds.Add(got[0].Id);
                    lstBarcoes.Add(got[0].Barcode);
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = got[0].Id;
                    dr["Barcode"] = got[0].Barcode;
                    dr["ItemName"] = got[0].Name;
                    dr["UnitId"] = got[0].UnitId;
                    dr["UnitName"] = got[0].UnitName;
                    dr["Size"] = got[0].Size;
                    // New rows start with price flag 0 ("价格") and discount 0, for the user to
                    // change in the grid.
                    dr["PriceFlag"] = 0;
                    dr["PriceFlagName"] = "价格";//比例标示
                    dr["RetailPrice"] = got[0].RetailPrice;
                    //获取最新进价
                    dr["JZPrice"] = CustomerBiz.Proxy.GetJZPrice(null,CustomerGradeId,got[0].Id,got[0].Barcode);
                    dr["Discount"] = 0;
                    dt.Rows.Add(dr);
                }
                // With a barcode, the same filter is rerun against the barcode-unit list by
                // renaming a.Id to a.ItemId. One entry can therefore add two rows: one from the
                // item and one from its barcode unit.
                if (isBarcodeFlag)
                {
                    ep.SqlFilter = ep.SqlFilter.Replace("a.Id", "a.ItemId");
                    List<ItemBarcodeUnit> listBarcodes = ItemBarcodeUnitBiz.Proxy.ListByParams(ep);
                    if (listBarcodes.Count > 0)
                    {
                        lstItemIds.Add(listBarcodes[0].ItemId);
                        lstBarcoes.Add(listBarcodes[0].Barcode);
                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = listBarcodes[0].ItemId;
                        dr["Barcode"] = listBarcodes[0].Barcode;
                        // The barcode row takes its name from BarcodeName rather than the item
                        // name.
                        dr["ItemName"] = listBarcodes[0].BarcodeName;
                        dr["UnitId"] = listBarcodes[0].UnitId;
                        dr["UnitName"] = listBarcodes[0].UnitName;
                        dr["Size"] = listBarcodes[0].Size;
                        dr["PriceFlag"] = 0;
                        dr["PriceFlagName"] = "价格";//比例标示
                        dr["RetailPrice"] = listBarcodes[0].RetailPrice;
                        dr["JZPrice"] = CustomerBiz.Proxy.GetJZPrice(null, CustomerGradeId, listBarcodes[0].ItemId, listBarcodes[0].Barcode);
                        dr["Discount"] = 0;
                        dt.Rows.Add(dr);
                    }
                }
            }
            // The filled grid is returned as Data with an empty message, even when no entry
            // matched.
            return new ObjResult { Msg = "", Data = dt };
        }

        /// <summary>
        /// 设置表格行的数据
        /// </summary>
        /// <param name="dr"></param>
        protected override void SetCellValue(DataRow dr)
        {
            // A cell holding "折扣" or "1" becomes flag 1 ("折扣"); anything else, including empty,
            // becomes flag 0 ("价格").
            if (dr["PriceFlagName"].ToString() == "折扣" || dr["PriceFlagName"].ToString() == "1")
            {
                dr["PriceFlag"] = "1";
                dr["PriceFlagName"] = "折扣";  //==> 标志位为折扣
            }
            else
            {
                dr["PriceFlag"] = "0";
                dr["PriceFlagName"] = "价格";//其他标志位设置为价格
            }
        }

        #endregion
        #region 输入方式的动作返回对应的表格方式

        /// <summary>
        /// 创建数据结果集合接收前台传来的表格数据
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable();
            // The grid gets 13 columns without an explicit type. GetItemBySheetType and
            // SetCellValue write to these names, so a renamed column breaks those writes;
            // PreferentialPrice and Memo are not filled here.
            foreach (string column in "ItemId,Barcode,ItemName,UnitId,UnitName,Size,PriceFlag,PriceFlagName,JZPrice,RetailPrice,Discount,PreferentialPrice,Memo".Split(','))
                dt.Columns.Add(column);
            return dt;
        }

        #endregion

    }
}
