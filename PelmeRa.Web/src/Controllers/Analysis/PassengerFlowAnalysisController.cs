/*
 * Supplies data for a sales and passenger-flow dashboard limited to the signed-in user's branches.
 * It offers a view-mode flag, the branch list, a set of summary figures for one branch and date,
 * and a chart series. The series is built from a period code. It fixes the date range and bucket
 * count, makes one label per bucket, and maps each key the query returns to a bucket index. Query
 * rows are then summed into those buckets and into one overall total.
 */
using PelmeRa.Bll;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Mvc;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
namespace PelmeRa.Web.Controllers.Analysis
{
    public class PassengerFlowAnalysisController : BasePageController
    {
        // GET: PassengerFlowAnalysis
        [HttpGet]
        public object GetLoadData(string date)
        {
            string groupRoleId = "1";//1 常规模式
            // The mode is "1" when RoleBiz reports a positive value for the user's role and "0"
            // otherwise. This replaces the initial "1".
            groupRoleId = RoleBiz.Proxy.GetShowWorkSpaceWay(Sess.User.RoleNO) > 0 ? "1" : "0";
            string operId = Sess.User.ID;         // 操作员id                 
            DataTable personTable = BranchBiz.Proxy.GetBranchByOperId(operId);
            return new { code = groupRoleId, branchtbl = personTable };
        }
        public string GetBranch()
        {
            string operId = Sess.User.ID;         // 操作员id                 
            DataTable personTable = BranchBiz.Proxy.GetBranchByOperId(operId);
            // This returns the same branch table as GetLoadData, but as a JSON string built by
            // MiscBiz.
            return MiscBiz.Proxy.CreateJsonParameters(personTable);
        }
        [HttpGet]
        public object GetDetails(string branchId,string date)
        {
            var detailsTable = VipMBiz.Proxy.GetPassgerFlowInfo(date, branchId);
            // Only these six figures are copied into the response, under the key "code".
            return new
            {
                code = new PassengerAnalysisDetails()
                {
                    ComQty = detailsTable.ComQty,
                    CustomerUnitPrice = detailsTable.CustomerUnitPrice,
                    SumOrderCount = detailsTable.SumOrderCount,
                    SumSaleAamt = detailsTable.SumSaleAamt,
                    TurnoverRate = detailsTable.TurnoverRate,
                    VipComQty = detailsTable.VipComQty
                }
            };
        }
        public object GetPassengerFlowAnalysis(string branchId, string sheetType, string date)
        {
            DataTable dt = new DataTable();
            int count = 0;
            string start = DateTime.Now.ToString("yyyy-MM-dd");
            string end = DateTime.Now.ToString("yyyy-MM-dd");
            // Each period code sets the bucket count: "1" is today by hour (24), "2" the current
            // week (7), and "4" the current year (12). For "3", the current month, the count is
            // the days from start to end plus one; for a 30-day month, 29 + 1 = 30. Any other code
            // leaves count at 0 and the range at today. In that case there are no buckets, and any
            // returned row would fail the lookup below.
            switch (date)
            {
                case "1"://按天
                    count = 24; break;
                case "2"://按周
                    start = BaseUtil.GetTimeStartByType("Week", DateTime.Now).ToString("yyyy-MM-dd");
                    end = BaseUtil.GetTimeEndByType("Week", DateTime.Now).ToString("yyyy-MM-dd");
                    count = 7;
                    break;
                case "3"://按月
                    start = BaseUtil.GetTimeStartByType("Month", DateTime.Now).ToString("yyyy-MM-dd");
                    end = BaseUtil.GetTimeEndByType("Month", DateTime.Now).ToString("yyyy-MM-dd");
                    count = BaseUtil.VarToDate(end).Subtract(BaseUtil.VarToDate(start)).Days + 1;
                    break;
                case "4"://按年
                    start = BaseUtil.GetTimeStartByType("Year", DateTime.Now).ToString("yyyy-MM-dd");
                    end = BaseUtil.GetTimeEndByType("Year", DateTime.Now).ToString("yyyy-MM-dd");
                    count = 12;
                    break;
            }

            DataTable brandTypeTable = new DataTable();
            Dictionary<string, string> colMap = new Dictionary<string, string>();
            DateTime tt = Convert.ToDateTime(start);  //它明确显示是从起始日算起。
            Dictionary<string, int> connMap = new Dictionary<string, int>();
            string[] field = new string[count];
            double[] columnValue = new double[count];
            // The loop runs one step past count. That last step adds the TotalValue column, and
            // the earlier steps fill one label per bucket.
            for (int i = 0; i <= count; i++)
            {
                if (i == count)
                {
                    dt.Columns.Add("TotalValue", typeof(string));
                    colMap.Add("TotalValue", "TotalValue");
                }
                else
                {
                    string day1 = (i + 1).ToString();
                    string lable = string.Empty;
                    switch (date)
                    {
                        case "1"://按天
                            lable = day1 + ":00";
                            // For hourly and monthly-of-year buckets, the lookup key is the
                            // 1-based number as text ("1".."24" or "1".."12"). The query's
                            // OperDate must use the same form.
                            connMap.Add((day1).ToString(), i);
                            break;

                        case "2"://按周
                            lable = GetWeekend(day1);
                            // For week and month buckets, the key is the start date plus i days in
                            // yyyy-MM-dd. OperDate must therefore come back as a plain date
                            // string.
                            connMap.Add(tt.AddDays(i).ToString("yyyy-MM-dd"), i);
                            break;
                        case "3"://按月
                            lable = day1 + "日";
                            connMap.Add(tt.AddDays(i).ToString("yyyy-MM-dd"), i);
                            break;
                        case "4"://按年
                            lable = day1 + "月";
                            connMap.Add((day1).ToString(), i);
                            break;
                    }
                    field[i] = lable;
                }
            }

            // Any other sheetType leaves the table empty. The result is then all-zero points and a
            // total of 0.
            if (sheetType == "sales")
            {
                brandTypeTable = BranchBiz.Proxy.GetRetailInfoByTime(start + " 00:00:00", end + " 23:59:59", branchId, Sess.User.ID, date);
            }
            else if (sheetType == "passengerflow")
            {
                brandTypeTable = BranchBiz.Proxy.GetPassengerFlow(start + " 00:00:00", end + " 23:59:59", branchId, date);
            }
            double total = 0;
            for (int i = 0; i < brandTypeTable.Rows.Count; i++)
            {
                string time = brandTypeTable.Rows[i]["OperDate"].ToString();
                // An empty Amount counts as 0.
                var columnVal = brandTypeTable.Rows[i]["Amount"].ToString() == "" ? 0 : Convert.ToDouble(brandTypeTable.Rows[i]["Amount"]);
                // An OperDate that is not a key in connMap throws KeyNotFoundException.
                int columnIndex = connMap[time];
                columnValue[columnIndex] = columnVal;
                total += columnVal;
            }
            return new
            {
                lables = field,
                point = columnValue,
                total = total
            };
        }
        private string GetWeekend(string num)
        {
            // Maps "1".."7" to Monday through Sunday labels. Any other input falls back to the
            // Monday label.
            string time = "星期一";
            switch (num)
            {
                case "2":
                    time = "星期二";
                    break;
                case "3":
                    time = "星期三";
                    break;
                case "4":
                    time = "星期四";
                    break;
                case "5":
                    time = "星期五";
                    break;
                case "6":
                    time = "星期六";
                    break;
                case "7":
                    time = "星期日";
                    break;
                default:
                    break;
            }
            return time;
        }
    }
    /// <summary>
    /// A plain string container for the summary figures returned by GetDetails.
    /// </summary>
    public class PassengerAnalysisDetails
    {
        public string ComQty { get; set; }
        public string VipComQty { get; set; }
        public string SumSaleAamt { get; set; }
        public string SumOrderCount { get; set; }
        public string CustomerUnitPrice { get; set; }
        public string TurnoverRate { get; set; }
    }
}
