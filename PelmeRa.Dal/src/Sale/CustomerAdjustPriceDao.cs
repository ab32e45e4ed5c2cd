/*
 * Lists CustomerAdjustPrice sheets of one type. Each sheet is joined with its customer name, its
 * operator name and its current approval stage name. An optional caller filter and a contains
 * match on one column narrow the rows. If paging info is given, the query is wrapped and ordered
 * by OperDate descending before paging.
 */
namespace PelmeRa.Dal.Sale
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    public class CustomerAdjustPriceDao : BaseDao
    {
        public IDataReader listByParamsD(IPagerInfo info, string fieldName, string fieldValue, string SheetType, string OperId, string SqlFilter)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            StringBuilder builder = new StringBuilder();
            // StageName shows a fixed label when ApproveFlag is 1. Otherwise it shows the stage
            // name found by the approval join below.
            builder.Append("    select a.Id as Id\r\n                                  ,a.Type as Type\r\n                                  ,a.CustomerId as CustomerId\r\n                                  ,d.Name as CustomerName\r\n                                  ,a.OperId as OperId\r\n                                  ,b.Name as OperName\r\n                                  ,a.OperDate as OperDate\r\n                                  ,[OperBranchId]\r\n                                  ,[ApproveOper]\r\n                                  ,[ApproveDate]\r\n                                  ,a.[ApproveFlag]\r\n                                  ,a.Memo as Memo\r\n                                  ,a.StageId as StageId\r\n                                  ,case when(a.ApproveFlag=1) then '已审核' else m.StageName end as StageName\r\n                              FROM CustomerAdjustPrice a ");
            builder.Append("       left join Customer d on d.Id=a.CustomerId  ");
            builder.Append("       left join Operator b on b.Id = a.OperId  ");
            builder.Append("       left join Operator c on c.Id = a.ApproveOper   ");
            // Matches the active flow (StatusFlag '1') for this sheet type and current StageId.
            // The flow is looked up for the operating branch, except that a branch with Property
            // '9' uses its ParentId's flow.
            builder.Append("      left join (\r\n                                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n                                                  from MultipleApproveFlow mf \r\n                                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n                                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n                                       ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = (\r\n                                                                                                                                      select case when Property = '9' then ParentId else Id end \r\n                                                                                                                                        from Branch \r\n                                                                                                                                       where Id = a.OperBranchId\r\n                                                                                                                                      )");
            builder.Append(" where ");
            // SqlFilter comes right after "where", so unlike the other filters in this layer it
            // must be a complete condition without a leading "and". When it is empty, "1=1" keeps
            // the later "and" clauses valid.
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                builder.Append(SqlFilter);
            }
            else
            {
                builder.Append(" 1=1 ");
            }

            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue))
            {
                // The column name is bracketed with any ']' doubled. The value is a parameter
                // matched anywhere inside the column.
                builder.Append("and a.[" + fieldName.Replace("]", "]]") + "] like '%' + @FieldValue + '%' ");
                parameters.Add(new SqlParameter("@FieldValue", fieldValue));
            }
            // The type filter always applies, and a null SheetType is compared as ''.
            builder.Append(" and a.Type =@SheetType ");
            parameters.Add(new SqlParameter("@SheetType", (object)SheetType ?? string.Empty));
            // Without paging info, the full result is returned in no set order.
            if (info == null)
            {
                return Context.GetRecordReader(builder.ToString(), parameters.ToArray());
            }
            AutoPagerByTop top = new AutoPagerByTop(Context);
            // The query is wrapped so the ordering and the key column "Id" can be handed to the
            // pager.
            SqlTable table = new SqlTable("select * from (" + builder.ToString() + ") a where 1=1 order by a.OperDate desc ", parameters.ToArray(), "Id");
            // AutoPagerByTop rewrites the table for the page described by info, and the reader
            // runs the returned table.
            table = top.Convert(table, info);
            return Context.GetRecordReader(table);
        }
    }
}
