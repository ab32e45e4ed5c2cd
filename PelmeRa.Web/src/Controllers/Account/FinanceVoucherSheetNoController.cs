/*
 * Serves a list page of voucher sheet numbers in the document workbench. The load hook sends a
 * default date range from one month ago to the end of today. The filter hook turns the posted
 * query fields into a SQL WHERE fragment, passing text values through SqlEscape. Two POST actions
 * delete rows by handing one id, or a semicolon-joined list of ids, to the VoucherSheetNoBiz
 * proxy, and report the outcome as an ObjResult with Status 1 on success and 0 otherwise.
 */
#region Using

using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using Newtonsoft.Json;
using ZalvoRa.Core;
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Models;
using PelmeRa.Bll.Account;
#endregion

namespace PelmeRa.Web.Controllers.Account
{
    //单据工作台 凭证字号
    public class FinanceVoucherSheetNoController : PelmeRa.Web.Controllers.Page.ListPageController<VoucherSheetNo>
    {
        #region override
        protected override string GetFuncId()
        {
            return "0985";
        }
        protected override PowerItem GetLoadPower()
        {
            PowerItem p = base.GetLoadPower();
            // Keeps the base permissions but switches off insert, so the page can list and delete
            // rows without adding them.
            p.CanInsert = false;
            return p;
        }
        protected override object OnLoadListPage()
        {
            // The start is the same day of the previous month at 00:00, and the end is today at
            // 23:59, both sent as yyyy-MM-dd HH:mm text.
            var payDate = DateTime.Now;
            payDate = payDate.AddMonths(-1);
            string startDateTime = payDate.ToString("yyyy-MM-dd") + " 00:00";
            payDate = DateTime.Now;
            string endDateTime = payDate.ToString("yyyy-MM-dd") + " 23:59";

            return new
            {
                BeginDate = startDateTime,
                EndDate = endDateTime
            };

        }
        protected override string OnSqlFilter(dynamic obj)
        {

            // Starting with 1=1 lets every later clause begin with "and" whatever subset of fields
            // is filled; with no fields set, the fragment matches all rows.
            StringBuilder filter = new StringBuilder(" 1=1 ");
            string beginDate = obj.BeginDate;
            string endDate = obj.EndDate;
            string sheetNo = obj.SheetNo;
            string sheetType = obj.SheetType;
            string voucherDate = obj.VoucherDate;

            if (!string.IsNullOrEmpty(beginDate))
            {
                // Both bounds are inclusive and are compared against CreateDate as quoted
                // literals.
                filter.AppendFormat(" and CreateDate >='{0}' ", SqlEscape(BaseUtil.VarToStr(beginDate)));
            }
            if (!string.IsNullOrEmpty(endDate))
            {
                filter.AppendFormat(" and CreateDate <='{0}' ", SqlEscape(BaseUtil.VarToStr(endDate)));
            }
            if (!string.IsNullOrEmpty(sheetNo))
            {
                // No wildcard is added here, so the value is matched as given, including any % it
                // contains.
                filter.AppendFormat(" and SheetNo like'{0}' ", SqlEscape(BaseUtil.VarToStr(sheetNo)));

            }
            if (!string.IsNullOrEmpty(sheetType))
            {
                // The decoded sheet type becomes a SheetNo prefix through the trailing %.
                filter.AppendFormat(" and SheetNo like'{0}%' ", SqlEscape(BaseUtil.DecodeKeyAsStr(sheetType)));
            }
            if (!string.IsNullOrEmpty(voucherDate))
            {
                // The value is parsed and reformatted to yyyy-MM-dd, so only that date text
                // reaches the SQL, compared for equality.
                filter.AppendFormat(" and VoucherDate='{0}' ", BaseUtil.VarToDate(voucherDate).ToString("yyyy-MM-dd"));
            }

            return filter.ToString();
        }
        #endregion

        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal; null is
            // returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sheetIdList"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult DoDelete(List<string> sheetIdList)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = "删除失败。",
            }; ;

            // A missing or empty list returns Status 0 with a prompt to choose rows, without
            // calling the business layer.
            if (sheetIdList == null || sheetIdList.Count == 0)
            {
                result.Msg = "请选择需删除的行。";
                return result;
            }

            // Example: ["12","15"] becomes "12;15", the same single-string form that DoDeleteById
            // passes for one id.
            string id = string.Join(";", sheetIdList);

            if (!EntityBiz<VoucherSheetNoBiz, VoucherSheetNo>.Proxy.deleteVoucherbyId(id))
            {
                result.Msg = "删除失败";

                return result;
            }

            result.Msg = "删除成功。";
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Request body for DoDeleteById, carrying a single sheet id.
        /// </summary>
        public class VCondi
        {
            public string Id;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult DoDeleteById(VCondi con)
        {
            string id = con.Id;
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = "删除失败。",
            }; ;


            // A false return from the proxy leaves Status at 0 and reports the failure message.
            if (!EntityBiz<VoucherSheetNoBiz, VoucherSheetNo>.Proxy.deleteVoucherbyId(id))
            {
                result.Msg = "删除失败";

                return result;
            }

            result.Msg = "删除成功。";
            result.Status = 1;
            return result;
        }
    }
}
