/*
 * Handles customer records in RetailCustomer. It provides an insert that runs SQL text built by
 * the caller, a lookup of one record by contact mobile, and a list query. The list query joins
 * Retail and keeps only rows whose sheet's operating store is granted to the operator; the result
 * is returned whole, or paged by AutoPagerByTop ordered by Id descending.
 */
using System;
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;
using System.Text;
namespace PelmeRa.Dal.Retail   
{
    /// <summary>
    /// 订单处理Dao
    /// </summary>
    public class RetailCustomerDao:BaseDao
    {
        #region 添加

        /// <summary>
        /// Runs the given statement text unchanged; the caller must build the complete SQL.
        /// </summary>
        public void Insert(string sql)
        {
            //插入
            Context.Execute(sql);

        }
        #endregion

        #region 取得指定客户信息

        public IDataReader getSelectCustomer(string ConMobile)
        {
            //sql语句
            string sql = string.Format(@"select top(1)* from RetailCustomer where ConMobile = @ConMobile");

            // top(1) has no order by, so when several records share a mobile number, any one of
            // them may be returned.
            return Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@ConMobile", ConMobile ?? "") });
        }
        #endregion 

        #region 订单查询--调用存储过程REP_AUTOPAGER_BYTOP

        /// <summary>
        /// 订单查询--调用存储过程REP_AUTOPAGER_BYTOP(取得pageTable)
        /// </summary>
        public IDataReader listByParamsD(IPagerInfo info, string OperId, string SqlFilter)
        {
            StringBuilder sb;

            sb = new StringBuilder();
            sb.Append(@"    select a.[Id]
                                 ,[SheetId]
                                 ,[Consignee]
                                 ,[ConMobile]
                                 ,[ConAddr]
                                 ,[Taker]
                                 ,[TakerMobile]
                                 ,[SendDate]
                                 ,[TakeDate]
                                 ,[ConMemo]
                                 ,[TakeMemo]
                                 ,[Amount]
                              FROM [RetailCustomer] a ");
            sb.Append(@"       left join Retail c on c.Id = a.SheetId  ");
            sb.Append(@" where ");
            // An empty filter becomes 1=1, so the 'and' clause appended next always follows a
            // condition. A non-empty filter must be a complete condition.
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                sb.Append(SqlFilter);
            }
            else
            {
                sb.Append(" 1=1 ");
            }
            // A row is kept when any store granted to OperId appears, by charindex, within the
            // sheet's OperBranchId, and quotes in OperId are doubled. Because c comes from a left
            // join, a customer row with no Retail sheet has a null OperBranchId, gets a count of 0
            // and is dropped.
            sb.Append(string.Format(" and (select count(1) from OperatorBranchGrant where OperId ='{0}' and charindex(rtrim(ltrim(BranchId)), c.OperBranchId) > 0) > 0 ", (OperId ?? "").Replace("'", "''")));

            // A null info returns every matching row in one reader, with no ordering.
            if (info == null)  //不需要分页
            {
                return this.Context.GetRecordReader(sb.ToString());
            }
            // The paged form wraps the query as a derived table ordered by Id descending and
            // passes "Id" to SqlTable. pager.Convert then shapes it for the page in info.
            AutoPagerByTop pager = new AutoPagerByTop(this.Context);

            //子查询，从统计表中获取数据
            SqlTable t = new SqlTable("select * from (" + sb.ToString() + ") a  where 1=1 order by a.Id desc", null, "Id");
            t = pager.Convert(t, info);


            return this.Context.GetRecordReader(t);

        }
        #endregion
    }


   
}
