/*
 * Runs UnionPay card payments and refunds through stored procedures and reads back the stored
 * payment flow records. PaymentParameter and ReturnParameter carry the input values. Payment and
 * Return copy those values into a name-keyed Hashtable. Db.GetDataSet passes that table to
 * WCF_Pr_UnionPay or WCF_Pr_UnionReturn, and the methods hand back the first row of the first
 * result table. GetUnionPayFlows builds a filtered SELECT over UnionPayFlow and turns each row
 * into a UnionPayFlow object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Quanerel.Core;
using ElleRio.UnionPay;

namespace MireLio.BLL.UnionPay
{
    /// <summary>
    /// 银联支付交易时需要的输入参数
    /// </summary>
    public class PaymentParameter
    {
        /// <summary>
        /// 交易流水号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 当前交易小票号
        /// </summary>
        public string TicketNo { get; set; }

        /// <summary>
        /// 银联卡号
        /// </summary>
        public string CardNo { get; set; }

        /// <summary>
        /// 收银员代码
        /// </summary>
        public string OperId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        public string PosId { get; set; }

        /// <summary>
        /// 分店代码
        /// </summary>
        public string BranchId { get; set; }

        /// <summary>
        /// 实际支付金额
        /// </summary>
        public decimal PayAmount { get; set; }

        /// <summary>
        /// 应收金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 实际录入金额
        /// </summary>
        public decimal InputAmount { get; set; }

        /// <summary>
        /// 加密后银行卡余额
        /// </summary>
        public string EncryptBalance { get; set; }
    }

    /// <summary>
    /// 银联退货交易时需要的输入参数
    /// </summary>
    public class ReturnParameter
    {
        /// <summary>
        /// 交易流水号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 当前交易小票号
        /// </summary>
        public string TicketNo { get; set; }

        /// <summary>
        /// 原始交易小票号
        /// </summary>
        public string OrignalTicketNo { get; set; }

        /// <summary>
        /// 收银员代码
        /// </summary>
        public string OperId { get; set; }

        /// <summary>
        /// 收银机号
        /// </summary>
        public string PosId { get; set; }

        /// <summary>
        /// 分店代码
        /// </summary>
        public string BranchId { get; set; }

        /// <summary>
        /// 实际支付金额
        /// </summary>
        public decimal ReturnAmount { get; set; }

        /// <summary>
        /// 实际录入金额
        /// </summary>
        public decimal InputAmount { get; set; }

        /// <summary>
        /// 加密后银行卡余额
        /// </summary>
        public string EncryptBalance { get; set; }
    }

    public class UnionPayFlowServ : BaseServ
    {
        /// <summary>
        /// The returned row is whatever WCF_Pr_UnionPay puts first. If its first result table has
        /// no row, Rows[0] throws.
        /// </summary>
        public static DataRow Payment(PaymentParameter param)
        {
            // Keys are the procedure's parameter names, so some differ from the property names:
            // CardNo is sent as CardId and PayAmount as PayAmt. Each key is added once;
            // Hashtable.Add would throw on a repeated key.
            Hashtable t = new Hashtable();
            t.Add("Serial", param.Serial);
            t.Add("TicketNo", param.TicketNo);
            t.Add("CardId", param.CardNo);
            t.Add("OperId", param.OperId);
            t.Add("PosId", param.PosId);
            t.Add("BranchId", param.BranchId);
            t.Add("PayAmt", param.PayAmount);
            t.Add("TotalAmount", param.TotalAmount);
            t.Add("InputAmount", param.InputAmount);
            t.Add("EncryptBalance", param.EncryptBalance);

            return Db.GetDataSet(t, "WCF_Pr_UnionPay").Tables[0].Rows[0];
        }

        /// <summary>
        /// Mirrors Payment for refunds. It adds OrignalTicketNo and sends ReturnAmount in place of
        /// PayAmt and TotalAmount. It returns the first row of WCF_Pr_UnionReturn's first result
        /// table and throws if that table is empty.
        /// </summary>
        public static DataRow Return(ReturnParameter param)
        {
            Hashtable t = new Hashtable();
            t.Add("Serial", param.Serial);
            t.Add("TicketNo", param.TicketNo);
            t.Add("OrignalTicketNo", param.OrignalTicketNo);
            t.Add("OperId", param.OperId);
            t.Add("PosId", param.PosId);
            t.Add("BranchId", param.BranchId);
            t.Add("ReturnAmount", param.ReturnAmount);
            t.Add("InputAmount", param.InputAmount);
            t.Add("EncryptBalance", param.EncryptBalance);

            return Db.GetDataSet(t, "WCF_Pr_UnionReturn").Tables[0].Rows[0];
        }

        /// <summary>
        /// 获取银联支付交易流水。
        /// 当没有指定任何过滤条件（参数）时，返回所有支付交易流水记录。
        /// </summary>
        /// <param name="flowId">支付交易流水ID号。当为null时，查询所有流水记录。</param>
        /// <param name="ticketNo">支付交易流水对应的收银小票号。当为null时，查询所有流水记录。</param>
        /// <param name="orignalTicketNo">支付交易流水对应的退款交易的原始小票号。当为null时，查询所有流水记录。</param>
        /// <param name="cardId">支付交易流水对应的银联支付卡号。当为null时，查询所有流水记录。</param>
        /// <returns>银联支付交易流水的集合。</returns>
        public static List<UnionPayFlow> GetUnionPayFlows(string flowId = null, string ticketNo = null,
            string orignalTicketNo = null, string cardId = null)
        {
            List<UnionPayFlow> flows = new List<UnionPayFlow>();

            // "WHERE 1 = 1" matches every row, so each filter below can be appended the same way
            // with " AND ...", whether or not an earlier one was added.
            string sql = string.Format(
                    "SELECT FlowId, Serial, TicketNo, OrignalTicketNo, SellWay, CardId, PayAmt, Memo, PayDate, OperId, PosId, BranchId " +
                    "FROM UnionPayFlow " +
                    "WHERE 1 = 1");

            // Null and empty strings are treated alike and leave that column unfiltered. The
            // filters that are set are combined with AND. For example, ticketNo "T1" and cardId
            // "C9" give "... WHERE 1 = 1 AND TicketNo = 'T1' AND CardId = 'C9'".
            if (!string.IsNullOrEmpty(flowId))
            {
                sql += string.Format(" AND FlowId = '{0}'", EscapeSql(flowId));
            }

            if (!string.IsNullOrEmpty(ticketNo))
            {
                sql += string.Format(" AND TicketNo = '{0}'", EscapeSql(ticketNo));
            }

            if (!string.IsNullOrEmpty(orignalTicketNo))
            {
                sql += string.Format(" AND OrignalTicketNo = '{0}'", EscapeSql(orignalTicketNo));
            }

            if (!string.IsNullOrEmpty(cardId))
            {
                sql += string.Format(" AND CardId = '{0}'", EscapeSql(cardId));
            }

            // Rows are mapped in the order the query returns them. No ORDER BY is applied, so that
            // order is left to the database.
            foreach (DataRow dr in Db.GetRows(sql))
            {
                UnionPayFlow flow = new UnionPayFlow();
                // FlowId, PayAmt and PayDate go through Convert, which throws on DBNull. The
                // string columns use ToString, which turns DBNull into an empty string.
                flow.FlowId = Convert.ToInt32(dr["FlowId"]);
                flow.Serial = dr["Serial"].ToString();
                flow.TicketNo = dr["TicketNo"].ToString();
                flow.OrignalTicketNo = dr["OrignalTicketNo"].ToString();
                flow.SellWay = dr["SellWay"].ToString();
                flow.CardId = dr["CardId"].ToString();
                flow.OperId = dr["OperId"].ToString();
                flow.PosId = dr["PosId"].ToString();
                flow.BranchId = dr["BranchId"].ToString();
                flow.PayAmt = Convert.ToDecimal(dr["PayAmt"]);
                flow.Memo = dr["Memo"].ToString();
                flow.PayDate = Convert.ToDateTime(dr["PayDate"]);

                flows.Add(flow);
            }

            return flows;
        }

        /// <summary>
        /// Null becomes an empty string and each single quote is doubled, so a'b is embedded as
        /// 'a''b'.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
