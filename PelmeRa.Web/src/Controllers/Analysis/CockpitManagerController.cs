/*
 * Serves the sales dashboard's chart data as JSON-like strings built by hand from report
 * DataTables. Each Load_ action reads QueryParam from the posted dynamic body. It resolves the
 * branch either from an encoded BranchId or, when that is empty, from the first branch listed for
 * the session user. It maps YearMonth to a same-day timestamp with GetSameDayDateStr and asks
 * ReportBiz for rows. The rows are concatenated into bracketed arrays and wrapped in
 * CockpitChartData or CockpitServiceData. All report calls carry the session user's id, operating
 * branch and super-grant flag.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web.Http;


namespace PelmeRa.Web.Controllers.Analysis
{
    /// <summary>
    /// 销售饼图
    /// </summary>
    public class CockpitManagerController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        protected override string GetFuncId()
        {
            // The function id this page reports to the base page controller.
            return "1068";
        }

        [HttpPost]
        public object Load_SaleData(dynamic obj)
        {
            // Three inputs are read from QueryParam: BranchId (encoded, or empty for the user's
            // default branch), YearMonth, and a radio choice in the other actions.
            string branchId = obj.QueryParam.BranchId;
            string branchName = string.Empty;
            // With no branch given, the user's first listed branch is used, and branchId becomes a
            // one-element parenthesised quoted list such as ('B01'). If no branch is found,
            // branchId stays empty and branchName stays empty.
            if (string.IsNullOrEmpty(branchId))
            {
                Branch branchInfo;
                branchInfo = this.GetBranchInfo("PA", null, null, null, "0", Sess.User.OperBranchId.ToString());
                if (branchInfo != null)
                {
                    branchName = string.Format("[{0}]{1}", branchInfo.Id, branchInfo.Name);
                    branchId = string.Format("('{0}')", branchInfo.Id);
                }
            }
            else
            {
                //反加密
                branchName = branchId;
                branchId = BaseUtil.DecodeKeyAsStr(branchId);
                if (branchId.Contains(";"))
                {
                    List<string> ssme = branchId.Split(';').ToList();
                    ssme = ssme.Select(x => string.Format("'{0}'", x.Replace("'", "''"))).ToList();
                    branchId = string.Join(",", ssme);
                }
                else
                {
                    branchId = string.Format("'{0}'", branchId.Replace("'", "''"));
                }
                branchId = string.Format("({0})", branchId);
                
            }
            // The month picked by the user is turned into a full timestamp on the same day and
            // time, shifted by whole months; see GetSameDayDateStr.
            string bdStr = this.GetSameDayDateStr(obj.QueryParam.YearMonth.ToString());
            DataTable dtex = DataBiz<ReportBiz>.Proxy.GetSaleReportData(branchId, bdStr);
            string sdata = "[";
            if (dtex != null)
            {
                foreach (DataRow dr in dtex.Rows)
                {
                    // Each row becomes an array of nine quoted strings in this fixed column order:
                    // date, sale, return, return rate, bill count, bill price, promotion amount,
                    // promotion rate, profit. Numbers therefore reach the client as strings.
                    sdata += "[ \"" + dr["QueryDate"] + "\",\"" + dr["SaleAmt"] + "\",\"" + dr["ReturnAmt"] + "\",\"" + dr["ReturnRate"] + "\",\"" + dr["KeDanCount"] + "\",\"" + dr["KeDanPrice"] + "\",\"" + dr["PromotionAmt"] + "\",\"" + dr["PromotionRate"] + "\",\"" + dr["ProficeAmt"] + "\"],";
                }
            }
            if (sdata.Length > 0)
            {
                // Drops the comma left after the last row so the text closes as a valid array;
                // with no rows the result is [].
                sdata = sdata.TrimEnd(',');
            }
            sdata += "]";

            // Returns the data array together with the branch label shown by the chart.
            return new CockpitChartData<string, string>(sdata, branchName);
        }

        /// <summary>
        /// Looks up branches through the list procedure for the session user and returns the first
        /// one, or null when the list is empty. Only searchValue and the sheet/detail flags vary
        /// per call; the other filters are passed as empty strings.
        /// </summary>
        private Branch GetBranchInfo(string sheetType, string supplierId, string customerId, string optionId, string listDetailFlag, string searchValue)
        {
            List<Branch> branchs;
            branchs = EntityBiz<BranchBiz, Branch>.Proxy.ListByProc(null, sheetType, Sess.User.ID, Sess.User.OperBranchId, listDetailFlag, Sess.User.SuperGrantFlag, supplierId, customerId, searchValue, string.Empty, string.Empty, string.Empty);
            if (branchs.Count >= 1) return branchs[0];
            return null;
        }

        [HttpPost]
        public object Load_SaleData_Line(dynamic obj)
        {
            string serviceInfo = "";
            // Unlike Load_SaleData, the decoded id here is passed on as a single plain id, not
            // split on semicolons or quoted. When no branch resolves, the action returns null
            // instead of chart data.
            string tmpbranchId = BaseUtil.DecodeKeyAsStr(obj.QueryParam.BranchId.ToString());
            string chartsType;
            string bdStr;
            if (string.IsNullOrEmpty(tmpbranchId))
            {
                Branch branchInfo = this.GetBranchInfo("PA", null, null, null, "0", Sess.User.OperBranchId.ToString());
                if (branchInfo == null)
                    return null;
                tmpbranchId = branchInfo.Id;
            }
            chartsType = obj.QueryParam.Radio_Line;
            bdStr = this.GetSameDayDateStr(obj.QueryParam.YearMonth.ToString());

            // Radio_Line picks the granularity: 1 by month, 2 by quarter, 3 by year with plan and
            // prior-year series, 4 month comparison. Any other value falls back to monthly.
            switch (chartsType)
            {
                case "1":
                    serviceInfo = this.Get_SaleData_Mm(tmpbranchId, bdStr);
                    break;
                case "2":
                    serviceInfo = this.Get_SaleData_Qq(tmpbranchId, bdStr);
                    break;
                case "3":
                    serviceInfo = this.Get_SaleData_Yy(tmpbranchId, bdStr);
                    break;
                case "4":
                    serviceInfo = this.Get_SaleData_Mm_Compare(tmpbranchId, bdStr);
                    break;
                default:
                    serviceInfo = this.Get_SaleData_Mm(tmpbranchId, bdStr);
                    break;
            }

            return new CockpitServiceData<string>(serviceInfo);
        }

        [HttpPost]
        public object Load_SaleData_Pie(dynamic obj)
        {
            // The pie uses report source 2 with ReportType taken straight from Radio_Pie, and
            // passes only a begin date (EndDate is empty).
            string qbDate = obj.QueryParam.YearMonth;
            PagerInfo pi = new PagerInfo();
            pi.PageSize = 50;
            QueryAnlysisParams queryForm = new QueryAnlysisParams
            {
                OperId = Sess.User.ID,
                OperBranchId = Sess.User.OperBranchId,
                OperSuperGrantFlag = Sess.User.SuperGrantFlag,
                ReportType = obj.QueryParam.Radio_Pie
            };
            string tmpbranchId = BaseUtil.DecodeKeyAsStr(obj.QueryParam.BranchId.ToString());
            if (string.IsNullOrEmpty(tmpbranchId))
            {
                Branch branchInfo = this.GetBranchInfo("PA", null, null, null, "0", Sess.User.OperBranchId.ToString());
                if (branchInfo == null)
                    return null;
                tmpbranchId = branchInfo.Id;
            }
            queryForm.BranchId = tmpbranchId;
            queryForm.RptId = "Am_Query_SaleDataSource2";
            queryForm.BeginDate = this.GetSameDayDateStr(obj.QueryParam.YearMonth.ToString());
            queryForm.EndDate = "";
            DataTable dt = DataBiz<ReportBiz>.Proxy.GetQueryAnlysis(pi, queryForm);
            string sale_data = "[";
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes a [label, amount] pair. The label is quoted and the amount
                    // is left unquoted, so it is emitted as a number as long as the column holds
                    // one.
                    sale_data += "[ \"" + dr["dd"] + "\"," + dr["sale_amount"] + "],";
                }
            }
            if (sale_data.Length > 0)
            {
                sale_data = sale_data.TrimEnd(',');
            }
            sale_data += "]";
            // Wraps the pairs under the big_cls_sale_amount key expected by the pie chart.
            return new CockpitServiceData<string>("{ \"big_cls_sale_amount\":" + sale_data + " }");
        }

        #region "销售饼状图数据"
        /// <summary>
        /// 统计多月销售额报表
        /// </summary>
        /// <returns></returns>
        public string Get_SaleData_Mm(string BranchId, string bdStr)
        {
            PagerInfo pi = new PagerInfo();
            pi.PageSize = 50;
            QueryAnlysisParams queryForm = new QueryAnlysisParams
            {
                OperId = Sess.User.ID,
                OperBranchId = Sess.User.OperBranchId,
                OperSuperGrantFlag = Sess.User.SuperGrantFlag,
                ReportType = "1",
                BranchId = BranchId,
                RptId = "Am_Query_SaleDataSource1",
                BeginDate = bdStr
            };
            DataTable dt = DataBiz<ReportBiz>.Proxy.GetQueryAnlysis(pi, queryForm);
            string dd = "[";
            string sale_amount = "[";
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    dd += dr["dd"] + ",";
                    sale_amount += dr["sale_amount"] + ",";
                }
            }
            if (dd.Length > 0)
            {
                dd = dd.TrimEnd(',');
            }
            if (sale_amount.Length > 0)
            {
                sale_amount = sale_amount.TrimEnd(',');
            }
            dd += "]";
            sale_amount += "]";
            return "{ \"dd\":" + dd + ",\"sale_amount\":" + sale_amount + "}";
        }

        /// <summary>
        /// 统计多季度销售额报表
        /// </summary>
        /// <returns></returns>
        public string Get_SaleData_Qq(string BranchId, string bdStr)
        {
            PagerInfo pi = new PagerInfo();
            pi.PageSize = 50;
            QueryAnlysisParams queryForm = new QueryAnlysisParams
            {
                OperId = Sess.User.ID,
                OperBranchId = Sess.User.OperBranchId,
                OperSuperGrantFlag = Sess.User.SuperGrantFlag,
                ReportType = "2",
                BranchId = BranchId,
                RptId = "Am_Query_SaleDataSource1",
                BeginDate = bdStr
            };
            DataTable dt = DataBiz<ReportBiz>.Proxy.GetQueryAnlysis(pi, queryForm);
            string dd = "[";
            string sale_amount = "[";
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    dd += dr["dd"] + ",";
                    sale_amount += dr["sale_amount"] + ",";
                }
            }
            if (dd.Length > 0)
            {
                dd = dd.TrimEnd(',');
            }
            if (sale_amount.Length > 0)
            {
                sale_amount = sale_amount.TrimEnd(',');
            }
            dd += "]";
            sale_amount += "]";
            return "{ \"dd\":" + dd + ",\"sale_amount\":" + sale_amount + "}";
        }

        /// <summary>
        /// 统计多年销售额报表
        /// </summary>
        /// <returns></returns>
        public string Get_SaleData_Yy(string BranchId, string bdStr)
        {
            PagerInfo pi = new PagerInfo();
            // Unlike the other helpers, which use 50, this one sets the page size to int.MaxValue,
            // because all three series come from a single result.
            pi.PageSize = int.MaxValue;
            QueryAnlysisParams queryForm = new QueryAnlysisParams
            {
                OperId = Sess.User.ID,
                OperBranchId = Sess.User.OperBranchId,
                OperSuperGrantFlag = Sess.User.SuperGrantFlag,
                ReportType = "3",
                BranchId = BranchId,
                RptId = "Am_Query_SaleDataSource1",
                BeginDate = bdStr
            };
            DataTable dt = DataBiz<ReportBiz>.Proxy.GetQueryAnlysis(pi, queryForm);
            DataTable dtBy = new DataTable();
            DataRow[] findrs = dt.Select("series='销售额'", "mm");
            // Clone copies only the schema, so matching rows are re-added through their ItemArray.
            // A DataRow cannot belong to two tables.
            dtBy = dt.Clone();
            foreach (DataRow dr in findrs)
            {
                dtBy.Rows.Add(dr.ItemArray);
            }
            string sale_amount = "[";
            foreach (DataRow dr in dtBy.Rows)
            {
                sale_amount += dr["sale_amount"] + ",";
            }
            if (sale_amount.Length > 0)
            {
                sale_amount = sale_amount.TrimEnd(',');
            }
            sale_amount += "]";

            DataTable dtBy1 = new DataTable();
            // The target-sales series feeds sale_plan_amount.
            DataRow[] findrs1 = dt.Select("series='目标销售额'", "mm");
            dtBy1 = dt.Clone();
            foreach (DataRow dr in findrs1)
            {
                dtBy1.Rows.Add(dr.ItemArray);
            }
            string sale_plan_amount = "[";
            foreach (DataRow dr in dtBy1.Rows)
            {
                sale_plan_amount += dr["sale_amount"] + ",";
            }
            if (sale_plan_amount.Length > 0)
            {
                sale_plan_amount = sale_plan_amount.TrimEnd(',');
            }
            sale_plan_amount += "]";

            DataTable dtBy2 = new DataTable();
            // The prior-year series feeds pre_sale_amount; a series with no rows yields [].
            DataRow[] findrs2 = dt.Select("series='去年同期销售额'", "mm");
            dtBy2 = dt.Clone();
            foreach (DataRow dr in findrs2)
            {
                dtBy2.Rows.Add(dr.ItemArray);
            }
            string pre_sale_amount = "[";
            foreach (DataRow dr in dtBy2.Rows)
            {
                pre_sale_amount += dr["sale_amount"] + ",";
            }
            if (pre_sale_amount.Length > 0)
            {
                pre_sale_amount = pre_sale_amount.TrimEnd(',');
            }
            pre_sale_amount += "]";
            return "{ \"sale_amount\":" + sale_amount + ",\"sale_plan_amount\":" + sale_plan_amount + ",\"pre_sale_amount\":" + pre_sale_amount +"}";
        }

        /// <summary>
        /// 统计多月对比销售额报表
        /// </summary>
        /// <returns></returns>
        public string Get_SaleData_Mm_Compare(string BranchId, string bdStr)
        {
            PagerInfo pi = new PagerInfo();
            pi.PageSize = 50;
            QueryAnlysisParams queryForm = new QueryAnlysisParams
            {
                OperId = Sess.User.ID,
                OperBranchId = Sess.User.OperBranchId,
                OperSuperGrantFlag = Sess.User.SuperGrantFlag,
                ReportType = "4",
                BranchId = BranchId,
                RptId = "Am_Query_SaleDataSource1",
                BeginDate = bdStr
            };
            DataTable dt = DataBiz<ReportBiz>.Proxy.GetQueryAnlysis(pi, queryForm);
            string mm = "[";
            string sale_amount = "[";
            foreach (DataRow dr in dt.Rows)
            {
                mm += "\"" + dr["mm"] + "\",";
                sale_amount += dr["sale_amount"] + ",";
            }
            if (mm.Length > 0)
            {
                mm = mm.TrimEnd(',');
            }
            if (sale_amount.Length > 0)
            {
                sale_amount = sale_amount.TrimEnd(',');
            }
            mm += "]";
            sale_amount += "]";
            return "{ \"mm\":" + mm + ",\"sale_amount\":" + sale_amount + "}";
        }
        #endregion

        /// <summary>
        /// Converts a chosen month into "now minus N months" by measuring the days from that date
        /// to the first of the current month and rounding to months of 30 days. For example, today
        /// on the 20th with the input three months back gives about 91 days; 91/30 + 0.5 = 3.53,
        /// which floors to 3, so the result is the 20th three months ago at the current time. A
        /// date 31 days in the future gives -0.53, which floors to -1, so the result is one month
        /// ahead.
        /// </summary>
        public string GetSameDayDateStr(string conTimeStr)
        {
            var ndate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            DateTime dt = BaseUtil.VarToDate(conTimeStr);
            var tsDays = ndate - dt;
            int diffMonths = (int)Math.Floor((tsDays.Days / 30.0) + 0.5);
            DateTime result = DateTime.Now.AddMonths(-diffMonths);
            return result.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
