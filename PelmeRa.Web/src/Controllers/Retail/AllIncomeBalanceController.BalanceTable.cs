/*
 * Builds the cashier daily-settlement grid: one display row per source row from
 * GetAllIncomeBanlanceTable, then per-cashier subtotal rows, then grand-total rows by payment way
 * and detail item. For each source row it aligns the shift start and end times across its branch,
 * cashier and date, and computes the due and difference amounts. It reads the saved flag, save
 * flag and memo through the retail business proxy and filters the row by the requested
 * BalanceFlag. Kept rows add into a running subtotal in dtSum2 and a keyed total in dtSum. The
 * subtotal is written out whenever the branch or cashier changes between adjacent source rows, and
 * the totals are appended after the loop. All three tables use string columns, so amounts travel
 * as text and are parsed back with Convert when summed.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Bll;
namespace PelmeRa.Web.Controllers.Retail
{
    /// <summary>
    /// 综合收款员日结
    /// </summary>
    public partial class AllIncomeBalanceController : BasePageController
    {
        /// <summary>
        /// obj must expose BranchId, OperatorId, OperDateFrom, OperDateTo, ReasonId and
        /// BalanceFlag, each read as a string through BaseUtil.VarToStr. ControlInfo marks the rows
        /// of the result: "deno" for unreconciled data rows, "deok" for reconciled ones and "sum"
        /// for subtotal and total rows. The first subtotal row of a group and the first total row
        /// carry their label in SaleFlowUrl. With no source rows the result is just the empty
        /// column layout.
        /// </summary>
        protected DataTable Bind_AllIncomeBanlanceTable(dynamic obj)
        {
            // Columns added by name only are of type string, so every number assigned below is
            // stored as its text.
            DataTable dtModel = new DataTable();//定义数据结果集
            dtModel.Columns.Add("SaleFlowUrl");//销售流水链接
            dtModel.Columns.Add("PayFlowUrl");//现金(含卡)流水链接
            dtModel.Columns.Add("BranchName");//部门
            dtModel.Columns.Add("BranchId");//部门编码
            dtModel.Columns.Add("Operator");//收款人
            dtModel.Columns.Add("OperId");//收款人编码
            dtModel.Columns.Add("Date");//日期
            dtModel.Columns.Add("BeginDutyTime");//上班时间
            dtModel.Columns.Add("EndDutyTime");//下班时间
            dtModel.Columns.Add("DateHidden");//日期用于流水查询
            dtModel.Columns.Add("PayWay");//付款方式
            dtModel.Columns.Add("PayWayId");//付款方式编码
            dtModel.Columns.Add("Coin");//币种
            dtModel.Columns.Add("CoinId");//币种编码
            dtModel.Columns.Add("PayAmt");//销售金额
            dtModel.Columns.Add("DepositAmt");//充值金额
            dtModel.Columns.Add("NonBusinessAmt");//非营业收入
            dtModel.Columns.Add("DueAmt");//应收金额
            dtModel.Columns.Add("FactAmt");//实收金额
            dtModel.Columns.Add("FactCardCount");//实收张数
            dtModel.Columns.Add("DiffAmt");//差异金额
            dtModel.Columns.Add("CheckAccountFlag");//对账状态
            dtModel.Columns.Add("Memo");//备注
            dtModel.Columns.Add("ControlInfo");//区分数据行
            
            // Grand totals hold one row per distinct pair of trimmed PayWay text and CoinName text
            // across every branch and cashier. They are appended to the output only after all
            // source rows are processed.
            DataTable dtSum = new DataTable();//合计存储
            dtSum.Columns.Add("BranchId");//部门编码
            dtSum.Columns.Add("OperId");//收款人编码
            dtSum.Columns.Add("Type");//付款方式
            dtSum.Columns.Add("Coin");//币种
            dtSum.Columns.Add("PayWayId");//付款方式编码
            dtSum.Columns.Add("CoinId");//币种编码
            dtSum.Columns.Add("SumPayAmt");//合计销售金额
            dtSum.Columns.Add("SumDepositAmt");//合计充值金额
            dtSum.Columns.Add("SumNonBusinessAmt");//合计非营业收入
            dtSum.Columns.Add("SumDueAmt");//合计应收金额
            dtSum.Columns.Add("SumFactAmt");//合计实收金额
            dtSum.Columns.Add("SumFactCardCount");//合计实收张数
            dtSum.Columns.Add("SumDiffAmt");//合计差异金额
            dtSum.Columns.Add("ControlInfo");//区分数据行

            // Running subtotal for the current branch and cashier. It holds at most one row: the
            // first kept row of a group creates it, later kept rows add into it, and it is cleared
            // each time it is written out.
            DataTable dtSum2 = new DataTable();//小计存储
            dtSum2.Columns.Add("BranchId");//部门编码
            dtSum2.Columns.Add("OperId");//收款人编码
            dtSum2.Columns.Add("Type");//付款方式
            dtSum2.Columns.Add("Coin");//币种
            dtSum2.Columns.Add("PayWayId");//付款方式编码
            dtSum2.Columns.Add("CoinId");//币种编码
            dtSum2.Columns.Add("SubPayAmt");//小计销售金额
            dtSum2.Columns.Add("SubDepositAmt");//小计充值金额
            dtSum2.Columns.Add("SubNonBusinessAmt");//小计非营业收入
            dtSum2.Columns.Add("SubDueAmt");//小计应收金额
            dtSum2.Columns.Add("SubFactAmt");//小计实收金额
            dtSum2.Columns.Add("SubFactCardCount");//小计实收张数
            dtSum2.Columns.Add("SubDiffAmt");//小计差异金额
            dtSum2.Columns.Add("ControlInfo");//区分数据行

            int subtotalCount=0;//小计组数
            // Key of the last kept row, made of branch, cashier and date joined with tabs; the tab
            // keeps keys such as "1"+"23" and "12"+"3" distinct.
            string shownGroup = "";//最近显示行的部门、收款人、日期

            // Subtotals below are formed by adjacency, so each branch and cashier gets a single
            // subtotal only if the source returns its rows next to each other.
            DataTable dt = EntityBiz<RetailBiz, RetailM>.Proxy.GetAllIncomeBanlanceTable(BaseUtil.VarToStr(obj.BranchId), BaseUtil.VarToStr(obj.OperatorId), BaseUtil.VarToStr(obj.OperDateFrom), BaseUtil.VarToStr(obj.OperDateTo), BaseUtil.VarToStr(obj.ReasonId), Sess.User.ID);
            for(int i=0;i<dt.Rows.Count;i++)
            {
                // Set to 1 when the BalanceFlag filter drops this row. A dropped row may still
                // rewrite duty times in dt, but it adds nothing to the subtotal or total.
                int rowExcluded = 0;
                DataRow dr = dtModel.NewRow();

                #region 数据赋值
                //新增处理 非组合付款方式时 上下班时间重复问题
                var dutyRows = dt.Select("BranchId='" + dt.Rows[i]["BranchId"].ToString().Trim() + "' and OperId='" + dt.Rows[i]["OperId"].ToString().Trim() + "' and OperDate='" + dt.Rows[i]["OperDate"].ToString().Trim() + "' and BeginDutyTime>'1900-01-01'");//用于查询最小上班时间
                // Among all rows sharing this row's branch, cashier and operation date whose start
                // time is after 1900-01-01, the earliest start is written back into the current
                // source row. Every payment line of that day then shows the same start; e.g. two
                // rows starting 08:00 and 13:00 both end up with 08:00.
                string idebegintime = "";//最小上班时间
                if (dutyRows.Length != 0)//有数据时才进行最小值查询
                {
                    // Min compares the column values with the default comparer, so they must be
                    // comparable with each other, as DateTime values are.
                    idebegintime = dutyRows.Min(a => a["BeginDutyTime"]).ToString();//得到最小上班时间
                }
                // Only a row that already has a start time is overwritten, so a row with an empty
                // start stays empty and later shows no time.
                if (idebegintime != "" && dt.Rows[i]["BeginDutyTime"].ToString() != "")//去除日期条件搜索为null的情况
                {
                    dt.Rows[i]["BeginDutyTime"] = idebegintime;//修改为条件内第一个上班时间
                }
                dutyRows = null;//dutyRows置为null 清空之前的数据

                // Same lookup for end times, keeping the latest one; e.g. ends of 12:00 and 18:00
                // both become 18:00.
                dutyRows = dt.Select("BranchId='" + dt.Rows[i]["BranchId"].ToString().Trim() + "' and OperId='" + dt.Rows[i]["OperId"].ToString().Trim() + "' and OperDate='" + dt.Rows[i]["OperDate"].ToString().Trim() + "' and EndDutyTime>'1900-01-01'");//用于查询最大下班时间
                string endebegintime = "";//最大下班时间
                if (dutyRows.Length != 0)//有数据时才进行最大值查询
                {
                    endebegintime = dutyRows.Max(a => a["EndDutyTime"]).ToString();//得到最大下班时间
                }
                // As with the start time, an empty end time is left untouched.
                if (endebegintime != "" && dt.Rows[i]["EndDutyTime"].ToString() != "")//去除日期条件搜索为null的情况
                {
                    dt.Rows[i]["EndDutyTime"] = endebegintime;//修改为条件内最后一个下班时间
                }

                // Name, date and duty times are filled only on the first displayed row of a
                // branch/cashier/date group, so repeated rows show blank heading cells.
                if (i == 0)//第一行数据
                {
                    dr["BranchName"] = dt.Rows[i]["BranchName"];//赋值部门名称
                    dr["Operator"] = dt.Rows[i]["OperName"];//赋值姓名
                    dr["Date"] = Convert.ToDateTime(dt.Rows[i]["OperDate"]).ToString("yyyy-MM-dd");//赋值日期
                    // A value that is empty or whose text begins with 1900 is shown as an empty
                    // cell, treating that year as no time recorded.
                    dr["BeginDutyTime"] = ((dt.Rows[i]["BeginDutyTime"].ToString() == "") || (dt.Rows[i]["BeginDutyTime"].ToString().Substring(0, 4) == "1900")) ? "" : dt.Rows[i]["BeginDutyTime"];//赋值上班时间
                    dr["EndDutyTime"] = ((dt.Rows[i]["EndDutyTime"].ToString() == "") || (dt.Rows[i]["EndDutyTime"].ToString().Substring(0, 4) == "1900")) ? "" : dt.Rows[i]["EndDutyTime"];//赋值下班时间
                }
                else if ((dt.Rows[i]["BranchId"].ToString().Trim() + "\t" + dt.Rows[i]["OperId"].ToString().Trim() + "\t" + dt.Rows[i]["OperDate"].ToString().Trim()) != shownGroup)//上下行日期、收款人、部门不同，即是新的一组数据
                {
                    dr["BranchName"] = dt.Rows[i]["BranchName"];//赋值部门名称
                    dr["Operator"] = dt.Rows[i]["OperName"];//赋值姓名
                    dr["Date"] = Convert.ToDateTime(dt.Rows[i]["OperDate"]).ToString("yyyy-MM-dd");//赋值日期
                    dr["BeginDutyTime"] = ((dt.Rows[i]["BeginDutyTime"].ToString() == "") || (dt.Rows[i]["BeginDutyTime"].ToString().Substring(0, 4) == "1900")) ? "" : dt.Rows[i]["BeginDutyTime"];//赋值上班时间
                    dr["EndDutyTime"] = ((dt.Rows[i]["EndDutyTime"].ToString() == "") || (dt.Rows[i]["EndDutyTime"].ToString().Substring(0, 4) == "1900")) ? "" : dt.Rows[i]["EndDutyTime"];//赋值下班时间
                }
                // DateHidden keeps the raw operation date for the flag, save flag and memo
                // lookups. Unlike the displayed Date, it is set on every row.
                dr["DateHidden"] = dt.Rows[i]["OperDate"];//日期
                dr["BranchId"] = dt.Rows[i]["BranchId"];//部门编码
                dr["OperId"] = dt.Rows[i]["OperId"];//收款人编码
                // Codes are trimmed here because they are passed as lookup keys to GetFlag,
                // GetSaveFlag and GetMemo below.
                dr["PayWayId"] = dt.Rows[i]["PayWayId"].ToString().Trim();//付款方式编码
                dr["CoinId"] = dt.Rows[i]["CoinId"].ToString().Trim();//币种编码
                
                
                dr["PayWay"] = dt.Rows[i]["PayWay"];//付款方式
                dr["Coin"] = dt.Rows[i]["CoinName"];//币种（业务当中称为币种实为付款细项）
                // PayAmt on the grid comes from the source SalePayAmt; the source PayAmt column is
                // used only as the default actual amount further down.
                dr["PayAmt"]=dt.Rows[i]["SalePayAmt"];//销售金额
                dr["DepositAmt"]=dt.Rows[i]["czAmt"];//充值金额
                dr["NonBusinessAmt"]=dt.Rows[i]["NonBusinessAmt"];//非营业收入

                //计算应收金额
                double NonBusinessAmt = Convert.ToDouble(dr["NonBusinessAmt"].ToString());
                double PayAmt = Convert.ToDouble(dr["PayAmt"].ToString());
                double DepositAmt = Convert.ToDouble(dr["DepositAmt"].ToString());
                // The due amount is sale plus deposit plus non-business, scaled to cents and
                // passed through Convert.ToInt64, which rounds to the nearest integer with
                // midpoints going to even, then divided by 100. Example: 100.5 + 20 + 0.25 gives
                // 12075 cents, stored as "120.75".
                double DueAmt = BaseUtil.VarToFloat(Convert.ToInt64((PayAmt + DepositAmt + NonBusinessAmt) * 100)) / 100;
                dr["DueAmt"] = DueAmt.ToString("f2");//赋值应收金额

                //判断实收金额、实收数量是否做过编辑
                dr["FactAmt"] = 0;
                dr["FactCardCount"] = 0;
                // The flag is compared with "0" and "1" below. "0" shows the row as unreconciled,
                // and any other value shows it as reconciled.
                string isedit = EntityBiz<RetailBiz, RetailM>.Proxy.GetFlag(dr["BranchId"].ToString().Trim(), dr["OperId"].ToString().Trim(), dr["DateHidden"].ToString().Trim(), dr["PayWayId"].ToString().Trim(), dr["CoinId"].ToString().Trim());

                //当加载的值找不到如何存储，确定是否做过距本部门付款之前的操作，或者此次日结为保存日结，则代表加载不到实收值时，以非0条件为基础
                string temp = EntityBiz<RetailBiz, RetailM>.Proxy.GetSaveFlag(dr["BranchId"].ToString().Trim(), dr["OperId"].ToString().Trim(), dr["DateHidden"].ToString().Trim(), dr["PayWayId"].ToString().Trim(), dr["CoinId"].ToString().Trim());

                // A stored actual amount is used when it is non-zero or when either flag is "1";
                // otherwise the source PayAmt is the default. Example: an unsaved row with FactAmt
                // 0 and PayAmt 118.75 shows 118.75.
                if (Convert.ToDecimal(dt.Rows[i]["FactAmt"]) != 0 || isedit == "1" || temp == "1")//之前保存过则以保存的数据为基础
                {
                    dr["FactAmt"] = dt.Rows[i]["FactAmt"];//赋值实收金额
                }
                else//如果之前未做过保存，则以付款金额代替
                {
                    dr["FactAmt"] = dt.Rows[i]["PayAmt"];//赋值实收金额
                }
                // The card count follows the same rule and defaults to the source CardCount.
                if (Convert.ToDecimal(dt.Rows[i]["FactCardCount"]) != 0 || isedit == "1" || temp == "1")//之前保存过则以保存的数据为基础
                {
                    dr["FactCardCount"] = dt.Rows[i]["FactCardCount"];//赋值实收张数
                }
                else//如果之前未做过保存，则以卡张数代替
                {
                    dr["FactCardCount"] = dt.Rows[i]["CardCount"];//赋值实收张数
                }
                //计算差异金额
                double FactAmt = Convert.ToDouble(dr["FactAmt"].ToString());
                // The difference is actual minus due, rounded to cents the same way; e.g. an
                // actual of 118.75 against a due of 120.75 stores "-2.00".
                double DiffAmt = BaseUtil.VarToFloat((Convert.ToInt64((FactAmt - DueAmt) * 100))) / 100;
                dr["DiffAmt"] = DiffAmt.ToString("f2");//赋值差异金额

                dr["CheckAccountFlag"] = ((isedit == "0") ? "未对账" : "已对账");//赋值对账状态
                // The memo is looked up by the same five keys as the two flags: branch, cashier,
                // date, payment way and detail item.
                dr["Memo"] = EntityBiz<RetailBiz, RetailM>.Proxy.GetMemo(dr["BranchId"].ToString().Trim(), dr["OperId"].ToString().Trim(), dr["DateHidden"].ToString().Trim(), dr["PayWayId"].ToString().Trim(), dr["CoinId"].ToString().Trim());//赋值备注
                dr["ControlInfo"] = ((isedit == "0") ? "deno" : "deok");//赋值数据行区分
                

                //判断是否关闭或销售数据    上下班时间均存在时才能（上下班时间是在关闭时存入的，若不对其判断，则销售流水链接将失效）
                if (dr["BeginDutyTime"].ToString()!=""&&dr["EndDutyTime"].ToString()!="")
                {
                    //关闭和销售行的流水链接置空
                    dr["SaleFlowUrl"] = "";
                    // Both link columns are cleared together. The condition holds only on a
                    // group's heading row, since duty times are filled only there, and other rows
                    // leave the links unset.
                    dr["PayFlowUrl"] = "";
                }
                //判断是否保存的成功的数据
                if (BaseUtil.VarToStr(obj.BalanceFlag) == "1")
                {
                    // BalanceFlag "1" keeps only rows whose flag is "0", "0" keeps only rows whose
                    // flag is "1", and any other value, including empty, keeps every row.
                    if (isedit == "0")//0是没做过的数据
                    {
                        dtModel.Rows.Add(dr);
                    }
                    else
                    {
                        // An excluded row sets rowExcluded = 1, which skips only the totals, so the
                        // pending subtotal is still written out when its group ends.
                        if (i == dt.Rows.Count - 1)
                        {
                            rowExcluded = 1;
                        }
                        else
                        {
                            rowExcluded = 1;
                        }
                    }
                }
                else if (BaseUtil.VarToStr(obj.BalanceFlag) == "0")
                {
                    if (isedit == "1")
                    {
                        dtModel.Rows.Add(dr);
                    }
                    else
                    {
                        if (i == dt.Rows.Count - 1)
                        {
                            rowExcluded = 1;
                        }
                        else
                        {
                            rowExcluded = 1;
                        }
                    }
                }
                else
                {
                    // With no recognised BalanceFlag, every row is shown and counts toward the
                    // subtotals and totals.
                    dtModel.Rows.Add(dr);//日结数据添加至结果集
                }
                if (rowExcluded == 0)
                {
                    // shownGroup moves only on kept rows, so if a group's first row is dropped,
                    // the next kept row of that group still gets the heading cells.
                    shownGroup = dt.Rows[i]["BranchId"].ToString().Trim() + "\t" + dt.Rows[i]["OperId"].ToString().Trim() + "\t" + dt.Rows[i]["OperDate"].ToString().Trim();
                }
                #endregion

                #region 合计行数据累加
                // The keys are read from the source row and trimmed, so totals match on text
                // regardless of padding.
                string branchid=dt.Rows[i]["BranchId"].ToString().Trim();
                string operotor=dt.Rows[i]["OperId"].ToString().Trim();
                string type=dt.Rows[i]["PayWay"].ToString().Trim();
                string payway=dt.Rows[i]["PayWayId"].ToString().Trim();
                string coin=dt.Rows[i]["CoinName"].ToString().Trim();
                string coinid=dt.Rows[i]["CoinId"].ToString().Trim();


                //定义合计数的存储变量
                decimal paysum=Convert.ToDecimal(dr["PayAmt"]);
                decimal depositsum=Convert.ToDecimal(dr["DepositAmt"]);
                decimal nonbusinesssum=Convert.ToDecimal(dr["NonBusinessAmt"]);
                // Due and difference are parsed from their "f2" text, so subtotals and totals add
                // values already rounded to cents.
                decimal duesum=Convert.ToDecimal(dr["DueAmt"]);
                decimal factsum=Convert.ToDecimal(dr["FactAmt"]);
                // The card count is parsed as an integer and widened to decimal so it can be added
                // alongside the other sums.
                decimal cardsum=Convert.ToInt32(dr["FactCardCount"]);
                decimal diffamt=Convert.ToDecimal(dr["DiffAmt"]);

                // Rows that passed the BalanceFlag filter go into the running subtotal, and the
                // last row also reaches here when excluded, so rowExcluded guards that case.
                if (rowExcluded == 0)
                {
                    bool foundSubtotalRow = false;
                    //处理小计行
                    if (dtSum2.Rows.Count != 0)
                    {
                        // Each kept row adds its sale, deposit, non-business, due, actual, card
                        // and difference figures into the pending subtotal; Convert parses the
                        // text left by earlier additions.
                        for (int j = 0; j < dtSum2.Rows.Count; j++)
                        {
                            //累加到已有的小计行
                            foundSubtotalRow = true;
                            dtSum2.Rows[j]["SubPayAmt"] = Convert.ToDecimal(dtSum2.Rows[j]["SubPayAmt"]) + paysum;//小计销售金额
                            dtSum2.Rows[j]["SubDepositAmt"] = Convert.ToDecimal(dtSum2.Rows[j]["SubDepositAmt"]) + depositsum;//小计充值金额
                            dtSum2.Rows[j]["SubNonBusinessAmt"] = Convert.ToDecimal(dtSum2.Rows[j]["SubNonBusinessAmt"]) + nonbusinesssum;//小计非营业收入
                            dtSum2.Rows[j]["SubDueAmt"] = Convert.ToDecimal(dtSum2.Rows[j]["SubDueAmt"]) + duesum;//小计应收金额
                            dtSum2.Rows[j]["SubFactAmt"] = Convert.ToDecimal(dtSum2.Rows[j]["SubFactAmt"]) + factsum;//小计实收金额
                            dtSum2.Rows[j]["SubFactCardCount"] = Convert.ToInt32(dtSum2.Rows[j]["SubFactCardCount"]) + cardsum;//小计实收张数
                            dtSum2.Rows[j]["SubDiffAmt"] = Convert.ToDecimal(dtSum2.Rows[j]["SubDiffAmt"]) + diffamt;//小计差异金额
                        }
                        if (foundSubtotalRow == false)//没有小计行时，增加小计行
                        {
                            DataRow subtotalRow = dtSum2.NewRow();
                            subtotalRow["BranchId"] = branchid;//部门编码
                            subtotalRow["OperId"] = operotor;//收款人编码
                            subtotalRow["SubPayAmt"] = paysum;//小计销售金额
                            subtotalRow["SubDepositAmt"] = depositsum;//小计充值金额
                            subtotalRow["SubNonBusinessAmt"] = nonbusinesssum;//小计非营业收入
                            subtotalRow["SubDueAmt"] = duesum;//小计应收金额
                            subtotalRow["SubFactAmt"] = factsum;//小计实收金额
                            subtotalRow["SubFactCardCount"] = cardsum;//小计实收张数
                            subtotalRow["SubDiffAmt"] = diffamt;//小计差异金额
                            dtSum2.Rows.Add(subtotalRow);
                        }
                    }
                    else//表中无数据，初始化小计数据
                    {
                        // The first kept row after a flush starts a new subtotal carrying its own
                        // branch and cashier codes.
                        DataRow subtotalRow = dtSum2.NewRow();
                        subtotalRow["BranchId"] = branchid;//部门编码
                        subtotalRow["OperId"] = operotor;//收款人编码
                        subtotalRow["SubPayAmt"] = paysum;//小计销售金额
                        subtotalRow["SubDepositAmt"] = depositsum;//小计充值金额
                        subtotalRow["SubNonBusinessAmt"] = nonbusinesssum;//小计非营业收入
                        subtotalRow["SubDueAmt"] = duesum;//小计应收金额
                        subtotalRow["SubFactAmt"] = factsum;//小计实收金额
                        subtotalRow["SubFactCardCount"] = cardsum;//小计实收张数
                        subtotalRow["SubDiffAmt"] = diffamt;//小计差异金额
                        dtSum2.Rows.Add(subtotalRow);
                    }


                }//if(rowExcluded==0) 去除了最后一行被过滤的数据


                if (rowExcluded == 0)
                {
                    bool foundTotalRow = false;
                    //处理付款方式的合计行
                    if (dtSum.Rows.Count != 0)
                    {
                        for (int j = 0; j < dtSum.Rows.Count; j++)
                        {
                            //有相同数据时
                            if (dtSum.Rows[j]["Type"].ToString().Trim() == type && dtSum.Rows[j]["Coin"].ToString().Trim() == coin)
                            {
                                foundTotalRow = true;
                                dtSum.Rows[j]["SumPayAmt"] = Convert.ToDecimal(dtSum.Rows[j]["SumPayAmt"]) + paysum;//合计销售金额
                                dtSum.Rows[j]["SumDepositAmt"] = Convert.ToDecimal(dtSum.Rows[j]["SumDepositAmt"]) + depositsum;//合计充值金额
                                dtSum.Rows[j]["SumNonBusinessAmt"] = Convert.ToDecimal(dtSum.Rows[j]["SumNonBusinessAmt"]) + nonbusinesssum;//合计非营业收入
                                dtSum.Rows[j]["SumDueAmt"] = Convert.ToDecimal(dtSum.Rows[j]["SumDueAmt"]) + duesum;//合计应收金额
                                dtSum.Rows[j]["SumFactAmt"] = Convert.ToDecimal(dtSum.Rows[j]["SumFactAmt"]) + factsum;//合计实收金额
                                dtSum.Rows[j]["SumFactCardCount"] = Convert.ToInt32(dtSum.Rows[j]["SumFactCardCount"]) + cardsum;//合计实收张数
                                dtSum.Rows[j]["SumDiffAmt"] = Convert.ToDecimal(dtSum.Rows[j]["SumDiffAmt"]) + diffamt;//合计差异金额
                            }
                        }
                        if (foundTotalRow == false)//表中无相同数据时，添加付款方式合计行
                        {
                            // A pair not yet in the table gets its own total row, so total rows
                            // appear in the order their pairs first occur among kept rows.
                            DataRow totalRow = dtSum.NewRow();//传入合计行数据
                            totalRow["BranchId"] = branchid;//部门编码
                            totalRow["OperId"] = operotor;//收款人编码
                            totalRow["Type"] = type;//付款方式
                            totalRow["Coin"] = coin;//币种
                            totalRow["PayWayId"] = payway;//付款方式编码
                            totalRow["CoinId"] = coinid;//币种编码
                            totalRow["SumPayAmt"] = paysum;//合计销售金额
                            totalRow["SumDepositAmt"] = depositsum;//合计充值金额
                            totalRow["SumNonBusinessAmt"] = nonbusinesssum;//合计非营业收入
                            totalRow["SumDueAmt"] = duesum;//合计应收金额
                            totalRow["SumFactAmt"] = factsum;//合计实收金额
                            totalRow["SumFactCardCount"] = cardsum;//合计实收张数
                            totalRow["SumDiffAmt"] = diffamt;//合计差异金额
                            dtSum.Rows.Add(totalRow);//添加合计行数据
                        }
                    }
                    else//表中无数据时，添加合计行
                    {
                        // The first kept row of the whole run starts the total table.
                        DataRow totalRow = dtSum.NewRow();//传入合计行数据
                        totalRow["BranchId"] = branchid;//部门编码
                        totalRow["OperId"] = operotor;//收款人编码
                        totalRow["Type"] = type;//付款方式
                        totalRow["Coin"] = coin;//币种
                        totalRow["PayWayId"] = payway;//付款方式编码
                        totalRow["CoinId"] = coinid;//币种编码
                        totalRow["SumPayAmt"] = paysum;//合计销售金额
                        totalRow["SumDepositAmt"] = depositsum;//合计充值金额
                        totalRow["SumNonBusinessAmt"] = nonbusinesssum;//合计非营业收入
                        totalRow["SumDueAmt"] = duesum;//合计应收金额
                        totalRow["SumFactAmt"] = factsum;//合计实收金额
                        totalRow["SumFactCardCount"] = cardsum;//合计实收张数
                        totalRow["SumDiffAmt"] = diffamt;//合计差异金额
                        dtSum.Rows.Add(totalRow);//添加合计行数据
                    }
                }
                #endregion

                #region 小计行附加
                //处理小计行并附加
                if (i == dt.Rows.Count - 1)
                {
                    //最后一行增加小计行
                    for (int j = 0; j < dtSum2.Rows.Count; j++)
                    {
                        // After the last source row, the pending subtotal is written out whether
                        // or not that row was kept. If every row of the final group was dropped,
                        // the subtotal table is empty and nothing is added.
                        DataRow dr2 = dtModel.NewRow();
                        if (j==0)
                        {
                            // Only the first subtotal row of a group is labelled in the
                            // SaleFlowUrl column and counted in subtotalCount.
                            subtotalCount++;//小计组数累加
                            dr2["SaleFlowUrl"] = "小计";
                        }
                        dr2["BranchId"] = dtSum2.Rows[j]["BranchId"];//部门编码
                        dr2["OperId"] = dtSum2.Rows[j]["OperId"];//收款人编码
                        dr2["PayWay"] = dtSum2.Rows[j]["Type"];//付款方式
                        dr2["Coin"] = dtSum2.Rows[j]["Coin"];//币种
                        dr2["PayWayId"] = dtSum2.Rows[j]["PayWayId"];//付款方式编码
                        dr2["CoinId"] = dtSum2.Rows[j]["CoinId"];//币种编码
                        dr2["PayAmt"] = dtSum2.Rows[j]["SubPayAmt"];//小计销售金额
                        dr2["DepositAmt"] = dtSum2.Rows[j]["SubDepositAmt"];//小计充值金额
                        dr2["NonBusinessAmt"] = dtSum2.Rows[j]["SubNonBusinessAmt"];//小计非营业收入
                        dr2["DueAmt"] = dtSum2.Rows[j]["SubDueAmt"];//小计应收金额
                        dr2["FactAmt"] = dtSum2.Rows[j]["SubFactAmt"];//小计实收金额
                        dr2["FactCardCount"] = dtSum2.Rows[j]["SubFactCardCount"];//小计实收张数
                        dr2["DiffAmt"] = dtSum2.Rows[j]["SubDiffAmt"];//小计差异金额
                        dr2["ControlInfo"] = "sum";//合计行标记符
                        dtModel.Rows.Add(dr2);//小计行数据添加到结果集
                    }
                    // Clearing here lets the next group start from an empty subtotal.
                    dtSum2.Rows.Clear();//清空小计数据                
                }
                else
                {
                    //根据相邻数据是否相同判断是否是小计行末尾，动态添加
                    string tempbranchid=dt.Rows[i + 1]["BranchId"].ToString().Trim();
                    // Reading row i+1 is valid here because the last index is handled by the
                    // branch above. Subtotals break on branch or cashier only, not on date: a
                    // cashier working two consecutive dates gets two heading rows but one
                    // subtotal.
                    string tempoid=dt.Rows[i + 1]["OperId"].ToString().Trim();
                    // The break is judged on adjacent source rows, not on kept rows, so it is
                    // found even when the rows on either side were dropped.
                    if (dt.Rows[i]["BranchId"].ToString().Trim() != tempbranchid || dt.Rows[i]["OperId"].ToString().Trim() != tempoid)
                    {
                        //下一行数据与本行数据部门编号或收款人编号有所不同，则新增该部门编号或收款人的小计数据
                        for (int j = 0; j < dtSum2.Rows.Count; j++)
                        {
                            DataRow dr2 = dtModel.NewRow();
                            if (j == 0)
                            {
                                subtotalCount++;//小计组数累加
                                dr2["SaleFlowUrl"] = "小计";
                            }
                            dr2["BranchId"] = dtSum2.Rows[j]["BranchId"];//部门编码
                            dr2["OperId"] = dtSum2.Rows[j]["OperId"];//收款人编码
                            dr2["PayWay"] = dtSum2.Rows[j]["Type"];//付款方式
                            dr2["Coin"] = dtSum2.Rows[j]["Coin"];//币种
                            dr2["PayWayId"] = dtSum2.Rows[j]["PayWayId"];//付款方式编码
                            dr2["CoinId"] = dtSum2.Rows[j]["CoinId"];//币种编码
                            dr2["PayAmt"] = dtSum2.Rows[j]["SubPayAmt"];//小计销售金额
                            dr2["DepositAmt"] = dtSum2.Rows[j]["SubDepositAmt"];//小计充值金额
                            dr2["NonBusinessAmt"] = dtSum2.Rows[j]["SubNonBusinessAmt"];//小计非营业收入
                            dr2["DueAmt"] = dtSum2.Rows[j]["SubDueAmt"];//小计应收金额
                            dr2["FactAmt"] = dtSum2.Rows[j]["SubFactAmt"];//小计实收金额
                            dr2["FactCardCount"] = dtSum2.Rows[j]["SubFactCardCount"];//小计实收张数
                            dr2["DiffAmt"] = dtSum2.Rows[j]["SubDiffAmt"];//小计差异金额
                            dr2["ControlInfo"] = "sum";//合计行标记符
                            dtModel.Rows.Add(dr2);//小计行数据添加到结果集
                        }
                        dtSum2.Rows.Clear();//清空小计数据
                    }
                }
                #endregion
            }

            //所有小计行增加完毕后，添加合计行
            for (int i = 0; i < dtSum.Rows.Count; i++)
            {
                //增加合计行
                DataRow dr = dtModel.NewRow();
                // Total rows follow all subtotal rows, and only the first of them is labelled.
                // Branch and cashier columns stay empty on total rows because they are not copied
                // from dtSum.
                if (i == 0)
                {
                    dr["SaleFlowUrl"] = "合计";
                }
                dr["PayWay"] = dtSum.Rows[i]["Type"];//付款方式
                dr["Coin"] = dtSum.Rows[i]["Coin"];//币种
                dr["PayWayId"] = dtSum.Rows[i]["PayWayId"];//付款方式编码
                dr["CoinId"] = dtSum.Rows[i]["CoinId"];//币种编码
                dr["PayAmt"] = dtSum.Rows[i]["SumPayAmt"];//合计销售金额
                dr["DepositAmt"] = dtSum.Rows[i]["SumDepositAmt"];//合计充值金额
                dr["NonBusinessAmt"] = dtSum.Rows[i]["SumNonBusinessAmt"];//合计非营业收入
                dr["DueAmt"] = dtSum.Rows[i]["SumDueAmt"];//合计应收金额
                dr["FactAmt"] = dtSum.Rows[i]["SumFactAmt"];//合计实收金额
                dr["FactCardCount"] = dtSum.Rows[i]["SumFactCardCount"];//合计实收张数
                dr["DiffAmt"] = dtSum.Rows[i]["SumDiffAmt"];//合计差异金额
                dr["ControlInfo"] = "sum";//合计行标记符
                dtModel.Rows.Add(dr);
            }
            // The returned table mixes data, subtotal and total rows in display order, told apart
            // by ControlInfo.
            return dtModel;
        }
    }
}
