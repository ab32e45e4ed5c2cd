/*
 * Builds the extra WHERE fragment that limits a sheet list to rows the operator may see under
 * multi-level approval. Reflection on the entity type decides whether to filter at all and which
 * columns to name. The alternatives are joined with "or" inside one bracket opened after " and ".
 * The template subquery is built once and used twice.
 */
using System;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 机构单据多级审核设置 业务逻辑
    /// </summary>
    public partial class MultiStageApproveSetupBiz : EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>
    {
        /// <summary>
        /// 单据列表的多级审核条件(以 " and " 开头, 列表别名 a): 操作员能看到已审核的单据、自己开的单据、
        /// 没有启用审核模板的单据, 以及模板上有他(本人或其角色)任一审核阶段的单据。单据类型取单号前两位,
        /// 模板范围按单据的机构(有 BranchId 取之, 否则取 OperBranchId)。没有审批阶段(StageId)的单据
        /// 不受限, 返回空串。branchFields 可另给出机构列名(如 "a.DCBranchId")。
        /// </summary>
        public virtual string GetOrderMultiSQL(Type entityType, string userId, params string[] branchFields)
        {
            // A type without a StageId property gets no condition, and a null type is handled the
            // same way.
            if (entityType == null || entityType.GetProperty("StageId") == null)
            {
                return "";
            }
            string user = SqlUtil.GetSQLValue(BaseUtil.VarToStr(userId));
            // A non-empty first branchFields entry wins. Otherwise a.BranchId is used if the type
            // has BranchId, else a.OperBranchId.
            string branch = branchFields != null && branchFields.Length > 0 && !string.IsNullOrEmpty(branchFields[0])
                ? branchFields[0]
                : (entityType.GetProperty("BranchId") != null ? "a.BranchId" : "a.OperBranchId");
            // Active templates (StatusFlag '1') for the sheet type, which is the first two
            // characters of a.Id. A template matches if it covers every branch (ScopeFlag '0') or
            // lists the sheet's branch in MultipleApproveBranch.
            string template = string.Format(@"select mat.ID from MultipleApproveTemplate mat
                      where mat.SheetType = left(a.Id, 2) and mat.StatusFlag = '1'
                        and (mat.ScopeFlag = '0' or exists (select 1 from MultipleApproveBranch mab
                                                             where mab.TemplateId = mat.ID and mab.BranchId = {0}))", branch);
            string sql = " and (a.ApproveFlag = '1'";
            // The own-sheet clause is added only when the type has an OperId column.
            if (entityType.GetProperty("OperId") != null)
            {
                sql += " or a.OperId = " + user;
            }
            sql += " or not exists (" + template + ")";
            // Flag 0 rows name the operator directly, and Flag 1 rows name a role the operator
            // holds in RoleOperRelation. The final brackets also close the one opened in the first
            // clause, so each branch of the method returns a balanced fragment.
            sql += string.Format(@" or exists (select 1 from MultipleApproveFlow maf
                      join MultipleApproveFlowOper mafo on mafo.FlowId = maf.ID
                     where maf.TemplateId in ({0})
                       and ((mafo.Flag = 0 and mafo.OperId = {1})
                         or (mafo.Flag = 1 and mafo.OperId in (select RoleId from RoleOperRelation where OperId = {1})))))", template, user);
            return sql;
        }
    }
}
