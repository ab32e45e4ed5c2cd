/*
 * Runs sales-ticket queries and updates: item quantities, default and online payment ways, print
 * counting, whether a ticket is referenced by later documents, and approval data for several
 * tickets. Each method sends one statement through Context. It returns a scalar converted by
 * BaseUtil, the Execute result, or a reader. GetPayWay and GetSalesTicketApproveInfo place
 * caller-built text directly into their statements, so those arguments must already be valid SQL
 * fragments.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Sale
{
    /// <summary>
    /// 销售单数据服务类
    /// </summary>
    public class SalesTicketDao : BaseDao
    {
        public double getOrderQty(string SheetId,string ItemId)
        {
            // GetScalar takes the first row's ActualQty, so if an item appears on several lines of
            // the sheet only one line's quantity is returned.
            string sql = "select ActualQty from SalesTicketEntry where SheetId=@SheetId and ItemId=@ItemId ";
            return BaseUtil.VarToFloat(Context.GetScalar(sql, new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? string.Empty), new SqlParameter("@ItemId", ItemId ?? string.Empty) }));
        }

        /// <summary>
        /// 获取支付方式参照数据
        /// </summary>
        /// <returns></returns>
        public string getPayWay()
        {
            // The default payment way is the first Payment with Flag 1 or 2, ordered by orderNum.
            string sql = " select top 1 Id from Payment where Flag in('1','2') order By orderNum ";
            return BaseUtil.VarToStr(Context.GetScalar(sql, null)); 
        }

        /// <summary>
        /// 获取支付方式明细
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        public IDataReader GetPayWay(string where = "1=1")
        {
            // The where text is inserted verbatim; the default "1=1" lists every payment way.
            string sql = " select RTRIM(a.Id) as Id,RTRIM(a.Name) as Name from Payment a where " + where + " order By a.orderNum ";
            return this.Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 获取线上订单支付方式
        /// </summary>
        /// <returns></returns>
        public string getEvtatixPayWay()
        {
            // Returns the first Payment whose Id starts with X and whose Name starts with one of
            // two fixed prefixes.
            string sql = " select top 1 Id from Payment a where (a.id like 'X%' and (a.Name like '享钱-微信支付%' \r\n                               or a.Name like '享钱-支付宝支付%'))";
            return BaseUtil.VarToStr(Context.GetScalar(sql, null));
        }

        /// <summary>
        /// 新增打印次数
        /// </summary>
        /// <param name="sheetId">单据编码</param>
        /// <returns></returns>
        public int AddPrintCount(string sheetId)
        {
           // A NULL PrintCount stays NULL, because NULL+1 is NULL; the Execute result is returned
           // unchanged.
           string sql="update SalesTicket set PrintCount=PrintCount+1 where Id=@SheetId ";
           return Context.Execute(sql, new SqlParameter[] { new SqlParameter("@SheetId", sheetId ?? string.Empty) }); 
        }

        /// <summary>
        /// 单据是否引用
        /// </summary>
        /// <param name="sheetId">单据Id</param>
        /// <param name="branchId">门店Id</param>
        public IDataReader IsQuoted(string sheetId,string branchId,string appDate)
        {

            // Each row is a message giving why the ticket is referenced, and an empty reader means
            // no reference was found. The checks are: any pre-return; a return with RedState '0';
            // a customer settlement with RedState '0'; and an allied supplier settlement with
            // RedState '0' after appDate, at the branch, for suppliers of the ticket's items.
            // UNION merges identical messages.
            string sql = " select '此单据已经在业务中被引用' as Caption from SalesPreReturning where VoucherId=@SheetId \r\n" +
                "union\r\nselect  '此单据已经在业务中被引用' as Caption from SalesReturning where RedState = '0' and VoucherId=@SheetId \r\n"
                +"union \r\nselect '此单做过客户结算单' as Caption from  CustSettle cs ,CustSettleEntry ce where cs.Id = ce.SheetId and cs.RedState = '0' and VoucherId=@SheetId\r\n"
                +"union \r\nselect '此单联营商品做过联营结算' as Caption from AlliedSupSettle a \r\nleft join AlliedSupSettleEntry b on a.Id = b.SheetId \r\nwhere a.RedState = '0'"
                + " and a.SupplierId in (select DISTINCT SupplierId from SalesTicket st left join SalesTicketEntry se on st.Id =se.SheetId left join Item it on it.Id = se.ItemId where st.Id = @SheetId) \r\n" 
                + "and b.BranchId =@BranchId and a.OperDate>@AppDate";
            return Context.GetRecordReader(sql, new SqlParameter[] {
                new SqlParameter("@SheetId", sheetId ?? string.Empty),
                new SqlParameter("@BranchId", branchId ?? string.Empty),
                new SqlParameter("@AppDate", appDate ?? string.Empty) });
        }


        /// <summary>
        /// 获取批量审核信息
        /// </summary>
        /// <param name="salesIds"></param>
        /// <returns></returns>
        public IDataReader GetSalesTicketApproveInfo(string salesIds)
        {
            IDataReader dataReader = null;
            try
            {
                string sqlStr = @"SELECT  a.Id ,a.ApproveFlag,a.Amount,a.CustomerId
                                FROM SalesTicket a
                                WHERE a.Id IN({0})";

                // salesIds is placed straight into the IN list, so it must be a ready list such as
                // "'S1','S2'".
                sqlStr = string.Format(sqlStr, salesIds);

                dataReader = Context.GetRecordReader(sqlStr);
               
            }
            catch (Exception ex)
            {
                // Failures reach the caller, and a reader is returned only when the query
                // succeeds.
                throw ex;
            }
            return dataReader;
        }
    }
}
