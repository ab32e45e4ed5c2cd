/*
 * Builds a member-overview dashboard with three parts: base member totals, period sales with
 * comparison rates and rankings, and pie-chart breakdowns. Each part has its own branch id,
 * checked against the session user's branch list before querying. Each part then calls
 * GetVipOverViewData with a section name and reads the returned DataSet's tables by position. A
 * branch that fails the check, too few tables or an exception all give an empty or partly filled
 * section instead of an error. The date helpers turn a period keyword into begin, end and
 * comparison ranges, which are sent to the query as "yyyy-MM-dd HH:mm:ss" text.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Model.Vip;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Analysis
{
    /// <summary>
    /// Dashboard controller; all of its data comes from VipMBiz.GetVipOverViewData, with a
    /// different section name for each part.
    /// </summary>
    public class VipOverViewController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        protected override string GetFuncId()
        {
            return "1050";
        }
        #region 1 会员概况表
        /// <summary>
        /// 查询界面初始化数据
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult GetLoadData(VipViewCondi condi)
        {
            // Status stays 0 and Msg empty on every path in this method; the sections report
            // problems only by coming back empty.
            var ret = new ObjResult() { Status = 0, Msg = "" };
            string primaryBranchId = condi.primaryBranchId;
            string overViewBranchId = condi.overViewBranchId;
            string overViewDataBranchId = condi.overViewDataBranchId;
            // OverViewRank and AnalyzeRank are period keywords ("today", "yesterday", "week",
            // "month") that the date helpers read; tablecls picks which rankings are built.
            string day = condi.OverViewRank;
            string AnalyzeRank = condi.AnalyzeRank;
            string tablecls = condi.tablecls;
            string userId = Sess.User.ID;

            // The list returned to the page comes from this call, and each section below calls
            // GetBranch again for its own permission check.
            List<Branch> lbranch = GetBranch();
            VipPrimaryData vipPrimaryData = GetVipPrimaryData(primaryBranchId);
            VipOverViewData vipOverViewData = GetVipOverView(overViewBranchId, day, tablecls);
            VipDataAnalysis vipDataAnalysisData = GetVipDataAnalysis(overViewDataBranchId, AnalyzeRank);
            // The same branch list is sent three times, once for each section's branch selector on
            // the page.
            ret.Data = new
            {
                primaryBranchlist = lbranch,
                overViewBranchlist = lbranch,
                overViewDataBranchlist = lbranch,
                vipPrimaryData = vipPrimaryData,
                vipOverViewData = vipOverViewData,
                vipDataAnalysis = vipDataAnalysisData
            };

            return ret;
        }
        /// <summary>
        /// Linear scan of the user's branches for an exact, case-sensitive Id match; the first
        /// match returns true, and an empty list always returns false.
        /// </summary>
        private bool IsBranchAllowed(List<Branch> lbranch, string branchId)
        {
            // Null becomes "", so a missing branch id matches only an entry whose Id is empty,
            // such as the "all branches" entry GetBranch adds for super-granted users.
            string id = branchId ?? "";
            foreach (Branch b in lbranch)
            {
                if (b.Id == id)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 取门店列表
        /// </summary>
        /// <returns></returns>
        public List<Branch> GetBranch()
        {
            //区分不同用户的门店权限===========
            var v_list = PelmeRa.Bll.EntityBiz<BranchBiz, Branch>.Proxy.getBranch("All", "", "", Sess.User.ID);
            // Only when SuperGrantFlag is exactly "1" does the list get an extra entry, and it is
            // added last.
            if (Sess.User.SuperGrantFlag == "1")
            {
                Branch b = new Branch();
                // An empty Id stands for all branches; it is passed to the query as-is, and
                // IsBranchAllowed accepts it only because this entry exists.
                b.Id = "";
                b.Name = "全部门店";
                v_list.Add(b);
            }
            //end
            return v_list;
        }
        /// <summary>
        /// 取会员基础信息
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public VipPrimaryData GetVipPrimaryData(string BranchId)
        {
            string search_condition = string.Empty;
            VipPrimaryData vipPrimaryData = new VipPrimaryData();
            // A branch outside the user's branch list leaves the section empty.
            if (!IsBranchAllowed(GetBranch(), BranchId)) return vipPrimaryData;
            // An exception, such as a result table with no rows, returns whatever fields were
            // filled before it.
            try
            {
                // Only the branch matters for this section; the table type and all date arguments
                // are empty.
                DataSet ds = PelmeRa.Bll.EntityBiz<VipMBiz, VipM>.Proxy.GetVipOverViewData("VipPrimaryData", BranchId, "","", "", "", "");
                // Needs at least four tables and reads row 0 of each. Counts use "f0" and amounts
                // "f2", so 1234.6 shows as "1235" for a count and "1234.60" for an amount.
                if (ds.Tables.Count > 3)
                {
                    //会员总数统计
                    vipPrimaryData.VipSumCount = BaseUtil.VarToFloat(ds.Tables[0].Rows[0]["VipSumCount"]).ToString("f0");
                    //线上会员统计
                    vipPrimaryData.vipOnlineCount = BaseUtil.VarToFloat(ds.Tables[1].Rows[0]["vipOnlineCount"]).ToString("f0");
                    //线下会员统计
                    vipPrimaryData.vipStoreCount = BaseUtil.VarToFloat(ds.Tables[2].Rows[0]["vipStoreCount"]).ToString("f0");
                    //会员相关资金统计
                    vipPrimaryData.ActualSumAmt = BaseUtil.VarToFloat(ds.Tables[3].Rows[0]["ActualSumAmt"]).ToString("f2");
                    vipPrimaryData.PaySumAmt = BaseUtil.VarToFloat(ds.Tables[3].Rows[0]["PaySumAmt"]).ToString("f2");
                    vipPrimaryData.PresentSumAmt = BaseUtil.VarToFloat(ds.Tables[3].Rows[0]["PresentSumAmt"]).ToString("f2");
                }
            }
            catch (Exception)
            {
                return vipPrimaryData;
            }
            return vipPrimaryData;
        }
        /// <summary>
        /// 取会员概况
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public VipOverViewData GetVipOverView(string BranchId, string day, string tableCls)
        {
            string search_condition = string.Empty;
            VipOverViewData vipOverViewData = new VipOverViewData();
            // A branch outside the user's branch list leaves the section empty.
            if (!IsBranchAllowed(GetBranch(), BranchId)) return vipOverViewData;
            try
            {
                // Both ranges cover whole days: begin gets 00:00:00 and end gets 23:59:59 appended
                // to the date part.
                string beginDate = GetBeginDateByType(day, DateTime.Now).ToString("yyyy-MM-dd") + " 00:00:00";
                string endDate = GetEndDateByType(day, DateTime.Now).ToString("yyyy-MM-dd") + " 23:59:59";
                // The comparison range is the same period shifted back. "today" compares with
                // yesterday; "yesterday" compares with the day before it; for "week" on a
                // Wednesday, the range is the previous week's Monday to Wednesday; for "month" on
                // day 15, it is the previous month's days 1 to 15.
                string beginCompareDate = GetBeginDateByType(day, GetCompareDateTime(day, DateTime.Now)).ToString("yyyy-MM-dd") + " 00:00:00";
                string endCompareDate = GetEndDateByType(day, GetCompareDateTime(day, DateTime.Now)).ToString("yyyy-MM-dd") + " 23:59:59";
                DataSet ds = PelmeRa.Bll.EntityBiz<VipMBiz, VipM>.Proxy.GetVipOverViewData("VipOverView", BranchId, tableCls, beginDate, endDate, beginCompareDate, endCompareDate);
                // Needs at least ten tables, one summary value per table in row 0. Counts use
                // "f0", while amounts and comparison rates use "f2".
                if (ds.Tables.Count > 9)
                {
                    //会员概况
                    vipOverViewData.RechargeAmt = BaseUtil.VarToFloat(ds.Tables[0].Rows[0]["RechargeAmt"]).ToString("f2");
                    vipOverViewData.RetailAmt = BaseUtil.VarToFloat(ds.Tables[1].Rows[0]["RetailAmt"]).ToString("f2");
                    vipOverViewData.RetailNum = BaseUtil.VarToFloat(ds.Tables[2].Rows[0]["RetailNum"]).ToString("f0");
                    vipOverViewData.CustomerActualPrice = BaseUtil.VarToFloat(ds.Tables[3].Rows[0]["CustomerActualPrice"]).ToString("f2");
                    vipOverViewData.NewVipNum = BaseUtil.VarToFloat(ds.Tables[4].Rows[0]["NewVipNum"]).ToString("f0");
                    vipOverViewData.RechargeAmtCompareRate = BaseUtil.VarToFloat(ds.Tables[5].Rows[0]["RechargeAmtCompareRate"]).ToString("f2");
                    vipOverViewData.RetailAmtCompareRate = BaseUtil.VarToFloat(ds.Tables[6].Rows[0]["RetailAmtCompareRate"]).ToString("f2");
                    vipOverViewData.RetailNumCompareRate = BaseUtil.VarToFloat(ds.Tables[7].Rows[0]["RetailNumCompareRate"]).ToString("f2");
                    vipOverViewData.CustomerActualPriceCompareRate = BaseUtil.VarToFloat(ds.Tables[8].Rows[0]["CustomerActualPriceCompareRate"]).ToString("f2");
                    vipOverViewData.NewVipNumCompareRate = BaseUtil.VarToFloat(ds.Tables[9].Rows[0]["NewVipNumCompareRate"]).ToString("f2");
                    // Tables 10 and 11 are read only for "branch" or "vip", and any other value
                    // leaves all rank lists unset. If those tables are missing, the exception is
                    // caught below and the ten summary values already set are still returned.
                    if (tableCls == "branch")
                    {
                        //加盟商-营业额排行
                        List<BranchRetailAmtRank> b_retailRank = new List<BranchRetailAmtRank>();
                        if (ds.Tables[10].Rows.Count > 0)
                        {
                            foreach (System.Data.DataRow dr in ds.Tables[10].Rows)
                            {
                                BranchRetailAmtRank item = new BranchRetailAmtRank();
                                item.FlowId = dr["FlowId"].ToString();
                                item.BranchName = dr["BranchName"].ToString();
                                // This amount is the column's raw text, while the other three rank
                                // amounts are formatted with "f2".
                                item.RetailAmt = dr["RetailAmt"].ToString();
                                b_retailRank.Add(item);
                            }
                        }
                        // The list is assigned even when the table has no rows, so the page gets
                        // an empty list instead of null.
                        vipOverViewData.b_retailRank = b_retailRank;
                        //加盟商-充值排行
                        List<BranchRechargeAmtRank> b_rechargeRank = new List<BranchRechargeAmtRank>();
                        if (ds.Tables[11].Rows.Count > 0)
                        {
                            foreach (System.Data.DataRow dr in ds.Tables[11].Rows)
                            {
                                BranchRechargeAmtRank item = new BranchRechargeAmtRank();
                                item.FlowId = dr["FlowId"].ToString();
                                item.BranchName = dr["BranchName"].ToString();
                                item.RechargeAmt = BaseUtil.VarToFloat(dr["RechargeAmt"]).ToString("f2");
                                b_rechargeRank.Add(item);
                            }
                        }
                        vipOverViewData.b_rechargeRank = b_rechargeRank;
                    }
                    else if (tableCls == "vip")
                    {
                        //会员-营业额排行
                        List<VipRetailAmtRank> v_retailRank = new List<VipRetailAmtRank>();
                        if (ds.Tables[10].Rows.Count > 0)
                        {
                            foreach (System.Data.DataRow dr in ds.Tables[10].Rows)
                            {
                                VipRetailAmtRank item = new VipRetailAmtRank();
                                item.FlowId = dr["FlowId"].ToString();
                                item.VipName = dr["VipName"].ToString();
                                item.RetailAmt = BaseUtil.VarToFloat(dr["RetailAmt"]).ToString("f2");
                                v_retailRank.Add(item);
                            }
                        }
                        // Member rankings go into separate v_ fields, so a "vip" response leaves
                        // the b_ rank fields unset, and the reverse holds for "branch".
                        vipOverViewData.v_retailRank = v_retailRank;
                        //会员-充值排行
                        List<VipRechargeAmtRank> v_rechargeRank = new List<VipRechargeAmtRank>();
                        if (ds.Tables[11].Rows.Count > 0)
                        {
                            foreach (System.Data.DataRow dr in ds.Tables[11].Rows)
                            {
                                VipRechargeAmtRank item = new VipRechargeAmtRank();
                                item.FlowId = dr["FlowId"].ToString();
                                item.VipName = dr["VipName"].ToString();
                                item.RechargeAmt = BaseUtil.VarToFloat(dr["RechargeAmt"]).ToString("f2");
                                v_rechargeRank.Add(item);
                            }
                        }
                        vipOverViewData.v_rechargeRank = v_rechargeRank;
                    }
                }
            }
            catch (Exception)
            {
                return vipOverViewData;
            }
            return vipOverViewData;
        }
        /// <summary>
        /// 取会员数据分析
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public VipDataAnalysis GetVipDataAnalysis(string BranchId, string day)
        {
            string search_condition = string.Empty;
            VipDataAnalysis vipDataAnalysis = new VipDataAnalysis();
            // A branch outside the user's branch list leaves the section empty.
            if (!IsBranchAllowed(GetBranch(), BranchId)) return vipDataAnalysis;
            try
            {
                // This section uses only the current range; no comparison dates are computed.
                string beginDate = GetBeginDateByType(day, DateTime.Now).ToString("yyyy-MM-dd") + " 00:00:00";
                string endDate = GetEndDateByType(day, DateTime.Now).ToString("yyyy-MM-dd") + " 23:59:59";
                List<PieData> itemGrade1 = new List<PieData>();//返回数据
                List<PieData> itemGrade2 = new List<PieData>();//返回数据
                List<PieData> itemGrade3 = new List<PieData>();//返回数据
                DataSet ds = PelmeRa.Bll.EntityBiz<VipMBiz, VipM>.Proxy.GetVipOverViewData("VipDataAnalysis", BranchId, "", beginDate, endDate, "", "");
                // Needs at least three tables. If there are fewer, the three lists are still
                // assigned below, empty.
                if (ds.Tables.Count > 2)
                {
                    //第一统计表 消费能力
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // Slices come from the first five columns by position, each named after
                        // its column, so a table with fewer than five columns throws and is caught
                        // below.
                        DataRow dr = ds.Tables[0].Rows[0];
                        for (int i = 0; i < 5; i++)
                        {
                            PieData item = new PieData();
                            item.name = ds.Tables[0].Columns[i].ColumnName;
                            item.y = BaseUtil.VarToFloat(dr[i]);
                            itemGrade1.Add(item);
                        }
                    }
                    //第二统计表 会员层级
                    if (ds.Tables[1].Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow dr in ds.Tables[1].Rows)
                        {
                            PieData item = new PieData();
                            // There is one slice per row; names are trimmed because the value may
                            // carry padding.
                            item.name = dr["VipClsName"].ToString().Trim();
                            item.y = BaseUtil.VarToFloat(dr["Percentage"]);
                            itemGrade2.Add(item);
                        }
                    }
                    //第三统计表 会员活跃度 
                    if (ds.Tables[2].Rows.Count > 0)
                    {
                        DataRow dr = ds.Tables[2].Rows[0];
                        for (int i = 0; i < 5; i++)
                        {
                            PieData item = new PieData();
                            string name = "";
                            double y = 0;
                            // Each of the five slices reads a column with a fixed name, in this
                            // order. A missing column throws, and none of this section's lists are
                            // assigned.
                            if (i == 0)
                            {
                                name = "1";
                                y = BaseUtil.VarToFloat(dr["1"]);
                            }
                            else if (i == 1)
                            {
                                name = "2-4";
                                y = BaseUtil.VarToFloat(dr["2-4"]);
                            }
                            else if (i == 2)
                            {
                                name = "5-9";
                                y = BaseUtil.VarToFloat(dr["5-9"]);
                            }
                            else if (i == 3)
                            {
                                name = "10-14";
                                y = BaseUtil.VarToFloat(dr["10-14"]);
                            }
                            else
                            {
                                name = "15次以上";
                                y = BaseUtil.VarToFloat(dr["15次以上"]);
                            }
                            item.name = name;
                            item.y = y;
                            itemGrade3.Add(item);
                        }
                    }
                }
                // The lists are assigned only after every table has been read without error.
                vipDataAnalysis.vipBuyPower = itemGrade1;
                vipDataAnalysis.vipGrade = itemGrade2;
                vipDataAnalysis.vipActivity = itemGrade3;
            }
            catch (Exception)
            {
                // An exception before the assignments leaves all three chart lists at their
                // defaults.
                return vipDataAnalysis;
            }
            return vipDataAnalysis;
        }

        /// <summary>
        /// 取对比时间
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        private DateTime GetCompareDateTime(string day, DateTime time)
        {
            // Picks a reference date one period back. "today", "yesterday" and unknown keywords go
            // back one day, "week" seven days and "month" one calendar month (AddMonths clamps, so
            // March 31 becomes the last day of February).
            switch (day)
            {
                case "today":
                    return time.AddDays(-1);
                case "yesterday":
                    return time.AddDays(-1);
                case "week":
                    return time.AddDays(-7);
                case "month":
                    return time.AddMonths(-1);
                default:
                    return time.AddDays(-1);

            }
        }
        /// <summary>
        /// 根据类型获取查询起始日期
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        private DateTime GetBeginDateByType(string day, DateTime time)
        {
            // Unknown keywords act like "today".
            switch (day)
            {
                case "today":
                    return time;
                case "yesterday":
                    return time.AddDays(-1);
                case "week":
                    // Moves back to Monday. DayOfWeek is 0 for Sunday, so Sunday gives (0+6)%7 = 6
                    // days back, and Wednesday (3) gives 2.
                    return time.AddDays(-(((int)time.DayOfWeek + 6) % 7));//星期一 开始
                case "month":
                    // Moves back to day 1 of the month: on day 15 it adds -14.
                    return time.AddDays(-time.Day + 1);
                default:
                    return time;

            }
        }
        /// <summary>
        /// 根据类型获取查询截止日期
        /// </summary>
        /// <param name="day"></param>
        /// <returns></returns>
        private DateTime GetEndDateByType(string day, DateTime time)
        {
            // Only "yesterday" shifts the end date. For "week", "month" and unknown keywords the
            // range ends on the reference date itself, so it covers the period up to now.
            switch (day)
            {
                case "today":
                    return time;
                case "yesterday":
                    return time.AddDays(-1);
                default:
                    return time;

            }
        }
        /// <summary>
        /// 取周日期名
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private string GetWeekend(string num)
        {
            // Maps "2" through "7" to Tuesday through Sunday. "1" and any other input, including
            // null, fall back to Monday.
            string ret = "星期一";
            switch (num)
            {
                case "2":
                    ret = "星期二";
                    break;
                case "3":
                    ret = "星期三";
                    break;
                case "4":
                    ret = "星期四";
                    break;
                case "5":
                    ret = "星期五";
                    break;
                case "6":
                    ret = "星期六";
                    break;
                case "7":
                    ret = "星期日";
                    break;
                default:
                    break;
            }
            return ret;
        }
        #endregion
    }
    /// <summary>
    /// 查询条件
    /// </summary>
    public class VipViewCondi
    {
        /// <summary>
        /// 基础数据
        /// </summary>
        public string primaryBranchId;
        /// <summary>
        /// 会员概况
        /// </summary>
        public string overViewBranchId;
        /// <summary>
        /// 会员数据分析
        /// </summary>
        public string overViewDataBranchId;
        /// <summary>
        /// Period keyword for the overview section, passed to GetVipOverView as its day argument.
        /// </summary>
        public string OverViewRank;
        /// <summary>
        /// Period keyword for the analysis section, passed to GetVipDataAnalysis.
        /// </summary>
        public string AnalyzeRank;
        /// <summary>
        /// Selects the ranking type in GetVipOverView ("branch" or "vip") and is also passed to the
        /// query as its table type.
        /// </summary>
        public string tablecls;
    }
}
