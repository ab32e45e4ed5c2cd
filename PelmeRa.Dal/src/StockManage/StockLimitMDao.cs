/*
 * Lists stock-limit documents with their workflow stage, and reads or writes per-branch item stock
 * targets. listByParamsD builds its query in a StringBuilder and adds an optional caller filter
 * and a bound like-search on a bracket-quoted column. When paging info is given, it hands the
 * query to AutoPagerByTop. The StockTarget methods and StockLimitDMS build literal SQL from values
 * formatted by SqlUtil.GetSQLValue and run it through Context.
 */
using System;
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data.SqlClient;
using System.Text;
namespace PelmeRa.Dal.StockManage
{
    public class StockLimitMDao : BaseDao
    {
        /// <summary>
        /// 带流程
        /// </summary>
        public IDataReader listByParamsD(IPagerInfo info, string fieldName, string fieldValue, string SheetType, string OperId, string SqlFilter)
        {
            StringBuilder sbSql = new StringBuilder();
            SqlParameter[] sqlParameters = null;
            // StageName shows the approved label once ApproveFlag is 1; otherwise it comes from
            // the workflow join below and is null when no stage matches.
            sbSql.Append(@"    select a.Id as Id
                                  ,[BranchFlag]
                                  ,a.BranchId as BranchId
                                  ,[OperId]
                                  ,[OperDate]
                                  ,[ApproveOper]
                                  ,[ApproveDate]
                                  ,[ApproveFlag]
                                  ,a.StageId as StageId
                                  ,b.OptionName as BranchFlagName
                                  ,d.Name as OperName
                                  ,e.Name as ApproveOperName
                                  ,case when(a.ApproveFlag=1) then '已审核' else m.StageName end as StageName
                              FROM StockLimit a ");
            sbSql.Append("  left join DictTable b on b.OptionId = a.BranchFlag and b.DictType = 'BranchFlag' ");
            sbSql.Append("  left join Operator d on d.Id = a.OperId  ");
            sbSql.Append("  left join Operator e on e.Id = a.ApproveOper  ");
            // The stage is matched on sheet type, the stage number held in StageId, an active
            // template (StatusFlag '1') and the template's branch. That branch is the operator's
            // branch, or its ParentId when its Property is '9'; e.g. an operator branch with
            // Property '9' and ParentId B01 uses B01's template.
            sbSql.Append(@" left join (
                                            select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                              from MultipleApproveFlow mf 
                                   left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                                   left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                                   ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = (
                                                                                                                                  select case when Property = '9' then ParentId else Id end 
                                                                                                                                    from Branch 
                                                                                                                                   where Id = (select id from branch where id = a.OperBranchId)
                                                                                                                                  )");
            sbSql.Append(" where ");
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                sbSql.Append(SqlFilter);
            }
            else
            {
                // With no SqlFilter the clause becomes 1=1, so the following "and" conditions
                // still attach to a valid where.
                sbSql.Append(" 1=1 ");
            }
            if (fieldName != "" && fieldValue != "")
            {
                // A column name cannot be bound as a parameter, so it is bracket-quoted while the
                // search value stays a parameter; sqlParameters remains null when no search
                // applies.
                sbSql.Append("and a." + QuoteColumnName(fieldName) + " like '%' + @FieldValue + '%' ");
                sqlParameters = new SqlParameter[] { new SqlParameter("@FieldValue", fieldValue ?? string.Empty) };
            }

            // Keeps only rows whose BranchFlag is '0' or '1'.
            sbSql.Append(" and (a.BranchFlag ='0' ");
            sbSql.Append(" or ");
            sbSql.Append(" (a.BranchFlag ='1' ");
            sbSql.Append("  ))  ");
            if (info == null)
                return Context.GetRecordReader(sbSql.ToString(), sqlParameters);

            AutoPager pager = new AutoPagerByTop(Context);
            // The query is wrapped in a subquery so it can be ordered by OperDate descending, with
            // Id named as the key column for the pager.
            SqlTable sqlTable = new SqlTable("select * from (" + sbSql.ToString() + ") a where 1=1 order by a.OperDate desc ", sqlParameters, "Id");
            sqlTable = pager.Convert(sqlTable, info);
            return Context.GetRecordReader(sqlTable);
        }

        /// <summary>
        /// Turns a column name into one bracketed identifier. It trims the name, removes one
        /// existing outer bracket pair while unescaping ]], then doubles every ] and re-wraps. For
        /// example, [Oper]]Id] becomes Oper]Id and then [Oper]]Id], while OperId becomes [OperId].
        /// </summary>
        private static string QuoteColumnName(string name)
        {
            string value = (name ?? string.Empty).Trim();
            if (value.Length > 1 && value.StartsWith("[") && value.EndsWith("]"))
                value = value.Substring(1, value.Length - 2).Replace("]]", "]");
            return "[" + value.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Inserts a StockTarget row for the item and branch if none exists; otherwise it
        /// overwrites MaxQty and MinQty and leaves OrderPoint untouched.
        /// </summary>
        public int InsertOrUpdateStockTarget(String branchId, string itemId, double maxQty, double minQty)
        {
            StringBuilder sbSql = new StringBuilder();
            // Placeholder 0 is itemId and 1 is branchId, so the VALUES list swaps them to match
            // the BranchId, ItemId column order.
            sbSql.Append(String.Format(@"if not exists(select 1 from StockTarget where ItemId={0} and BranchId={1})
BEGIN
INSERT INTO [StockTarget]
           ([BranchId]
           ,[ItemId]
           ,[MaxQty]
           ,[MinQty])
     VALUES
           ({1}
           ,{0}
           ,{2}
           ,{3})
END
ELSE
BEGIN
UPDATE [StockTarget]
   SET [MaxQty] ={2}
      ,[MinQty] = {3}
 WHERE  ItemId={0} and BranchId={1}
END", SqlUtil.GetSQLValue(itemId), SqlUtil.GetSQLValue(branchId), SqlUtil.GetSQLValue(maxQty), SqlUtil.GetSQLValue(minQty)));

            return Context.Execute(sbSql.ToString());


        }

        /// <summary>
        /// Updates MaxQty, MinQty and OrderPoint of an existing row only; when no row matches,
        /// nothing is inserted. The argument order is itemId first, unlike
        /// InsertOrUpdateStockTarget.
        /// </summary>
        public int UpdateStockTarget(string itemId, String branchId, Double maxQty, Double minQty,Double orderPoint)
        {
            string Sql = @"update StockTarget set MaxQty=" + SqlUtil.GetSQLValue(maxQty) + ",MinQty=" + SqlUtil.GetSQLValue(minQty) + ",OrderPoint=" + SqlUtil.GetSQLValue(orderPoint) +
                " where ItemId=" + SqlUtil.GetSQLValue(itemId) + " and BranchId=" + SqlUtil.GetSQLValue(branchId);
            return Context.Execute(Sql);
        }
        public Double StockLimitDMS(String BranchId, String ItemId)
        {
            // Runs PO_BranchItem_DMS_Analysis first, then in the same batch reads that item's DMS
            // for yesterday's date. The date is formatted as yyyy-mm-dd by style 120 and cut to
            // ten characters, and a null DMS reads as 0.
            String Sql = "EXEC PO_BranchItem_DMS_Analysis " + SqlUtil.GetSQLValue(BranchId) + "," + SqlUtil.GetSQLValue(ItemId) + 
            " ;select   isnull(DMS,0)  from BranchItemDMSAnalysis where ItemId =" + SqlUtil.GetSQLValue(ItemId) + " and BranchId=" + SqlUtil.GetSQLValue(BranchId) 
            + " AND LastStatisticsDate = CONVERT(VARCHAR(10),GETDATE()-1,120) ";
            return BaseUtil.VarToFloat(BaseUtil.VarToFloat(Context.GetScalar(Sql)));
        }
    }
}
