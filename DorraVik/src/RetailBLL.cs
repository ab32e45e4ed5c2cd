/*
 * Business-layer wrapper for retail sales slips, their payment entries, online-payment records and
 * shift summaries, built on RetailDao. Nearly every method creates a new RetailDao for that one
 * call and returns its result unchanged. The class has no fields, so it keeps no state and its
 * methods may be called in any order. GetCashierDaysum is the exception: it has the DAO fill
 * several tables by ref, then merges them into a single-row table of totals, choosing columns by
 * fragments of their names and filtering rows by OperId. GetLastDutyTime adds a fallback date when
 * no shift has been recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using JalnoVo;
using MiraRen;
using Quanerel.Core;

namespace DorraVik
{
    public class RetailBLL
    {

        /// <summary>
        /// 更新Transflag为-1
        /// </summary>
        /// <param name="SheetId"></param>
        public void UpdateTransFlag(string SheetId)
        {
            new RetailDao().UpdateTransFlag(SheetId);
        }

        /// <summary>
        /// 获取对应的网点id
        /// </summary>
        /// <returns></returns>
        public string GetRetailBranchId()
        {
            return new RetailDao().GetRetailBranchId();
        }

        public DataTable GetSheetTable(string SheetId, string OperId, string SellWay, String BeginDate, String EndDate, String BranchId)
        {
            // All six filter strings go to the DAO untouched; no date parsing, trimming or
            // defaulting happens at this layer, so blank or malformed values reach the query layer
            // exactly as given.
            RetailDao dao = new RetailDao();
            return dao.GetSheetTable(SheetId, OperId, SellWay, BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 根据小票单号查询小票实体
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public DataTable GetRetailItemTableBySheet(String SheetId)
        {
            RetailDao dao = new RetailDao();
            return dao.GetRetailItemTableBySheet(SheetId);
        }

        /// <summary>
        /// 根据上传单据编号查询相关产品明细
        /// </summary>
        /// <param name="EvtatixId"></param>
        /// <returns></returns>
        public DataTable GetEvtatixRetailItemTableByEvtatixId(String EvtatixId)
        {
            RetailDao dao = new RetailDao();
            return dao.GetEvtatixRetailItemTableByEvtatixId(EvtatixId);
        }

        /// <summary>
        /// 根据小票单号查询小票支付方式实体
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public DataTable GetRetailTableBySheet(String SheetId)
        {
            RetailDao dao = new RetailDao();
            return dao.GetRetailTableBySheet(SheetId);
        }

        /// <summary>
        /// 根据小票单号查询小票卡券分摊
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        public DataTable GetVRTableBySheet(String SheetId)
        {
            RetailDao dao = new RetailDao();
            return dao.GetVRTableBySheet(SheetId);
        }


        /// <summary>
        /// 获取销售小票支付方式(多支付方式)
        /// </summary>
        /// <param name="where">过滤条件</param>
        /// <returns></returns>
        public DataTable GetRetailPayList(string where)
        {
            RetailDao dao = new RetailDao();
            return dao.GetRetailPayList(where);
        }

        /// <summary>
        /// 获取销售小票支付方式(多支付方式)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<RetailPay> GetRetailPayListById(string id)
        {
            RetailDao dao = new RetailDao();
            return dao.GetRetailPayListById(id);
        }

        /// <summary>
        /// 获取退货小票支付方式(多支付方式)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<RetailPay> GetTkRetailPayListById(string id)
        {
            RetailDao dao = new RetailDao();
            return dao.GetTkRetailPayListById(id);
        }
        /// <summary>
        /// 通过小票号、支付形式获取小票分录（银联||支付宝||微信》
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="PayType"></param>
        /// <returns></returns>
        public List<ZFBRetailEntry> GetZFBRetailEntry(string SheetId, string PayType)
        {
            RetailDao dao = new RetailDao();
            return dao.GetZFBRetailEntry(SheetId, PayType);
        }

        /// <summary>
        /// 获取销售小票统计（包含交班的统计）
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetSaleSum(string OperId, string BeginDate, string EndDate, string BranchId,string ColumnName)
        {
            RetailDao dao = new RetailDao();
            return dao.GetSaleSum(OperId, BeginDate, EndDate, BranchId,ColumnName);
        }

        /// <summary>
        /// 获取销售小票统计（包含交班的统计
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetSaleSumByAssistant(string OperId, string BeginDate, string EndDate, string BranchId, string ColumnName)
        {
            RetailDao dao = new RetailDao();
            return dao.GetSaleSumByAssistant(OperId, BeginDate, EndDate, BranchId, ColumnName);
        }

        /// <summary>
        /// 获取营业员交班统计
        /// </summary>
        /// <param name="OperId">营业员Id</param>
        /// <param name="Date">交班时间</param>
        /// <param name="BranchId">门店Id</param>
        /// <param name="dtpayment">付款方式显示列</param>
        /// <param name="posStorageId">posID绑定的库存地点</param>
        /// <returns>交班统计</returns>
        public DataTable GetCashierDaysum(string OperId, string Date, string BranchId, DataTable dtpayment,string posStorageId)
        {
            //交班逻辑2.0 付款方式的统计从新定义
            RetailDao dao = new RetailDao();
            // The seven result tables are all replaced by the ref parameters of
            // dao.GetCashierDaysum; these initial instances only satisfy definite assignment and
            // are never read.
            DataTable dt = new DataTable();//零售付款方式统计
            DataTable dt1 = new DataTable();//积分储值统计
            DataTable dtreturnDeposit1 = new DataTable();//预存款消费，取款统计
            DataTable dtReturnPay = new DataTable();//退货，付款统计（预存款付款取款的判断取简占平的数据）
            DataTable dtWithDrawals = new DataTable();//提币统计 
            DataTable dyEntry = new DataTable();//代用券统计
            DataTable dtexpenditure = new DataTable();//支出统计
            // OperId is not passed to the DAO. Each summation below filters the returned rows by
            // their own OperId column, so every table summed that way needs that column whenever
            // it has rows.
            dao.GetCashierDaysum(Date, BranchId, dtpayment, ref dt, ref dt1, ref dtreturnDeposit1, ref dtWithDrawals, ref dyEntry, ref dtexpenditure);
            // dtcashier starts with no columns. Each block below adds a column and at once sets
            // its cell on the detached row dr, so the result's column set depends on what the DAO
            // returned. New DataColumns default to the string type, so the numeric sums are stored
            // as text.
            DataTable dtcashier = new DataTable();
            DataRow dr = dtcashier.NewRow();
            
            // An empty OperId adds no CashierId column, and the filters below then accept every
            // row, giving all cashiers combined. A null OperId also adds no column, but it matches
            // no row, because the filters treat only "" as "all".
            if (!string.IsNullOrEmpty(OperId))
            {
                dtcashier.Columns.Add(new DataColumn() { ColumnName = "CashierId" });
                dr["CashierId"] = OperId;
            }

            // PaidVipSum is fixed at "0.00" rather than computed from any table.
            dtcashier.Columns.Add(new DataColumn() { ColumnName = "PaidVipSum" });//销售付款
            dr["PaidVipSum"] = "0.00";//销售付款

            // Each voucher row becomes one column, named by its wmCode and holding its
            // shopReceiptAmount as text. These values are copied as given: they are not summed and
            // not filtered by OperId. Rows with an empty code are skipped.
            if (dyEntry != null)//代用券表字段
            {
                if (dyEntry.Rows.Count > 0)
                {
                    for (int i = 0; i < dyEntry.Rows.Count; i++)
                    {
                        DataRow ele = dyEntry.Rows[i];
                        string terminalPayFinanceCode = BaseUtil.VarToStr(ele["wmCode"]);

                        if (!string.IsNullOrEmpty(terminalPayFinanceCode))
                        {
                            // Column names must stay unique within dtcashier. A repeated wmCode,
                            // or one equal to a name added later from the other tables, makes
                            // Columns.Add throw DuplicateNameException.
                            dtcashier.Columns.Add(new DataColumn() { ColumnName = terminalPayFinanceCode });
                            dr[terminalPayFinanceCode] = BaseUtil.VarToStr(ele["shopReceiptAmount"]);
                        }
                    }
                }
            }

            if (dt != null)//程序方式，对应收退货进行统计
            {
                // Only columns whose name contains "Retail" (a case-sensitive match) are carried
                // over. Other columns of dt, such as OperId, are used only for filtering.
                var columns = dt.Columns.Cast<DataColumn>().Where(a => a.ColumnName.Contains("Retail")).ToList();
                foreach (var ele in columns)
                {
                    dtcashier.Columns.Add(new DataColumn() { ColumnName = ele.ColumnName });
                    dr[ele.ColumnName] = "0.00";
                    if (dt.Rows.Count > 0)
                    {
                        dr[ele.ColumnName] = dt.AsEnumerable().Where(a => OperId == ""||a["OperId"].ToString() == OperId).Sum(a => Convert.ToDouble(a[ele.ColumnName].ToString()));
                    }
                }
            }

            if (dt1 != null)//Dt1代表会员充值
            {
                // Columns whose name contains "Vip" are summed the same way. A column named
                // VipARMB has to come from this block, because the deposit block below reads and
                // rewrites it.
                var columns = dt1.Columns.Cast<DataColumn>().Where(a => a.ColumnName.Contains("Vip")).ToList();
                foreach (var ele in columns)
                {
                    dtcashier.Columns.Add(new DataColumn() { ColumnName = ele.ColumnName });
                    dr[ele.ColumnName] = "0.00";

                    if (dt1.Rows.Count > 0)
                    {
                        dr[ele.ColumnName] = dt1.AsEnumerable().Where(a => OperId == "" || a["OperId"].ToString() == OperId).Sum(a=>
                            Convert.ToDouble(a[ele.ColumnName].ToString()));
                    }
                }
                dtcashier.Columns.Add(new DataColumn() { ColumnName = "zsAmt" });//积分储值赠送统计
                // zsAmt is summed without checking Rows.Count. An empty dt1 yields 0 and never
                // touches the column, but once dt1 has rows it must have a zsAmt column or the
                // indexer throws.
                dr["zsAmt"] = dt1.AsEnumerable().Where(a => OperId == "" || a["OperId"].ToString() == OperId).Sum(a =>
                            Convert.ToDouble(a["zsAmt"].ToString()));//积分储值赠送统计
            }

            if (dtreturnDeposit1 != null)//预付款存款与退款统计
            {
                // All three deposit columns are created with "0.00" even when dtreturnDeposit1 has
                // no rows, so they always appear whenever the table is non-null.
                dtcashier.Columns.Add(new DataColumn() { ColumnName = "DepositAmt" });//预存款消费
                dr["DepositAmt"] = "0.00";
                dtcashier.Columns.Add(new DataColumn() { ColumnName = "returnAmt" });//取款
                dr["returnAmt"] = "0.00";
                dtcashier.Columns.Add(new DataColumn() { ColumnName = "returnCountAmt" });//实际取款（扣除客户预存款到期剩余未退还部分）
                dr["returnCountAmt"] = "0.00";
                if (dtreturnDeposit1.Rows.Count > 0)
                {
                    // Each of the three totals scans the table separately, using the same cashier
                    // filter as the other blocks.
                    double usedepositAmt =dtreturnDeposit1.AsEnumerable().Where(a => OperId == "" || a["OperId"].ToString() == OperId).Sum(a =>
                            Convert.ToDouble(a["DepositAmt"].ToString()));
                    double returnAmt = dtreturnDeposit1.AsEnumerable().Where(a => OperId == "" || a["OperId"].ToString() == OperId).Sum(a =>
                            Convert.ToDouble(a["returnAmt"].ToString()));
                    double returnCountAmt = dtreturnDeposit1.AsEnumerable().Where(a => OperId == "" || a["OperId"].ToString() == OperId).Sum(a =>
                            Convert.ToDouble(a["returnCountAmt"].ToString()));
                    // The withdrawal is shown negated and is subtracted from VipARMB. For
                    // example, VipARMB 100, deposit 20, returnAmt 5 and returnCountAmt 3 give
                    // VipARMB 115 and returnAmt shown as -5.
                    dr["returnAmt"] = (returnAmt * -1);
                    dr["returnCountAmt"] = returnCountAmt;
                    // This indexer throws unless the Vip block above, which must run first, added
                    // a VipARMB column. returnCountAmt is shown but does not change VipARMB.
                    dr["VipARMB"] = Convert.ToDouble(dr["VipARMB"]) + usedepositAmt - returnAmt;
                }
            }

            if (dtWithDrawals != null)//提币统计
            {
                var columns = dtWithDrawals.Columns.Cast<DataColumn>().Where(a => a.ColumnName.Contains("GZ")).ToList();
                foreach (var ele in columns)
                {
                    dtcashier.Columns.Add(new DataColumn() { ColumnName = ele.ColumnName });
                    dr[ele.ColumnName] = "0.00";
                    if (dtWithDrawals.Rows.Count > 0)
                    {
                        dr[ele.ColumnName] = dtWithDrawals.AsEnumerable().Where(a => OperId == "" || a["OperId"].ToString() == OperId).Sum(a => BaseUtil.VarToFloat(a[ele.ColumnName].ToString()));
                    }
                }
            }

            if (dtexpenditure != null)//支出统计
            {
                // Every column of dtexpenditure is copied, with no name filter and no cashier
                // filter. Only the first row is read, so any further rows do not affect the
                // result.
                var columns = dtexpenditure.Columns.Cast<DataColumn>().ToList();
                foreach (var ele in columns)
                {
                    dtcashier.Columns.Add(new DataColumn() { ColumnName = ele.ColumnName });
                    dr[ele.ColumnName] = "0.00";
                    if (dtexpenditure.Rows.Count > 0)
                    {
                        dr[ele.ColumnName] = dtexpenditure.Rows[0][ele.ColumnName];
                    }
                }
            }
            // The row is attached only after all columns exist, so the caller always gets exactly
            // one row.
            dtcashier.Rows.Add(dr);
            return dtcashier;
        }

        /// <summary>
        /// 获取小票列表
        /// </summary>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public DataTable GetReatailList(String strWhere, String BeginDate, String EndDate, String BranchId, String OperId)
        {
            RetailDao dao = new RetailDao();
            // strWhere and the other filters are forwarded as given to RetailDao.GetRetailList.
            return dao.GetRetailList(strWhere, BeginDate, EndDate, BranchId, OperId);
        }

        public bool ExistZFBRetailEntry(string sheetId)
        {
            RetailDao dao = new RetailDao();
            return dao.ExistZFBRetailEntry(sheetId);
        }

        /// <summary>
        /// 负责扫码支付或被扫支付中支付宝、微信等分录的插入
        /// </summary>
        /// <param name="sheetId">小票号</param>
        /// <param name="OffLineTradeNo">小店编码</param>
        /// <param name="ZFBReturnInfo">线下支付返回数据</param>
        /// <param name="Amt">实际支付金额</param>
        /// <returns>=true/false</returns>
        public bool insertZFBRetailEntry(string sheetId, string OffLineTradeNo, ZFBInterFaceReturnInfo.returnPay ZFBReturnInfo, string Amt)
        {
            // Three overloads share this name. They differ in the payment data they carry: a
            // returnPay object, plain strings with optional defaults, or a returnPreCreate
            // together with a returnQuery. Each overload forwards to the matching DAO overload.
            RetailDao dao = new RetailDao();
            return dao.insertZFBRetailEntry(sheetId, OffLineTradeNo, ZFBReturnInfo, Amt);
        }

        /// <summary>
        /// 插入线上支付明细信息
        /// </summary>
        /// <param name="sheetId">小票号</param>
        /// <param name="tgqModel">Tgq对象</param>
        /// <returns></returns>
        public bool insertEVTATIXTgq(string sheetId, EvtatixTgqReault tgqModel)
        {
            RetailDao dao = new RetailDao();
            return dao.insertEVTATIXTgq(sheetId, tgqModel);
        }

        /// <summary>
        /// 线下支付通用方法
        /// 负责扫码支付中支付宝、微信等分录的插入
        /// </summary>
        /// <param name="sheetId">小票号</param>
        /// <param name="OffLineTradeNo">小店编码</param>
        /// <param name="Amt">实际支付金额</param>
        /// <param name="PayCompletedType">支付完成标识</param>
        /// <param name="OnlineTradeNo">支付宝订单号</param>
        /// <returns>=true/false</returns>
        public bool insertZFBRetailEntry(string sheetId, string OffLineTradeNo, string Amt, string PayCompletedType,
            string PayType = "2", string OnlineTradeNo = "", string EvtatixType = "微信")
        {
            RetailDao dao = new RetailDao();
            // When callers omit them, PayType defaults to "2", OnlineTradeNo to empty and
            // EvtatixType to a fixed label. The defaults are applied at the call site and
            // forwarded unchanged.
            return dao.insertZFBRetailEntry(sheetId, OffLineTradeNo, Amt, PayCompletedType, PayType, OnlineTradeNo, EvtatixType);
        }

        /// <summary>
        /// 线上退款失败流水
        /// </summary>
        /// <param name="offLineTradeNo"></param>
        /// <param name="payAmt"></param>
        /// <param name="payName"></param>
        /// <returns></returns>
        public bool InsertEvtatixRefundQuestion(string offLineTradeNo, string payAmt, string payName)
        {
            RetailDao dao = new RetailDao();
            return dao.InsertEvtatixRefundQuestion(offLineTradeNo, payAmt, payName);
        }

        /// <summary>
        /// 负责扫码支付中支付宝、微信等分录的插入
        /// </summary>
        /// <param name="sheetId">小票号</param>
        /// <param name="OffLineTradeNo">小店编码</param>
        /// <param name="ZFBReturnInfo">线下支付返回数据</param>
        /// <param name="Amt">实际支付金额</param>
        /// <param name="Query">查询接口</param>
        /// <returns>=true/false</returns>
        public bool insertZFBRetailEntry(string sheetId, string OffLineTradeNo, ZFBInterFaceReturnInfo.returnPreCreate ZFBReturnInfo, string Amt, ZFBInterFaceReturnInfo.returnQuery Query)
        {
            RetailDao dao = new RetailDao();
            return dao.insertZFBRetailEntry(sheetId, OffLineTradeNo, ZFBReturnInfo, Amt, Query);
        }




        /// <summary>
        /// 提交成功后，更新对应分录的状态=1（成功）
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="PayCompletedType"></param>
        /// <returns></returns>
        public bool UpdateZFBRetailEntry(string SheetId, string PayCompletedType, string PayType)
        {
            RetailDao dao = new RetailDao();
            return dao.UpdateZFBRetailEntry(SheetId, PayCompletedType, PayType);
        }

        /// <summary>
        /// 保存零售单
        /// </summary>
        /// <param name="retail"></param>
        /// <returns></returns>
        public bool InsertRetail(Retail retail, List<VipCashFlow> vipCashFlowList)
        {
            // The slip and its list of member cash flows are handed to the DAO together in a
            // single call.
            return new RetailDao().InsertRetail(retail, vipCashFlowList);

        }

        /// <summary>
        /// 补打小票
        /// </summary>
        /// <param name="sheetId">小票号</param>
        /// <param name="OperId"></param>
        /// <param name="sheetType"></param>
        /// <param name="startTiime"></param>
        /// <param name="endTime"></param>
        /// <param name="IsHasReturnRetail"></param>
        /// <returns></returns>
        public DataTable RePrintSheet(string sheetId, string OperId, string sheetType, string startTiime, string endTime, bool IsHasReturnRetail)
        {
            // IsHasReturnRetail and both time bounds go to the DAO unchanged; this layer adds no
            // filtering of its own.
            return new RetailDao().RePrintSheet(sheetId, OperId, sheetType, startTiime, endTime, IsHasReturnRetail);
        }

        /// <summary>
        /// 获取最新POSNo的打印小票
        /// </summary>
        /// <returns></returns>
        public DataTable GetLastPintXmlName()
        {
            return new RetailDao().GetLastPintXmlName();
        }

        /// <summary>
        /// 获取所有退货小票行
        /// </summary>
        /// <param name="RetailId"></param>
        /// <returns></returns>
        public DataTable searchReturnRetail(string RetailId)
        {
            return new RetailDao().searchReturnRetail(RetailId);
        }

        /// <summary>
        /// 判断是否日结单据没有上传
        /// </summary>
        /// <returns></returns>
        public bool IsHasNoUploadingData()
        {
            return new RetailDao().IsHasNoUploadingData();
        }


        /// <summary>
        /// 数据报表-销售统计-按销售流水页面
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public DataTable RetailStatisticRetailFlow(string BranchId, string BeginDate, string EndDate, string ItemId, string AssistantId, string OperId, string ItemClsId = "", string ColumnName = "", string ComboFlag = "", int Base_ItemCls_LevelLength = 0, string ClsLevel = "1")
        {
            // The optional defaults (ClsLevel "1", Base_ItemCls_LevelLength 0 and empty strings
            // for the rest) are applied here and forwarded unchanged.
            return new RetailDao().RetailStatisticRetailFlow(BranchId, BeginDate, EndDate, ItemId, AssistantId, OperId, ItemClsId, ColumnName, ComboFlag, Base_ItemCls_LevelLength, ClsLevel);
        }

        public DataTable CheckRetailItem(int DayNum, int TopNum)
        {
            return new RetailDao().CheckRetailItem(DayNum, TopNum);
        }

        public DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId)
        {
            return new RetailDao().GetUserClassInfo(BranchId, StorageId, DutyTime, OperId);
        }

        public List<RetailPay> searchRetailPay(string retailId)
        {
            return new RetailDao().searchRetailPay(retailId);
        }

        public Retail GetRetail(string id)
        {
            return new RetailDao().GetRetail(id);
        }


        /// <summary>
        /// 查詢最近交班日期
        /// </summary>
        /// <returns></returns>
        public string GetLastDutyTime()
        {
            string dutyTime = new RetailDao().GetLastDutyTime();

            // When BaseUtil.IsEmpty judges the stored value empty, the current local date in
            // yyyy-MM-dd form is returned instead. This lets callers get a date string even before
            // any shift has been closed.
            if (BaseUtil.IsEmpty(dutyTime))//从来没交班的时候 赋值当前时间
            {
                dutyTime = DateTime.Now.ToString("yyyy-MM-dd");
            }
            return dutyTime;

        }
        /// <summary>
        /// 获取打印条码的数据源
        /// </summary>
        /// <param name="itemIdList">需要打印的商品条码</param>
        /// <param name="branchId">打印机网点id</param>
        /// <param name="sheetId">单号</param>
        /// <returns></returns>
        public string GetBarcodePrintData(string itemIdList, string branchId, string sheetId)
        {
            return new RetailDao().GetBarcodePrintData(itemIdList, branchId, sheetId);
        }
        /// <summary>
        /// 通过小店编码查询销售小票实体（SheetID可以为空）
        /// </summary>
        /// <param name="xddid"></param>
        /// <returns>100(销售)/200(退货)实体</returns>
        public Retail GetRetailByxddid(string xddid)
        {
            return new RetailDao().GetRetailByxddid(xddid);
        }

        /// <summary>
        /// 提交失败重置值Transflag_Trans = 0
        /// </summary>
        /// <param name="sheetId"></param>
        public void ResetUploadTransFlag(String sheetId)
        {
            RetailDao dao = new RetailDao();
            dao.ResetUploadTransFlag(sheetId);
        }


        /// <summary>
        /// 换班下交班统计
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="DutyTime">交班时间</param>
        /// <param name="OperId">交班人</param>
        /// <param name="IsDaySum">是否日结</param>
        /// <returns></returns>
        public DataTable GetCashierDaysumDate(string BranchId, string DutyTime, string OperId, bool IsDaySum = false)
        {
            // IsDaySum defaults to false, so callers that omit it request the shift figures rather
            // than the day-end figures.
            return new RetailDao().GetCashierDaysumDate(BranchId, DutyTime, OperId, IsDaySum);

        }


        /// <summary>
        /// 从数据库获取销售小票单数
        /// </summary>
        /// <returns></returns>
        public int GetSalesCount()
        {
            return new RetailDao().GetSalesCount();
        }

        /// <summary>
        /// 更新小票明细行中促销信息
        /// </summary>
        /// <param name="retailEntry">销售小票明细行</param>
        public void UpdateRetailEntryPromotion(List<RetailEntry> retailEntry)
        {
            new RetailDao().UpdateRetailEntryPromotion(retailEntry);
        }

    }
}
