/*
 * Removes every branch-scope row of one approval template with a single delete on
 * MultipleApproveBranch, filtered by TemplateId.
 */
using System.Linq;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;


namespace PelmeRa.Dal
{
    public class MultipleApproveBranchDao : BaseDao
    {
        public void DeleteScopeBranchesOfTemplate(int templateId)
        {
            Context.Execute(
                string.Format("delete from MultipleApproveBranch where TemplateId={0}",
                templateId)
                );
        }
    }
}
