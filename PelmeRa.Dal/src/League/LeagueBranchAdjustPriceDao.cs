/*
 * Lists the header rows of LeagueBranchAdjustPrice together with the operator's name, the
 * approver's name and the name of the approval stage the sheet is in. The SQL text and the
 * parameter list are built side by side. Filters are applied in a fixed order: the caller's raw
 * filter (or 1=1), an optional contains-match on one column, the sheet type, and a check against
 * the operator's branch grants. Without pager info the full, unordered result is returned. With
 * pager info the query is wrapped in an outer select ordered by newest OperDate and passed to a
 * top-based pager keyed on Id.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;

namespace PelmeRa.Dal.League
{
    /// <summary>
    /// 加盟调价单Dao
    /// </summary>
    public class LeagueBranchAdjustPriceDao : BaseDao
    {
        /// <summary>
        /// 根据条件查询所有加盟调价单主表记录
        /// </summary>
        /// <param name="info">分页条件</param>
        /// <returns>加盟调价单主表集合</returns>
        public IDataReader listByParamsD(IPagerInfo info, string fieldName, string fieldValue, string SheetType, string OperId, string SqlFilter)
        {
            // Every @name appended to sql must get a matching entry in paramList, or the command
            // fails when it runs.
            StringBuilder sql = new StringBuilder();
            List<SqlParameter> paramList = new List<SqlParameter>();
            sql.Append(@"    select a.Id as Id
                                  ,a.Type as Type
                                  ,a.BranchId as BranchId
                                  ,[OperId]
                                  ,b.Name as OperName
                                  ,c.Name as ApproveOperName
                                  ,[OperDate]
                                  ,[OperBranchId]
                                  ,[ApproveOper]
                                  ,[ApproveDate]
                                  ,a.[ApproveFlag]
                                  ,a.Memo as Memo
                                  ,a.StageId as StageId
                                  ,case when(a.ApproveFlag=1) then '已审核' else m.StageName end as StageName
                              FROM LeagueBranchAdjustPrice a ");
            sql.Append(@"       left join Operator b on b.Id = a.OperId  ");
            sql.Append(@"       left join Operator c on c.Id = a.ApproveOper   ");
            // The derived table m holds the flow steps of multi-step approval templates per
            // branch. A step matches only if its template has StatusFlag '1', its SeqNum equals
            // a.StageId and its SheetType equals a.Type. The branch is taken from OperBranchId: if
            // that branch has Property '9', its ParentId is used, otherwise its own Id. Example: a
            // sheet made at branch 0102 (Property 9, parent 01) looks up the template set for
            // branch 01. With no matching step, StageName is null unless the sheet is approved, in
            // which case a fixed label replaces it.
            sql.Append(@"      left join (
                                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                                  from MultipleApproveFlow mf 
                                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                                       ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = (
                                                                                                                                      select case when Property = '9' then ParentId else Id end 
                                                                                                                                        from Branch 
                                                                                                                                       where Id = (select id from branch where id = a.OperBranchId)
                                                                                                                                      )");
            // WHERE is always written, so a condition (the filter or 1=1) must follow before any
            // of the later "and" clauses.
            sql.Append(" where ");
            // SqlFilter is inserted verbatim as the first condition, so it must be a complete
            // boolean expression with no leading "and".
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                sql.Append(SqlFilter);
            }
            else
            {
                sql.Append(" 1=1 ");
            }
            // Both values must be non-empty. fieldName becomes a column of alias a in the SQL
            // text, while fieldValue is a parameter wrapped in % for a contains match.
            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue))
            {
                sql.Append("and a." + fieldName + " like '%' + @FieldValue + '%' ");
                paramList.Add(new SqlParameter("@FieldValue", fieldValue));
            }
            // The type filter is always applied; a null SheetType becomes "" and then matches only
            // rows whose Type is empty.
            sql.Append(" and a.Type =@SheetType ");
            paramList.Add(new SqlParameter("@SheetType", SheetType ?? ""));
            // charindex tests whether a granted branch id appears anywhere inside a.BranchId, not
            // for equality. For example, a grant for "01" also lets through sheets whose BranchId
            // is "0101".
            sql.Append(" and (select count(1) from OperatorBranchGrant where OperId =@OperId and charindex(rtrim(ltrim(BranchId)), a.BranchId) > 0) > 0 ");
            paramList.Add(new SqlParameter("@OperId", OperId ?? ""));
            // Without pager info the query runs as built, with no ORDER BY.
            if (info == null)
                return Context.GetRecordReader(sql.ToString(), paramList.ToArray());

            // The inner query is wrapped as alias a so the pager can apply its own top/order
            // logic. "Id" is given as the key column, and Convert returns the SqlTable adjusted
            // for the page described by info.
            AutoPager autoPage = new AutoPagerByTop(this.Context);
            SqlTable st = new SqlTable("select * from (" + sql.ToString() + ") a where 1=1 order by a.OperDate desc ", paramList.ToArray(), "Id");
            st = autoPage.Convert(st, info);
            return Context.GetRecordReader(st);
        }
    }
}
