/*
 * Reads and maintains monthly targets per operator, keyed by OperatorId and a yyyyMM MonthYear
 * string. Most reads start from the shared SelectPlan text, which joins the operator and the
 * operator's branch, and add their own where and order clauses with values bound through
 * CreateParameter. ListAllBySqlParams builds its filter once and reuses it for an optional totals
 * query and then for either a full or a paged reader.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Analysis
{
    /// <summary>
    /// 业务人员月销售计划数据持久化
    /// </summary>
    public class OperatorMonthSalesPlanDao : BaseDao
    {
        /// <summary>
        /// Ends with a space and no WHERE, so every user appends " where ..."; BranchId comes from
        /// the operator's branch, not from the plan row.
        /// </summary>
        private const string SelectPlan = @"select a.FlowId,a.OperatorId,b.Name as OperatorName,a.MonthYear,a.SalesTarget,a.VipCountTarget,a.DepositAmtTarget,c.Id as BranchId
                              from OperatorMonthSalesPlan a left join Operator b on b.Id = a.OperatorId left join Branch c on c.Id = b.BranchId ";

        /// <summary>
        /// Null values are bound as '' so no parameter is sent without a value.
        /// </summary>
        private static SqlParameter CreateParameter(string name, object value)
        {
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        /// 某年月(yyyyMM)的全部计划
        /// </summary>
        public IDataReader ListKeyMonth(string Month)
        {
            return this.Context.GetRecordReader(SelectPlan + " where a.MonthYear=@MonthYear order by a.OperatorId",
                CreateParameter("@MonthYear", Month));
        }

        public void Delete(string OperatorId, string MonthYear)
        {
            this.Context.Execute("delete from OperatorMonthSalesPlan where OperatorId=@OperatorId and MonthYear=@MonthYear",
                CreateParameter("@OperatorId", OperatorId), CreateParameter("@MonthYear", MonthYear));
        }

        public void Deletes(string MonthYear)
        {
            this.Context.Execute("delete from OperatorMonthSalesPlan where MonthYear=@MonthYear", CreateParameter("@MonthYear", MonthYear));
        }

        /// <summary>
        /// 起止年月之间(含两端)的计划; 年月拼成 yyyyMM
        /// </summary>
        public IDataReader listByParamsD(string ddl_FromYear, string ddl_FromMonth, string ddl_ToYear, string ddl_ToMonth)
        {
            // The month is trimmed and padded to two digits and appended to the trimmed year, so
            // month "3" becomes "03" and the yyyyMM strings compare correctly as text in BETWEEN.
            string from = BaseUtil.VarToStr(ddl_FromYear).Trim() + BaseUtil.VarToStr(ddl_FromMonth).Trim().PadLeft(2, '0');
            string to = BaseUtil.VarToStr(ddl_ToYear).Trim() + BaseUtil.VarToStr(ddl_ToMonth).Trim().PadLeft(2, '0');
            return this.Context.GetRecordReader(SelectPlan + " where a.MonthYear between @FromMonth and @ToMonth order by a.MonthYear,a.OperatorId",
                CreateParameter("@FromMonth", from), CreateParameter("@ToMonth", to));
        }

        /// <summary>
        /// 年月树: 每个有计划的年月一个节点; where 为调用方拼好的 " AND ..." 条件
        /// </summary>
        public IDataReader ListForTree(string where)
        {
            // where goes between "where 1=1" and "group by", so it must begin with AND and may
            // refer only to alias a; count is the number of plan rows for that month.
            return this.Context.GetRecordReader(@"select a.MonthYear as Id,a.MonthYear as Name,'' as ParentId,count(*) as count
                              from OperatorMonthSalesPlan a where 1=1 " + where + " group by a.MonthYear order by a.MonthYear desc");
        }

        /// <summary>
        /// 计划列表: 机构、业务员、年月为空时不过滤; 起止日期按年月(yyyyMM)比较。tableRef 给出合计行。
        /// </summary>
        public IDataReader ListAllBySqlParams(IPagerInfo Pager, string BranchId, string SaleMan, string Month, string BengDate, string EenDate, DataTableRef tableRef = null)
        {
            // SQL text and parameters grow together: each non-empty argument adds one clause and
            // one parameter, and an empty one adds neither.
            List<SqlParameter> parameters = new List<SqlParameter>();
            string sql = SelectPlan + " where 1=1 ";
            if (!string.IsNullOrEmpty(BranchId))
            {
                sql += " and c.Id=@BranchId ";
                parameters.Add(CreateParameter("@BranchId", BranchId));
            }
            if (!string.IsNullOrEmpty(SaleMan))
            {
                sql += " and a.OperatorId=@OperatorId ";
                parameters.Add(CreateParameter("@OperatorId", SaleMan));
            }
            if (!string.IsNullOrEmpty(Month))
            {
                sql += " and a.MonthYear=@MonthYear ";
                // Dashes are removed so a "yyyy-MM" value matches the stored yyyyMM form.
                parameters.Add(CreateParameter("@MonthYear", Month.Replace("-", "")));
            }
            if (!string.IsNullOrEmpty(BengDate))
            {
                sql += " and a.MonthYear>=@BeginMonth ";
                // MonthOf keeps only the first six digits of the date text, so begin and end dates
                // are compared by month and any day part is ignored.
                parameters.Add(CreateParameter("@BeginMonth", MonthOf(BengDate)));
            }
            if (!string.IsNullOrEmpty(EenDate))
            {
                sql += " and a.MonthYear<=@EndMonth ";
                parameters.Add(CreateParameter("@EndMonth", MonthOf(EenDate)));
            }
            if (tableRef != null)
            {
                // The totals query wraps the same filtered SQL; the parameters are copied because
                // a SqlParameter can belong to only one parameter collection and the originals are
                // still needed for the list query below.
                tableRef.Table = DbUtil.ConvertTable(this.Context.GetRecordReader(
                    "select sum(t.SalesTarget) as SalesTarget,sum(t.VipCountTarget) as VipCountTarget,sum(t.DepositAmtTarget) as DepositAmtTarget from (" + sql + ") t",
                    parameters.Select(p => new SqlParameter(p.ParameterName, p.Value)).ToArray()));
            }
            // Without a pager the whole filtered list is returned, latest month first.
            if (Pager == null)
                return this.Context.GetRecordReader(sql + " order by a.MonthYear desc,a.OperatorId", parameters.ToArray());
            AutoPager pager = new AutoPagerByTop(this.Context);
            // For paging, the filtered SQL becomes a subquery ordered by FlowId desc, and FlowId
            // is given to SqlTable as the key column the pager works with.
            SqlTable table = new SqlTable("select * from (" + sql + ") a where 1=1 order by a.FlowId desc ", parameters.ToArray(), "FlowId");
            table = pager.Convert(table, Pager);
            return this.Context.GetRecordReader(table);
        }

        private static string MonthOf(string date)
        {
            // Only digits are kept, then cut to six: digits "12345678" give "123456"; with fewer
            // than six digits the whole digit string is returned, possibly empty.
            string digits = new string(BaseUtil.VarToStr(date).Where(char.IsDigit).ToArray());
            return digits.Length >= 6 ? digits.Substring(0, 6) : digits;
        }

        public void UpdateSalesPlan(string OperatorId, string MonthYear, double SalesTarget, string FlowId)
        {
            // Only OperatorId, MonthYear and SalesTarget are written; VipCountTarget and
            // DepositAmtTarget keep their values.
            this.Context.Execute("update OperatorMonthSalesPlan set OperatorId=@OperatorId,MonthYear=@MonthYear,SalesTarget=@SalesTarget where FlowId=@FlowId",
                CreateParameter("@OperatorId", OperatorId), CreateParameter("@MonthYear", MonthYear),
                CreateParameter("@SalesTarget", SalesTarget), CreateParameter("@FlowId", FlowId));
        }

        /// <summary>
        /// 是否已有该营业员该年月的计划
        /// </summary>
        public bool SelectOperatorMonthSalesPlan(string operatorId, string yearMonth)
        {
            // Any row for that operator and month makes the count above zero and the result true.
            return BaseUtil.VarToInt(this.Context.GetScalar("select count(1) from OperatorMonthSalesPlan where OperatorId=@OperatorId and MonthYear=@MonthYear",
                CreateParameter("@OperatorId", operatorId), CreateParameter("@MonthYear", yearMonth))) > 0;
        }
    }
}
