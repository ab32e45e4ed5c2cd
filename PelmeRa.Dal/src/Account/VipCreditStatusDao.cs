/*
 * Returns one reader with a member's open credit items: credit sheets with PayStatus 0 or 1 from
 * VipCreditStatus, joined to Sys_Fn_Select_OperatorBranch for the operator, plus opening balances
 * from BeginAccountSettings reshaped into the same columns.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 会员挂账单据状态数据持久化
    /// </summary>
    public partial class VipCreditStatusDao : BaseDao
    {
        /// <summary>
        /// 会员未结清(PayStatus 0/1)的挂账单据和期初账款，限操作员可管的机构
        /// </summary>
        public IDataReader ListByVipId(string vipId, string operId)
        {
            // Both halves of the UNION ALL must keep the same column count and order; the second
            // half fills SheetId with '' and PayDate with null, maps AccountType '0' to '+' and
            // any other value to '-', and the final ORDER BY sorts the combined rows by OperDate.
            string sql = @"select a.SheetId,a.SheetType,a.BranchId,e.Name as BranchName,a.OperDate,a.RPFlag,a.CreditAmt,a.PaidAmt,a.PayStatus,a.PayDate,a.Memo
                             from VipCreditStatus a
                             left join Branch e on e.Id=a.BranchId
                            inner join Sys_Fn_Select_OperatorBranch(@OperId) OperatorBranch on OperatorBranch.branchid=a.BranchId
                            where a.VipId=@VipId and a.PayStatus in('0','1')
                           union all
                           select '' as SheetId,'期初账款' as SheetType,a.BranchId,b.Name as BranchName,a.BeginDate as OperDate,
                                  case when a.AccountType='0' then '+' else '-' end as RPFlag,a.SheetAmt as CreditAmt,a.PaidAmt,a.Status as PayStatus,null as PayDate,a.Memo
                             from BeginAccountSettings a
                             left join Branch b on a.BranchId=b.Id
                            where a.Id=@VipId and a.AccountFlag='2' and a.Status in('0','1')
                            order by OperDate";
            return Context.GetRecordReader(sql, new SqlParameter("@VipId", vipId ?? string.Empty), new SqlParameter("@OperId", operId ?? string.Empty));
        }
    }
}
