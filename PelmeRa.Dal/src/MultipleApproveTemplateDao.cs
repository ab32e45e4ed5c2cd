/*
 * Resolves which approval template governs a sheet and answers questions about that template's
 * steps: which step a sheet reaches, the step before or after a given one, who may approve or edit
 * at a step, and which branches other templates already claim. Most methods build SQL text around
 * two pieces. One is the subquery from GetSqlOfRetrieveTemplateId, which picks one active template
 * per sheet type and branch. The other is the amount expression in SysSheetTemplate.SumSql,
 * fetched as a pattern whose {0} receives the quoted sheet id. Sheet type is the first two
 * characters of the sheet id. DeleteMultipleApproveTemplate removes a template together with its
 * steps, step operators and branch scope.
 */
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using ZalvoRa.Core;
using LanteTec.Dal;
using PelmeRa.Model;
using Newtonsoft.Json;

namespace PelmeRa.Dal
{
    public class MultipleApproveTemplateDao : BaseDao
    {
        /// <summary>
        /// Collects the branch ids bound to active templates of the same sheet type. When
        /// templateId is given, that template is left out, so the result shows the branches other
        /// templates already cover. A branch listed in several templates appears once per template.
        /// </summary>
        public List<string> LoadIncluedBranchIds(string templateId, string sheetType)
        {
            string otherTemplateSql = //other means other templates, not itself.
               StrUtil.IsEmpty(templateId) ? "" : "and id<>" + SqlUtil.GetSQLValue(templateId);

            List<string> includedBranchIds = new List<string>();
            IDataReader ird = Context.GetRecordReader(
                string.Format("select BranchId from MultipleApproveBranch where TemplateId in " +
                "(select id from MultipleApproveTemplate where StatusFlag = '1' and SheetType = {0} {1})",
                SqlUtil.GetSQLValue(sheetType) ,
                otherTemplateSql));
            // The using block disposes the reader once the loop ends, including when reading
            // throws.
            using (ird)
            while (ird.Read())
            {
                includedBranchIds.Add(BaseUtil.VarToStr(ird[0]));
            }
            return includedBranchIds;
        }

        /// <summary>
        /// Returns true when at least one step of the template applies to the sheet's amount,
        /// meaning its threshold is null or 0, or lies below the amount. Example: thresholds 0,
        /// 1000 and 5000 with an amount of 2000 count two steps, so the result is true.
        /// </summary>
        public bool AnyFlowAcrossThresholdAmt(string sheetId,string templateId)
        {
            // Substring throws for a sheet id shorter than two characters.
            string sheetType=sheetId.Substring (0,2);
            string sqlOfRetSheetAmt = GetSqlOfRetrieveSheetAmt(sheetType);
            // Without a SumSql for the sheet type there is no amount to compare, so the template
            // is treated as applying.
            if (StrUtil.IsEmpty(sqlOfRetSheetAmt))
            {
                return true;
            }
            string sqlOfSheetAmt = string.Format(sqlOfRetSheetAmt, SqlUtil.GetSQLValue(sheetId));

            string sql = string.Format(@"select count(1) RowsCount from MultipleApproveFlow where TemplateId = {0} and (isnull(ThreasholdAmt,0) = 0 or isnull(({1}),0) > ThreasholdAmt) "
                ,SqlUtil.GetSQLValue(templateId),sqlOfSheetAmt);

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));

            return dt.Rows.Count == 0 || BaseUtil.VarToInt(dt.Rows[0]["RowsCount"],0) > 0;
        }

        
        /// <summary>
        /// Returns the id of the template picked by GetSqlOfRetrieveTemplateId, or an empty string
        /// when no active template matches.
        /// </summary>
        public string GetTemplateIdOfSheet(string sheetType,string branchId)
        {
            string sqlOfRetTemplateId = GetSqlOfRetrieveTemplateId(sheetType, branchId);

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sqlOfRetTemplateId));
            if (dt.Rows.Count == 0)
            {
                return "";
            }
            else
            {
                return BaseUtil.VarToStr(dt.Rows[0]["TemplateId"]);
            }

        }

        /// <summary>
        /// Finds the highest step whose threshold the sheet amount passes (null or 0 thresholds
        /// always pass), then asks GetSpecCompareStageIdOfSheet for the first step above it.
        /// Example: thresholds 0, 1000 and 5000 at steps 1-3 with amount 2000: the query gives 2,
        /// step 3 exists, so 3 is returned. With amount 6000 the query gives 3, nothing lies above
        /// it, and 3 is returned.
        /// </summary>
        public int GetMaxStageIdOfSheet(string sheetId, string branchId)
        {
            string sheetType = sheetId.Substring(0, 2);
            string sqlOfRetTemplateId = GetSqlOfRetrieveTemplateId(sheetType, branchId);

            string sqlOfRetSheetAmt = GetSqlOfRetrieveSheetAmt(sheetType);
            // Formatting happens twice. The inner Format places the amount expression (or null
            // when there is none) and the template subquery. The outer Format then fills the {0}
            // left inside the amount expression with the quoted sheet id.
            string sql=string.Format(string.Format(@"
                select isnull(max(SeqNum),-1) SeqNum 
                  from MultipleApproveFlow maf 
                 where (isnull(maf.ThreasholdAmt,0) = 0 or 
                        isnull(({0}),0)> maf.ThreasholdAmt) and 
                        TemplateId in (select top 1 TemplateId from ({1}) t2)",
                StrUtil.IsEmpty(sqlOfRetSheetAmt) ? "null" : sqlOfRetSheetAmt, sqlOfRetTemplateId)
                , SqlUtil.GetSQLValue(sheetId)
                );

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));

            // When no step qualifies the value is -1, and the follow-up call then returns the
            // lowest step, since every SeqNum above -1 matches.
            int ret = dt.Rows.Count == 0 ? -1 : BaseUtil.VarToInt(dt.Rows[0]["SeqNum"], -1);

            int retofCReadId = GetSpecCompareStageIdOfSheet(sheetId, branchId, ret, ">");  
            
            if(retofCReadId != -1)
                return retofCReadId;

            return ret;
        }
        /// <summary>
        /// Works like GetMaxStageIdOfSheet, except the caller passes the amount as SQL text instead
        /// of the stored SumSql. The outer Format still replaces any {0} in that text with the
        /// sheet id.
        /// </summary>
        public int GetMaxStageIdOfSheetByAmt(string sheetId, string branchId,string  SheetAmt)
        {
            string sheetType = sheetId.Substring(0, 2);
            string sqlOfRetTemplateId = GetSqlOfRetrieveTemplateId(sheetType, branchId);
            string sql = string.Format(string.Format(@"
                select isnull(max(SeqNum),-1) SeqNum 
                  from MultipleApproveFlow maf 
                 where (isnull(maf.ThreasholdAmt,0)=0 or 
                       isnull(({0}),0)> maf.ThreasholdAmt) and 
                       TemplateId in (select top 1 TemplateId from ({1}) t2)",
                StrUtil.IsEmpty(SheetAmt) ? "null" : SheetAmt, sqlOfRetTemplateId)
                , SqlUtil.GetSQLValue(sheetId)
                );

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
            int intret = dt.Rows.Count == 0 ? -1 : BaseUtil.VarToInt(dt.Rows[0]["SeqNum"], -1);

            int retofCReadId = GetSpecCompareStageIdOfSheet(sheetId, branchId, intret, ">");
            if (retofCReadId != -1)
                return retofCReadId;

            return intret;
        }
 

        /// <summary>
        /// The shared query takes min, so this returns the lowest step number below curStageId, not
        /// necessarily the adjacent one. Example: with steps 1-3, current 3 gives 1 and current 1
        /// gives -1.
        /// </summary>
        public int GetPrevStageIdOfSheet(string sheetId, string branchId, int curStageId)
        {
            return GetSpecCompareStageIdOfSheet(sheetId, branchId, curStageId, "<");
        }

        /// <summary>
        /// Returns the smallest step number above curStageId, or -1 when curStageId is the last
        /// step.
        /// </summary>
        public int GetNextStageIdOfSheet(string sheetId, string branchId, int curStageId)
        {
            return GetSpecCompareStageIdOfSheet(sheetId, branchId, curStageId, ">");
        }

        /// <summary>
        /// compareChar is inserted into the SQL as the comparison operator; callers pass &lt; or
        /// &gt;. When no step matches, isnull yields -1. curStageId serves as the conversion
        /// fallback and as the result when no row comes back.
        /// </summary>
        private int GetSpecCompareStageIdOfSheet(string sheetId, string branchId, int curStageId, string compareChar)
        {
            string sheetType = sheetId.Substring(0, 2);
            string sqlOfRetTemplateId = GetSqlOfRetrieveTemplateId(sheetType, branchId);

            string sqlOfRetSheetAmt = GetSqlOfRetrieveSheetAmt(sheetType);
            string sheetAmt = StrUtil.IsEmpty(sqlOfRetSheetAmt) ? "null" : string.Format(sqlOfRetSheetAmt, SqlUtil.GetSQLValue(sheetId));


            string sql=
                string.Format(@"
                select isnull(min(SeqNum),-1) SeqNum 
                  from MultipleApproveFlow maf 
                 where SeqNum{3}{0}  and 
                       TemplateId in (select top 1 TemplateId from ({2}) t2)",
                    curStageId,sheetAmt,
                    sqlOfRetTemplateId, compareChar);

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
            if (dt.Rows.Count != 0)
            {
                return BaseUtil.VarToInt(dt.Rows[0]["SeqNum"],curStageId);
            }
            else
            {
                return curStageId;
            }
        }

        /// <summary>
        /// Returns the SumSql pattern of the sheet type from the first row, or an empty string when
        /// no row or column comes back. Callers treat an empty string as "no amount rule".
        /// </summary>
        private string GetSqlOfRetrieveSheetAmt(string sheetType)
        {
            IDataReader ird = Context.GetRecordReader(
                string.Format("select SumSql from SysSheetTemplate where SheetType={0}",
                SqlUtil.GetSQLValue(sheetType)));
            DataTable dt = DbUtil.ConvertTable(ird);
            if (dt.Rows.Count > 0 && dt.Columns.Count>0)
            {
                return BaseUtil.VarToStr(dt.Rows[0][0]);
            }
            return "";
        }

        /// <summary>
        /// Lists the operator ids allowed at step currentStageId of the resolved template. Rows
        /// with Flag 1 hold role ids, which RoleOperRelation expands into operators. Rows with Flag
        /// 0 hold operator ids directly. The union drops duplicates, so an operator reached both
        /// ways appears once.
        /// </summary>
        public List<string> GetAuthedOperIdsOfSheet(string branchId, string sheetType, int currentStageId)
        {
            string sqlOfRetTemplateId = GetSqlOfRetrieveTemplateId(sheetType, branchId);
            string include = string.Format(
                @"
                select OperId 
                  from RoleOperRelation 
                 where RoleId in (select OperId 
                                    from MultipleApproveFlowOper 
                                   where Flag=1 and 
                                         FlowId in(select ID 
                                                     from MultipleApproveFlow 
                                                    where SeqNum = {0} and 
                                                          TemplateId in (select top 1 TemplateId from ({1}) t2)
                                                   )
                                  )
                 union 
                select OperId 
                  from MultipleApproveFlowOper
                 where Flag=0 and
                       FlowId in (select ID 
                                    from MultipleApproveFlow 
                                   where SeqNum = {0} and 
                                         TemplateId in (select top 1 TemplateId from ({1}) t2 )
                                  )",
                currentStageId, sqlOfRetTemplateId);

            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(include));
            List<string> operIds = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                operIds.Add(BaseUtil.VarToStr(row["OperId"]));
            }
            return operIds;
        }
 
        /// <summary>
        /// Finds the sheet table through MiscDao and counts unapproved rows (ApproveFlag '0') tied
        /// to the template's branch scope. The result is true when that count is above zero.
        /// </summary>
        public bool TemplateIsUsingOfSheetType(string branchId, string sheetType,string stageId)
        {
            //只有原状态为0时，并且模板是关闭的情况下，才能关闭模板
            MiscDao md = new MiscDao();
            string branchIdFieldName = "BranchId";
            string tableName = md.GetTableNameBySheetId(sheetType);
            string sql = string.Empty;

            // These sheet tables record their branch in OperBranchId rather than BranchId, so the
            // filter switches to that column.
            if (tableName == "AlliedShopSettle"
               || tableName == "CustSettle"
               || tableName == "SupSettle"
               || tableName == "InquiryForm"
               || tableName == "PriceAdjust"
               || tableName == "Promotion"
               || tableName == "PromotionCancel")
            {
                //判断目前进行中的的单据中是否存在主过滤点为该店的，若没有，则可关闭模板；若存在，则不可关闭模板
                branchIdFieldName = "OperBranchId";
            }

            //找出还有未处理完（ApproveFlag=0）而且不在模板（状态为打开，即 StatusFlag=1）的启用范围的单据数
            sql = 
                string.Format(
                    "select count(1) from {0} where ApproveFlag='0' and ({1} in (select BranchId from MultipleApproveBranch where ScopeFlag=0 and TemplateId in (select TemplateId from ({2}))) or {1} not in )",
                tableName,branchIdFieldName,
                GetSqlOfRetrieveTemplateId(sheetType, branchId));

            return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;

        }
        /// <summary>
        /// Builds a top-1 query over two sets of active templates of the sheet type. Templates with
        /// ScopeFlag '1' that list the branch in MultipleApproveBranch get Priority 1. Templates
        /// with ScopeFlag '0' get Priority 0 with no branch check. Sorting by Priority descending
        /// makes a branch-specific template win over a general one, and the query returns no row
        /// when neither exists.
        /// </summary>
        private string GetSqlOfRetrieveTemplateId(string sheetType, string branchId)
        {
            //通过两个查找条件，把满足条件的记录置为第一，然后TOP 1的记录即为正常模板ID；
            //这样就不需要考虑，启用范围是总部却在范围包含门店的问题；
            //而且性能也大大拉高
            return string.Format(
                 @"  
            select top 1 * 
              from (
                    (select mat.ID TemplateId,1 Priority,1 ScopeFlag 
                       from MultipleApproveTemplate mat 
                      where mat.SheetType = {0} and 
                            mat.StatusFlag = '1' and 
                            mat.ScopeFlag = '1' and 
                            (select count(1) from MultipleApproveBranch mab where mab.BranchId = {1} and mab.TemplateId = mat.Id)>0
                     )
                     union 
                    (select mat.ID TemplateId,0 Priority,0 ScopeFlag 
                       from MultipleApproveTemplate mat 
                      where mat.SheetType = {0} and 
                            mat.StatusFlag = '1' and 
                            mat.ScopeFlag = '0' 
                     )
                    ) t 
             order by t.Priority desc", SqlUtil.GetSQLValue(sheetType), SqlUtil.GetSQLValue(branchId));
        }

        /// <summary>
        /// Matches the step at stageId of the resolved template where the operator is assigned
        /// directly (Flag 0) or through one of their roles (Flag 1).
        /// </summary>
        public bool IsEditableInFlow(string operId, string sheetType, string branchId, int stageId)
        {
            string sqlOfRetTemplateId = GetSqlOfRetrieveTemplateId(sheetType, branchId);
            string sql = string.Format(@"
                select maf.IsEditableInProgress 
                  FROM MultipleApproveFlow maf 
                 where maf.TemplateId in (select TemplateId 
                                            from ({0}) t3) and
                       maf.SeqNum={1} and 
                       exists (SELECT top 1 ID 
                                 from MultipleApproveFlowOper mafo 
                                where mafo.FlowId = maf.ID and 
                                      mafo.Flag = 1 and 
                                      mafo.OperId in (select RoleId 
                                                        from RoleOperRelation 
                                                       where OperId = {2} )
                               union
                               SELECT top 1 ID
                                 from MultipleApproveFlowOper mafo 
                                where mafo.FlowId = maf.ID and 
                                      mafo.Flag = 0 and 
                                      mafo.OperId = {2}
                              )",
                              sqlOfRetTemplateId,
                              stageId,
                              SqlUtil.GetSQLValue(operId)
                               );
            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
            // Only the first matching row counts. The result is true when that row's
            // IsEditableInProgress reads as "1", and false when the operator has no assignment at
            // that step.
            return dt.Rows.Count==0?false:BaseUtil.VarToStr(dt.Rows[0]["IsEditableInProgress"])=="1";

        }

        /// <summary>
        /// Uses the same operator match as IsEditableInFlow but only counts the matching steps. Any
        /// count above zero means the operator may approve.
        /// </summary>
        public bool IfCanApproveInFlow(string operId, string sheetType, string branchId, int stageId)
        {
            string sqlOfRetTemplateId = GetSqlOfRetrieveTemplateId(sheetType, branchId);
            string sql = string.Format(@"
                select count(1) 
                  FROM MultipleApproveFlow maf 
                 where maf.TemplateId in (select TemplateId 
                                            from ({0}) t3) and 
                       maf.SeqNum = {1} and 
                       exists (SELECT top 1 ID 
                                 from MultipleApproveFlowOper mafo 
                                where mafo.FlowId = maf.ID and 
                                      mafo.Flag = 1 and 
                                      mafo.OperId in (select RoleId from RoleOperRelation where OperId = {2} )
                               union
                               SELECT top 1 ID 
                                 from MultipleApproveFlowOper mafo 
                                where mafo.FlowId = maf.ID and 
                                      mafo.Flag = 0 and 
                                      mafo.OperId = {2}
                               )",
                               sqlOfRetTemplateId,
                               stageId,
                               SqlUtil.GetSQLValue(operId)
                               );
            DataTable dt = DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql));
            return (dt.Rows.Count == 0 ? false : BaseUtil.VarToInt( dt.Rows[0][0]) > 0);
        }
        /// <summary>
        /// Deletes the template first, then its step operators, steps and branch scope, each as a
        /// separate statement.
        /// </summary>
        public void DeleteMultipleApproveTemplate(string Id)
        {
            string sql = string.Format("delete from MultipleApproveTemplate where id={0}",SqlUtil.GetSQLValue(Id));
            Context.Execute(sql);
            // Operators are removed before the steps because this subquery finds flow ids through
            // MultipleApproveFlow. Deleting the steps first would leave these operator rows
            // behind.
            Context.Execute("delete from MultipleApproveFlowOper where FlowId in (select ID " +
                                                                             " from MultipleApproveFlow where TemplateId="+
                                                                             SqlUtil.GetSQLValue(Id)+")");
            Context.Execute("delete from MultipleApproveFlow where TemplateId=" + SqlUtil.GetSQLValue(Id));
            Context.Execute("delete from MultipleApproveBranch where TemplateId=" + SqlUtil.GetSQLValue(Id));
        }


    }
   }
