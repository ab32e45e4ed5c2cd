/*
 * Reads opening-balance settings: a tree of suppliers, customers and members for the
 * opening-balance page, and a check whether an opening balance has any paid amount. Both queries
 * use AccountFlag '0', '1' and '2', which the tree query pairs with the Supplier, Customer and Vip
 * tables.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Account
{
    /// <summary>
    /// 期初账款数据持久化
    /// </summary>
    public partial class BeginAccountSettingsDao : BaseDao
    {
        /// <summary>
        /// 树节点(ID、Name、ParentId、count)；where 为调用方拼好的 "AND t.xxx" 条件
        /// </summary>
        public IDataReader ListForTree(string where)
        {
            // Three fixed roots carry counts of their rows. Each settings row becomes a child
            // whose ID joins Id and flag with '&'; for example, supplier S01 gives "S01&0" under
            // "root0". The child's name comes from the matching table and its count is 0.
            string sql = @"select * from (
                             select 'root0' as ID,'供应商' as Name,'' as ParentId,(select count(1) from BeginAccountSettings where AccountFlag='0') as count
                             union all
                             select 'root1','客户','',(select count(1) from BeginAccountSettings where AccountFlag='1')
                             union all
                             select 'root2','会员','',(select count(1) from BeginAccountSettings where AccountFlag='2')
                             union all
                             select distinct a.Id+'&'+a.AccountFlag as ID,
                                    case a.AccountFlag when '0' then s.Name when '1' then c.Name when '2' then v.Name else '' end as Name,
                                    'root'+a.AccountFlag as ParentId,0 as count
                               from BeginAccountSettings a
                               left join Supplier s on s.Id=a.Id and a.AccountFlag='0'
                               left join Customer c on c.Id=a.Id and a.AccountFlag='1'
                               left join Vip v on v.Id=a.Id and a.AccountFlag='2'
                           ) t where 1=1 ";
            // where is appended as-is after "where 1=1", so it must begin with AND and refer to
            // the columns of the outer alias t.
            if (!string.IsNullOrEmpty(where))
            {
                sql += where;
            }
            return Context.GetRecordReader(sql);
        }

        /// <summary>
        /// 往来单位在该机构的这种期初账款是否已有收(付)金额
        /// </summary>
        public bool IsPaid(string id, string accountFlag, string branchId)
        {
            // A null PaidAmt counts as zero, so only rows with a nonzero paid amount make the
            // count greater than 0.
            string sql = @"select count(1) from BeginAccountSettings
                            where Id=@Id and AccountFlag=@AccountFlag and BranchId=@BranchId and isnull(PaidAmt,0)<>0";
            return BaseUtil.VarToInt(Context.GetScalar(sql,
                new SqlParameter("@Id", id ?? string.Empty),
                new SqlParameter("@AccountFlag", accountFlag ?? string.Empty),
                new SqlParameter("@BranchId", branchId ?? string.Empty))) > 0;
        }
    }
}
