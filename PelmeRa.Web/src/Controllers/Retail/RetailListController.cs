/*
 * Serves the retail sheet list: it gives the list page a default date range from the session user,
 * turns the posted query fields into an SQL condition string, and returns one record by id,
 * wrapped under rows.
 */
using System;
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using Quanerel.Core;
using PelmeRa.Bll;

namespace PelmeRa.Web.Controllers.Retail
{
    /// <summary>
    /// 零售管理
    /// </summary>
    public class RetailListController : SheetPageController<RetailM>
    {

        protected override string GetFuncId()
        {
            return "0402";
        }

        protected override object OnLoadListPage()
        {
            return new
            {
                DateFrom = Sess.User.SheetQueryDaysBegin,
                DateTo = Sess.User.SheetQueryDaysEnd
            };
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The always-true start keeps the returned condition valid when no field adds a
            // clause.
            string sql = " 1=1 ";

            // 单号
            string Id = obj.Id;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string VipId = obj.VipId;
            string BranchName = obj.BranchName;
            string OperName = obj.OperName;
            string SellWay = obj.SellWay;
            string BusinessOrderNo = obj.BusinessOrderNo;
            string Memo = obj.Memo;

            SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(Id));
            // Blank dates become wide bounds: a missing From becomes 2000-01-01 and a missing To
            // becomes today plus ten years, so the date clause always has both ends.
            DateTime dateFrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime dateTo = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            // Only the day part is passed on, formatted as yyyy-MM-dd.
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
            // The vip, branch and operator fields arrive as encoded keys and are decoded before
            // exact matching. The BranchName field is matched against BranchId here.
            SqlUtil.AndQSame(ref sql, "a.VipId", BaseUtil.DecodeKeyAsStr(VipId));
            SqlUtil.AndQSame(ref sql, "a.BranchId", BaseUtil.DecodeKeyAsStr(BranchName));
            SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.DecodeKeyAsStr(OperName));
            SqlUtil.AndQSame(ref sql, "a.Sellway", BaseUtil.VarToStr(SellWay));
            SqlUtil.AndQDoubleLike(ref sql, "a.BusinessOrderNo", BaseUtil.VarToStr(BusinessOrderNo));
            SqlUtil.AndQDoubleLike(ref sql, "a.Memo", BaseUtil.VarToStr(Memo));

            return sql;
        }

        /// <summary>
        /// 获取记录详情
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [HttpGet]
        public object GetLoadData(string Id)
        {

            // The loaded model is returned under rows for the page.
            var model = RetailMBiz.Proxy.Load(Id);
            return new { rows = model };
        }
    }
}
