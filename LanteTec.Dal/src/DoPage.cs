/*
 * Turns a plain SELECT held in a SqlTable into a query for a single page. DoPagerInfo wraps the
 * caller's IPagerInfo, stores the total row count and clamps the page index against it.
 * AutoPager.Convert counts the rows, renames '?' placeholders to @P0, @P1 and so on, and hands the
 * SQL to a subclass's DoExecute. It then turns the @Pn names back into '?' and rebuilds the
 * parameter list in their new order. AutoPagerByTop pages with nested TOP queries on a key column,
 * and AutoPagerByRowNumber filters on ROW_NUMBER().
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using ZalvoRa.Core;

namespace LanteTec.Dal
{
    public class DoPagerInfo
    {
        private IPagerInfo _Info;
        private int _RecordCount;
        private int _ActiveIndex;

        public DoPagerInfo(IPagerInfo info)
        {
            _Info = info;
            // The index is copied once; the RecordCount setter clamps this copy only, while IsBOF
            // and StartNO keep reading the index from _Info.
            _ActiveIndex = info.GetActiveIndex();
        }
        public int ActiveIndex
        {
            get
            {
                return _ActiveIndex;
            }
        }

        public int PageSize
        {
            get
            {
                return _Info.GetPageSize();
            }
        }
        public int PageCount
        {
            get
            {
                // Rounds up: 25 records at 10 per page give (24 / 10) + 1 = 3 pages, and zero
                // records give 0.
                if (_RecordCount == 0)
                    return 0;
                else
                    return (_RecordCount - 1) / _Info.GetPageSize() + 1;
            }
        }
        /// <summary>
        /// 设置记录数，页指针移到合法的位置
        /// </summary>
        public int RecordCount
        {
            get
            {
                return _RecordCount;
            }
            set
            {
                // The count goes to _Info first; then an index of -1 becomes the first page and an
                // index past the end becomes the last (index 5 with 3 pages becomes 2). A count of
                // 0 leaves the index as it is.
                _Info.SetRecordCount(value);
                _RecordCount = value;
                if (_RecordCount > 0)
                {
                    if (_ActiveIndex == -1)
                        _ActiveIndex = 0;
                    else
                    {
                        if (_ActiveIndex > PageCount - 1)
                            _ActiveIndex = PageCount - 1;
                    }
                }
            }
        }

        public bool IsBOF
        {
            get
            {
                return _Info.GetActiveIndex() == 0;
            }
        }
        public bool IsEOF
        {
            get
            {
                // The clamped ActiveIndex is compared, so an index past the end is the last page.
                return ActiveIndex == PageCount - 1;
            }
        }
        public int StartNO
        {
            get
            {
                // One-based number of the first record on the page: index 2 at 10 per page gives 2
                // * 10 + 1 = 21.
                return _Info.GetActiveIndex() * _Info.GetPageSize() + 1;
            }
        }
        public int LastPageSize
        {
            get
            {
                // 25 records at 10 per page: 25 - (3 - 1) * 10 = 5.
                return _RecordCount - (PageCount - 1) * _Info.GetPageSize();
            }
        }
        public int ActivePageSize
        {
            get
            {
                if (IsEOF)
                    return LastPageSize;
                else
                    return _Info.GetPageSize();
            }
        }
    }

    #region AutoPager
    public class AutoPager
    {
        DbContext _Context;
        SqlTable _SourceTable;
        DoPagerInfo _PagerInfo;
        /// <summary>
        /// ReplaceParameter appends to this list during Convert and nothing empties it, so each
        /// conversion needs a new AutoPager.
        /// </summary>
        List<SqlParameter> _NewParameters = new List<SqlParameter>();
        public AutoPager(DbContext context)
        {
            _Context = context;
        }
        string GetSourceSql()
        {
            // Rewriting happens whenever a parameter array exists, even an empty one: each '?'
            // becomes ' @Pn ' numbered from 0 in order, so "a=? and b=?" becomes "a= @P0  and b=
            // @P1 ". SQL without '?' comes back unchanged.
            if (_SourceTable.Parameters != null)
            {//处理参数问题
                //对不同的数据库，参数方式各不相同，必须做修改使参数名都为＠P1，@P2...的形式
                string result = null;
                string[] strP = _SourceTable.Sql.Split('?');
                for (int i = 0; i < strP.Length - 1; i++)
                {
                    result += strP[i] + " @P" + i.ToString() + " ";
                }
                result += strP[strP.Length - 1];
                return result;
            }
            return _SourceTable.Sql;
        }
        /// <summary>
        /// Counts rows by keeping the text from " from " up to the last " order by ". The source
        /// SQL must contain " from " with spaces around it, or Substring gets -1 and throws.
        /// </summary>
        protected int GetRecordCount()
        {
            int wherePos = _SourceTable.Sql.IndexOf(" from ", StringComparison.CurrentCultureIgnoreCase);
            // The last " order by " is the outer one, as in the subclasses, so an order by inside a
            // subquery stays in the count.
            int orderPos = _SourceTable.Sql.LastIndexOf(" order by ", StringComparison.CurrentCultureIgnoreCase);
            String testsql;
            if (orderPos != -1)
                testsql = _SourceTable.Sql.Substring(wherePos, orderPos - wherePos);
            else
                testsql = _SourceTable.Sql.Substring(wherePos);
            testsql = "select count(*) " + testsql;
            // The count query keeps the where clause and runs with the original '?' SQL and
            // parameters; the scalar is unboxed to int, which matches the int type of count(*) on
            // SQL Server.
            return (int)_Context.GetScalar(testsql, _SourceTable.Parameters);
        }
        public string GetSqlMain(SqlTable table)
        {
            // Returns the same slice that GetRecordCount counts over, from " from " up to the last
            // " order by ".
            int wherePos = table.Sql.IndexOf(" from ", StringComparison.CurrentCultureIgnoreCase);
            int orderPos = table.Sql.LastIndexOf(" order by ", StringComparison.CurrentCultureIgnoreCase);
            string result;
            if (orderPos != -1)
                result = table.Sql.Substring(wherePos, orderPos - wherePos);
            else
                result = table.Sql.Substring(wherePos);
            return result;
        }
        protected DoPagerInfo PagerInfo
        {
            get
            {
                return _PagerInfo;
            }
        }
        protected SqlTable SourceTable
        {
            get
            {
                return _SourceTable;
            }
        }
        string ReplaceParameter(Match m)
        {
            // Called for each @Pn match in the order it appears in the paged SQL. It strips "@P",
            // appends the n-th source parameter and puts '?' back, so if @P1 appears before @P0
            // the new list is [p1, p0], and a name used twice adds its parameter twice.
            string item = m.Groups[1].Value.Substring(2);
            _NewParameters.Add(_SourceTable.Parameters[int.Parse(item)]);
            return "?";
        }

        protected virtual string DoExecute(string sourceSql)
        {
            // Subclasses get SQL with @Pn names and return the page query; this base returns null.
            return null;
        }

        public SqlTable Convert(SqlTable table, IPagerInfo pagerInfo)
        {
            _SourceTable = table;
            _PagerInfo = new DoPagerInfo(pagerInfo);
            // The row count must be set before DoExecute, because the subclasses read PageCount,
            // IsEOF and ActivePageSize from it.
            PagerInfo.RecordCount = GetRecordCount();
            string pagerSql = DoExecute(GetSourceSql());
            if (_SourceTable.Parameters != null && _SourceTable.Parameters.Length > 0)
            {
                // SQL with named parameters has no '?' to renumber: it keeps its parameters.
                if (_SourceTable.Sql.IndexOf('?') == -1)
                    return new SqlTable(pagerSql, _SourceTable.Parameters);
                // Every digit of the number belongs to the name, so @P12 is the thirteenth.
                string pattern = @"(@P[\d]+)";
                pagerSql = Regex.Replace(pagerSql, pattern, new MatchEvaluator(ReplaceParameter), RegexOptions.IgnoreCase);
            }
            // With no parameters the list is empty; the returned table has no KeyField.
            return new SqlTable(pagerSql, _NewParameters.ToArray());
        }
    }
    #endregion

    #region AutoPagerByTop
    public class AutoPagerByTop : AutoPager
    {
        public AutoPagerByTop(DbContext context) : base(context)
        {

        }
        private string GetSortPagerByTop(string aTableSQL, string Sort, string OverSort)
        {
            // {0} is the keyed inner query, {2} the number of top rows read in page order and {1}
            // the number kept after reversing with {4}. This leaves exactly the rows of the wanted
            // page.
            string UserListSQL = @"
            SELECT TOP {1} KeyID FROM 
				(SELECT TOP {2} * FROM ({0}) a
				ORDER BY {3}) as t
			ORDER BY {4} 
        ";
            DoPagerInfo page = this.PagerInfo;
            int TopTz, TopCount;
            // Index 1, size 10 and 25 records give TopTz 20 and TopCount 10; index 2 is the last
            // page, so TopTz is 25 and TopCount is 5.
            if (!page.IsEOF)  //不是最后一页
            {
                TopTz = (page.ActiveIndex + 1) * page.PageSize;
                TopCount = page.PageSize;
            }
            else //是最后一页
            {
                TopTz = page.RecordCount;
                TopCount = page.LastPageSize;
            }
            return string.Format(UserListSQL, aTableSQL, TopCount, TopTz, Sort, OverSort);
        }

        protected override string DoExecute(string sourceSql)
        {
            string sourceAll = "";
            string sortStr = "";
            string selectStr = "";
            string whereStr = "";
            bool bExsitOrderInWhere = false;
            int fromPos = sourceSql.IndexOf(" from ", StringComparison.CurrentCultureIgnoreCase);
            int orderPos = sourceSql.LastIndexOf(" order by ", StringComparison.CurrentCultureIgnoreCase);
            int wherePos = sourceSql.LastIndexOf(" where ", StringComparison.CurrentCultureIgnoreCase);

            // Splits the source at the first " from ", the last " where " and the last " order by
            // "; sourceAll is the select list.
            sourceAll = sourceSql.Substring(0, fromPos);

            if (orderPos != -1)
            {
                // Adding 10 skips " order by ", and adding 7 below skips " where ".
                sortStr = sourceSql.Substring(orderPos + 10);
                if (wherePos == -1)
                {
                    selectStr = sourceSql.Substring(fromPos, orderPos - fromPos);
                }
                else
                {
                    selectStr = sourceSql.Substring(fromPos, wherePos - fromPos);
                    whereStr = sourceSql.Substring(wherePos + 7, orderPos - wherePos - 7);
                }
                Regex rLeft = new Regex(@"\(");
                Regex rRight = new Regex(@"\)");
                int iLeft = rLeft.Matches(whereStr).Count;
                int iRight = rRight.Matches(whereStr).Count;
                // More ')' than '(' means the last " where " lies inside a parenthesised part. The
                // whole from-to-order-by text then stays in selectStr, whereStr is cleared, and
                // the key filter is joined with " and ".
                if (iRight > iLeft)
                {
                    selectStr = sourceSql.Substring(fromPos, orderPos - fromPos);
                    whereStr = "";
                    bExsitOrderInWhere = true;
                }
            }
            else
            {
                selectStr = sourceSql.Substring(fromPos);
                if (wherePos != -1)
                {
                    selectStr = sourceSql.Substring(fromPos, wherePos - fromPos);
                    whereStr = sourceSql.Substring(wherePos + 7);
                }
            }

            // The key column is aliased KeyID so that the TOP layers can select and sort on it,
            // whatever its real name.
            string firstSql = "select " + SourceTable.KeyField + " as KeyID ";
            string lastSortSql = "";
            string lastOverSortSql = "";
            if (sortStr == "")//如果没有排序语句，使用ID段排序
            {
                // With no sort the pages follow KeyID ascending, the reversal sorts descending,
                // and the outer query sorts by the key field.
                lastSortSql = "KeyID"; //这里一定要用ID排序
                lastOverSortSql = "KeyID Desc ";
                firstSql = firstSql + selectStr;
                sortStr = SourceTable.KeyField;
            }
            else	//有排序条件　处理条件
            {
                // ",'')" is swapped for "&^^)" so that the comma inside a call such as
                // isnull(x,'') is not split on; it is restored below.
                string[] strArray = sortStr.Replace(",'')", "&^^)").Split(',');
                int index = -1;
                foreach (string str in strArray)
                {
                    index = index + 1;
                    // A parenthesised term drops its asc/desc text in any case. Any other term keeps
                    // only its first word, the column.
                    string item = str.StartsWith("(") ? Regex.Replace(str, " desc| asc", "", RegexOptions.IgnoreCase) : Common.GetFirstWord(str, ' ');
                    item = item.Replace("&^^)", ",'')");
                    // Each sort term becomes column f0, f1 and so on: "name desc, age" gives
                    // lastSortSql "f0 desc,f1" and lastOverSortSql "f0,f1 desc".
                    string colFieldsName = "f" + index.ToString();
                    firstSql = firstSql + "," + item + " as " + colFieldsName;
                    // This test ignores case and matches "desc" anywhere in the term.
                    if (str.IndexOf("desc", StringComparison.OrdinalIgnoreCase) != -1)
                    {//变成升序
                        lastSortSql = Common.LinkString(lastSortSql, ",", colFieldsName + " desc");
                        lastOverSortSql = Common.LinkString(lastOverSortSql, ",", colFieldsName);
                    }
                    else
                    {//变成降序排列
                        lastSortSql = Common.LinkString(lastSortSql, ",", colFieldsName);
                        lastOverSortSql = Common.LinkString(lastOverSortSql, ",", colFieldsName + " desc");
                    }
                }
                //最后增加ID的升降排序
                lastSortSql += ",KeyID";
                // KeyID as the final tie-breaker makes the row order unique, so the reversed TOP
                // picks exactly the page's rows.
                lastOverSortSql += ",KeyID desc";
                firstSql = firstSql + " " + selectStr;
            }

            // The where clause is applied only inside the keyed inner query.
            if (!string.IsNullOrEmpty(whereStr))
                firstSql = firstSql + " where " + whereStr;

            string subSql = GetSortPagerByTop(firstSql, lastSortSql, lastOverSortSql);

            // The outer query repeats the select list and from part, keeps only the page's keys,
            // and sorts again by the original order by text.
            return sourceAll + " " + selectStr + (bExsitOrderInWhere ? " and " : " where ") +
                SourceTable.KeyField + " in (" + subSql + ") order by " + sortStr;
        }
    }
    #endregion
    public class AutoPagerByRowNumber : AutoPager
    {
        public AutoPagerByRowNumber(DbContext context) : base(context)
        {

        }
        /// <summary>
        /// Splits the SQL the same way AutoPagerByTop does, but without its parenthesis check.
        /// </summary>
        protected override string DoExecute(string sourceSql)
        {
            string sourceAll = "";
            string sortStr = "";
            string selectStr = "";
            string whereStr = "";
            int fromPos = sourceSql.IndexOf(" from ", StringComparison.CurrentCultureIgnoreCase);
            //处理order by
            int orderPos = sourceSql.LastIndexOf(" order by ", StringComparison.CurrentCultureIgnoreCase);
            int wherePos = sourceSql.LastIndexOf(" where ", StringComparison.CurrentCultureIgnoreCase);
            sourceAll = sourceSql.Substring(0, fromPos);
            if (orderPos != -1)
            {
                sortStr = sourceSql.Substring(orderPos + 10);
                if (wherePos == -1)
                    selectStr = sourceSql.Substring(fromPos, orderPos - fromPos);
                else
                {
                    selectStr = sourceSql.Substring(fromPos, wherePos - fromPos);
                    whereStr = sourceSql.Substring(wherePos + 7, orderPos - wherePos - 7);
                }
            }
            else
            {
                selectStr = sourceSql.Substring(fromPos);
                if (wherePos != -1)
                {
                    selectStr = sourceSql.Substring(fromPos, wherePos - fromPos);
                    whereStr = sourceSql.Substring(wherePos + 7);
                }
            }

            if (sortStr == "")//如果没有排序语句，使用ID段排序
                sortStr = SourceTable.KeyField;
            // " 1=1 " keeps the generated "where" valid when the source has no condition.
            if (string.IsNullOrEmpty(whereStr))
                whereStr = " 1=1 ";
 
            // The original order by moves into OVER(), and the outer select has no order by. For
            // index 2, size 10 and 25 records, the last page has ActivePageSize 5, so rows 21 to
            // 25 are kept.
            string endSql = string.Format("select * from (" + sourceAll + ", ROW_NUMBER() over (order by " + sortStr +
               ") as rowNum " + selectStr + " where " + whereStr + ") as t where rowNum>={0} and rowNum<={1}",
               PagerInfo.ActiveIndex * PagerInfo.PageSize + 1, PagerInfo.ActiveIndex * PagerInfo.PageSize + 
               PagerInfo.ActivePageSize);
            return endSql;
        }
    }
}
