/*
 * Settlement queries on customer sheet status: the approved advance receipt of a sales order, the
 * open amount of a sheet plus its advance receipt, a customer's unused prepayment, and execution
 * of a settle statement built by the caller.
 */
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Account
{
    public partial class CustSheetStatusDao
    {
        /// <summary>
        /// 销售订单上已审核的预收单号
        /// </summary>
        public string GetCYId(string orderId)
        {
            // top 1 with order by ApproveDate desc picks the most recently approved receipt when
            // an order has several.
            return BaseUtil.VarToStr(Context.GetScalar(
                "select top 1 Id from CustAdvReceipt where VoucherId = @VoucherId and ApproveFlag = '1' order by ApproveDate desc",
                new SqlParameter("@VoucherId", orderId ?? "")));
        }

        /// <summary>
        /// 单据(销售单与其订单的预收单)的未结金额合计; 预收为负
        /// </summary>
        public double GetUnpaidOf(string sheetId, string advReceiptId)
        {
            // Both ids are summed in one query. For example, a sheet of 100 with 30 paid and an
            // advance of -50 with 0 paid gives 70 - 50 = 20.
            return BaseUtil.VarToFloat(Context.GetScalar(
                "select sum(SheetAmt - PaidAmt) from CustSheetStatus where SheetId in (@SheetId, @AdvId)",
                new SqlParameter("@SheetId", sheetId ?? ""), new SqlParameter("@AdvId", advReceiptId ?? "")));
        }

        /// <summary>
        /// 客户尚未用完的预收款
        /// </summary>
        public IDataReader GetCustomerPreDepositAmt(string customerId)
        {
            // abs on both amounts counts a receipt's remaining balance as positive, whatever sign
            // it is stored with; PayStatus '2' rows are left out.
            return Context.GetRecordReader(
                "select sum(abs(SheetAmt) - abs(PaidAmt)) PreDepositAmt from CustSheetStatus where CustomerId = @CustomerId and SheetType = 'CY' and PayStatus <> '2'",
                new SqlParameter("@CustomerId", customerId ?? ""));
        }

        /// <summary>
        /// 执行调用方拼好的结算单语句
        /// </summary>
        public int ExecuteSettleSql(string sql)
        {
            return Context.Execute(sql);
        }
    }
}
