/*
 * Serves the cash summary page: GetLoadData supplies the pay-way list and today's date range for
 * the query form, and QureyData turns the posted query into a result table through
 * Bind_AllIncomeBanlanceTable.
 */
using System;
using System.Data;
using System.Web;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using System.Web.Http;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Retail
{
    /// <summary>
    /// 总收银统计表
    /// </summary>
    public partial class AllIncomeBalanceController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0467";
        }

        [HttpGet]
        public object GetLoadData()
        {
            DataTable dt = RetailBiz.Proxy.GetAllPayWay();
            // A blank Id and Name row is inserted at index 0, so the pay-way list starts with an
            // empty choice ahead of the real pay ways.
            DataRow dr = dt.NewRow();
            dr["Id"] = "";
            dr["Name"] = "";
            dt.Rows.InsertAt(dr, 0);
            var queryParam = new QueryParam();
            // Begin and end are both today's date in yyyy-MM-dd form, so the default range covers
            // a single day.
            string dateBegin = DateTime.Now.ToString("yyyy-MM-dd");
            string dateEnd = DateTime.Now.ToString("yyyy-MM-dd");
            return new { Success = "1", queryParam, payWays = dt, dateBegin, dateEnd };
        }

        [HttpPost]
        public object QureyData(dynamic obj)
        {
            // The posted object goes through as it is.
            DataTable dt = Bind_AllIncomeBanlanceTable(obj);
            return new { Success = "1", Data = dt };
        }

    }
}
