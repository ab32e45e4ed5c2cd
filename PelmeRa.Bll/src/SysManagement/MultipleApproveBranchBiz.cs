/*
 * Replaces the set of branches a multi-level approval template applies to. The DAO deletes the
 * template's rows, then one row per branch id is inserted with parameterised SQL.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 多级审核模板适用机构 业务逻辑
    /// </summary>
    public partial class MultipleApproveBranchBiz : EntityBiz<MultipleApproveBranchBiz, MultipleApproveBranch>
    {
        /// <summary>
        /// 模板的适用机构换成branchIds
        /// </summary>
        public virtual void SetScopeBranches(int templateId, List<string> branchIds)
        {
            // Deleting first makes this a full replacement; an empty list leaves the template with
            // no branches.
            Get<MultipleApproveBranchDao>().DeleteScopeBranchesOfTemplate(templateId);
            foreach (string branchId in branchIds)
            {
                // Each branch id is inserted as given, one statement per entry.
                Session.Execute("insert into MultipleApproveBranch (TemplateId, BranchId) values (@TemplateId, @BranchId)",
                    new SqlParameter("@TemplateId", templateId), new SqlParameter("@BranchId", branchId));
            }
        }
    }
}
