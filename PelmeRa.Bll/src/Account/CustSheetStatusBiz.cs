/*
 * Customer sheet-status logic built on CustSheetStatusDao. It looks up the advance receipt of a
 * sales order, the outstanding amount of a sale and a customer's deposits, and it executes a
 * settlement statement built by the caller.
 */
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Account;
using PelmeRa.Model.Account;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 客户单据结算状态 业务逻辑
    /// </summary>
    public partial class CustSheetStatusBiz : EntityBiz<CustSheetStatusBiz, CustSheetStatus>
    {
        /// <summary>
        /// 销售订单的预收单号, 无则空串
        /// </summary>
        public virtual string GetCYId(string orderId)
        {
            return Get<CustSheetStatusDao>().GetCYId(orderId);
        }

        /// <summary>
        /// 销售单扣去其订单预收款后尚需结算的金额
        /// </summary>
        public virtual double GetSales(string sheetId, string orderId)
        {
            CustSheetStatusDao dao = Get<CustSheetStatusDao>();
            // The order's advance receipt id is looked up first and passed with sheetId to
            // GetUnpaidOf, so the unpaid amount is measured against that receipt.
            return dao.GetUnpaidOf(sheetId, dao.GetCYId(orderId));
        }

        /// <summary>
        /// 客户尚未用完的预收款(PreDepositAmt)
        /// </summary>
        public virtual DataTable GetCustomerPreDepositAmt(string customerId)
        {
            return DbUtil.ConvertTable(Get<CustSheetStatusDao>().GetCustomerPreDepositAmt(customerId));
        }

        /// <summary>
        /// 在一个事务中生成并审核结算单(语句由调用方拼成), 成功为真
        /// </summary>
        [Transaction]
        public virtual bool InsertCustSettle(string settleSql)
        {
            // Success means the statement reported at least one affected row; zero rows gives
            // false.
            return Get<CustSheetStatusDao>().ExecuteSettleSql(settleSql) > 0;
        }
    }
}
