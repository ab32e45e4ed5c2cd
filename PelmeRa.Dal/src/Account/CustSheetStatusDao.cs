/*
 * Lists a customer's open account items for settlement. Unsettled sheets from CustSheetStatus are
 * combined with unsettled opening balances from BeginAccountSettings. The sheet half is limited to
 * branches the operator can use, and both halves are limited to the given branches when some are
 * listed. AccountDaoUtil.BranchIn builds that shared branch filter with parameters rather than
 * literal values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 客户单据状态(往来账)数据持久化
    /// </summary>
    public partial class CustSheetStatusDao : BaseDao
    {
        /// <summary>
        /// 客户未结清(PayStatus 0/1)的单据和期初账款，限操作员可管的机构；branchId 为以 ';' 分隔的机构
        /// </summary>
        public IDataReader ListByCustomerId(string customerId, string operId, string branchId)
        {
            List<SqlParameter> ps = new List<SqlParameter>
            {
                new SqlParameter("@CustomerId", customerId ?? string.Empty),
                new SqlParameter("@OperId", operId ?? string.Empty)
            };
            // The same branch text is pasted into both halves of the union. Its @Branch parameters
            // are added to ps only once, which works because a named parameter can be referenced
            // more than once in one statement.
            string branchIn = AccountDaoUtil.BranchIn("a.BranchId", branchId, ps);
            // Opening balances get an empty SheetId, and RPFlag 1 for AccountType '0' or -1
            // otherwise. The order by OperDate sorts the whole union.
            string sql = @"select a.SheetId,a.SheetType,a.BranchId,d.Name as BranchName,a.OperDate,a.RPFlag,a.SheetAmt,a.PaidAmt,a.PayStatus,a.PayDate,a.Memo
                             from CustSheetStatus a
                             left join Branch d on a.BranchId=d.Id
                            inner join Sys_Fn_Select_OperatorBranch(@OperId) OperatorBranch on OperatorBranch.branchid=a.BranchId
                            where a.CustomerId=@CustomerId and a.PayStatus in('0','1')" + branchIn + @"
                           union all
                           select '' as SheetId,'期初账款' as SheetType,a.BranchId,b.Name as BranchName,a.BeginDate as OperDate,
                                  case when a.AccountType='0' then 1 else -1 end as RPFlag,a.SheetAmt,a.PaidAmt,a.Status as PayStatus,null as PayDate,a.Memo
                             from BeginAccountSettings a
                             left join Branch b on a.BranchId=b.Id
                            where a.Id=@CustomerId and a.AccountFlag='1' and a.Status in('0','1')" + branchIn + @"
                            order by OperDate";
            return Context.GetRecordReader(sql, ps.ToArray());
        }
    }

    /// <summary>
    /// 往来账查询共用的条件
    /// </summary>
    internal static class AccountDaoUtil
    {
        /// <summary>
        /// " and field in (@Branch0,...)" 按 ';' 分开的机构；为空时不加条件
        /// </summary>
        internal static string BranchIn(string field, string branchIds, List<SqlParameter> ps)
        {
            // Splitting on ';' drops empty parts; for example, "01;;02;" adds @Branch0='01' and
            // @Branch1='02' and returns " and a.BranchId in (@Branch0,@Branch1)".
            string[] ids = (branchIds ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0)
            {
                return string.Empty;
            }
            List<string> names = new List<string>();
            for (int i = 0; i < ids.Length; i++)
            {
                names.Add("@Branch" + i);
                ps.Add(new SqlParameter("@Branch" + i, ids[i].Trim()));
            }
            return " and " + field + " in (" + string.Join(",", names) + ")";
        }
    }
}
