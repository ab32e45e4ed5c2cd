/*
 * Validates the auto-purchase options posted as a dynamic JSON body and loads the matching
 * suggestion rows. The filters are first copied into the shared GlobalAutoPurchase state, and that
 * happens before any check, so a rejected request still overwrites it. For every selection mode
 * except "3", a PAutoPurchase is built partly from that shared state and passed to
 * AutoPurchaseHelpBiz, and the resulting table is stored back into the same state. The ObjResult
 * carries Status 0 with a message on rejection, or Status 1 with the table.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class AutoPurchaseController : PelmeRa.Web.Controllers.Page.BasePageController
    {

        [HttpPost]
        public object NextAction(dynamic obj)
        {
            #region 接收参数

            string BranchIdStr = obj.BranchId;
            string SupplierIdStr = obj.SupplierId;
            string ItemIdStr = obj.ItemId;

            // Branch, supplier and item ids go through ChangeToSqlInString, but ItemClsId is
            // stored unconverted; the query parameters built further down read these stored forms,
            // so this block must run first.
            GlobalAutoPurchase.BranchIdStr = ChangeToSqlInString(BranchIdStr);
            GlobalAutoPurchase.SupplierIdStr = ChangeToSqlInString(SupplierIdStr);
            GlobalAutoPurchase.ItemClsIdStr = obj.ItemClsId;
            GlobalAutoPurchase.ItemIdStr = ChangeToSqlInString(ItemIdStr);
            // The .Value reads take the raw value out of the JSON tokens, so these properties have
            // to be present in the body.
            GlobalAutoPurchase.SheetType = obj.SheetType.Value;
            GlobalAutoPurchase.SaleNumBeginDate = obj.EndDate;
            GlobalAutoPurchase.SaleNumEndDate = obj.EndDate;
            GlobalAutoPurchase.SaleDateType = obj.SaleDateType.Value;
            GlobalAutoPurchase.LatelyDaysNum = obj.DateNum.Value;
            GlobalAutoPurchase.HistorySaleType = obj.HistorySaleType;
            // Converting with VarToDate and formatting as yyyy-MM-dd keeps only the date part.
            GlobalAutoPurchase.HistorySaleNumBeginDate = BaseUtil.VarToDate(obj.StarDate).ToString("yyyy-MM-dd");
            GlobalAutoPurchase.HistorySaleNumEndDate = BaseUtil.VarToDate(obj.FinishDate).ToString("yyyy-MM-dd");
            GlobalAutoPurchase.DayAvgStarDate = BaseUtil.VarToDate(obj.DayAvgDate[0]).ToString("yyyy-MM-dd");
            GlobalAutoPurchase.DayAvgStarDate = BaseUtil.VarToDate(obj.DayAvgDate[1]).ToString("yyyy-MM-dd");

            ObjResult result = new ObjResult();

            // In mode "2" the request passes unless both statistics flags equal the string
            // "false".
            if (obj.SelectType == "2" && obj.LatelyDate_Statistics == "false" && obj.AppointDate_Statistics == "false")
            {
                result.Status = 0;
                result.Msg = "请选择销售时间";
                return result;
            }

            string branchIdStr = obj.BranchId; //门店Guid的拼接字符串
            // This checks the raw BranchId from the body, not the converted global value.
            if (obj.SelectType=="2"&&obj.HistorySaleType=="1")
            {
                if (string.IsNullOrEmpty(branchIdStr))
                {
                    result.Status = 0;
                    result.Msg = "按下级门店销量补货必须选择仓库";
                    return result;
                }
            }
            if (obj.SelectType == "3" )
            {
                //验证手输商品要选择门店
                if (string.IsNullOrEmpty(branchIdStr))
                {
                    result.Status = 0;
                    result.Msg = "手输商品必须选择仓库";
                    return result;
                }
            }
            // In mode "3" no query runs, so this empty table is returned with Status 1.
            DataTable dt = new DataTable();

            if (obj.SelectType != "3")
            {
                PAutoPurchase paramInfo = new PAutoPurchase();
                // A SheetType of "0" gives "PO"; any other value gives "PY", which also picks the
                // wording of the empty-result message.
                paramInfo.SheetType = obj.SheetType == "0" ? "PO" : "PY";
                paramInfo.MakeType = obj.SelectType;
                paramInfo.SaleNumBeginDate = obj.BeginDate;
                paramInfo.SaleNumEndDate = obj.EndDate;
                paramInfo.SaleDateType = obj.SaleDateType;
                paramInfo.LatelyDaysNum = obj.DateNum;

                paramInfo.HistorySaleType = obj.HistorySaleType;
                paramInfo.HistorySaleNumBeginDate = BaseUtil.VarToDate(obj.StarDate).ToString("yyyy-MM-dd");
                paramInfo.HistorySaleNumEndDate = BaseUtil.VarToDate(obj.FinishDate).ToString("yyyy-MM-dd");
                #region 生效的
                // Null or empty globals are passed as "" so the business layer always receives a
                // string.
                paramInfo.ItemClsStr = string.IsNullOrEmpty(GlobalAutoPurchase.ItemClsIdStr) ? "" : GlobalAutoPurchase.ItemClsIdStr;
                paramInfo.SupplierIdStr = string.IsNullOrEmpty(GlobalAutoPurchase.SupplierIdStr) ? "" : GlobalAutoPurchase.SupplierIdStr;
                paramInfo.BranchIdStr = string.IsNullOrEmpty(GlobalAutoPurchase.BranchIdStr) ? "" : GlobalAutoPurchase.BranchIdStr;
                paramInfo.ItemIdStr = string.IsNullOrEmpty(GlobalAutoPurchase.ItemIdStr) ? "" : GlobalAutoPurchase.ItemIdStr;
                #endregion
                // The system setting falls back to "0" when it is not configured.
                paramInfo.LowPricePriority = MiscBiz.Proxy.GetSystemValue("Purchase_AutoPurchase_LowPricePriority", "0");                 
                dt = AutoPurchaseHelpBiz.Proxy.GetAutoPurchaseData(paramInfo);
                    // The table is stored in shared state before the row check, so an empty result
                    // also replaces the previous grid.
                    GlobalAutoPurchase.GridDate = dt;
                if (dt.Rows.Count <= 0)
                {
                    result.Status = 0;
                    result.Msg = string.Format("没有需要{0}的商品", paramInfo.SheetType == "PO" ? "采购" : "预退");
                    return result;
                }
            }

            #endregion
            // The raw SheetType token replaces the value stored earlier, and the selection mode is
            // recorded for later calls.
            GlobalAutoPurchase.SheetType = obj.SheetType;
            GlobalAutoPurchase.SelectWay = obj.SelectType;
            result.Data = dt;
            result.Status = 1;
            return result;
        }

    }
}
