/*
 * Records which branches may use which print templates. Adding a grant also sets the template's
 * BranchGrantFlag to '1'. Grants can be checked per template and branch, removed per template, and
 * listed for the branches that Sys_Fn_Select_OperatorBranch returns for an operator.
 */
#region Using

using System;
using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// PrintTemplateBranchGrantDao 的摘要说明。
	/// </summary>
	public class PrintTemplateBranchGrantDao:BaseDao
    {
        #region 扩展接口

        public void Save_Before(string key, string branchIds)
        {
            // branchIds is stored as one BranchId value in one new row, and the insert and the
            // flag update run as two separate Execute calls. Nothing here rejects a duplicate
            // pair; IsExistsBranchGrant reports whether a pair already exists.
            Context.Execute("insert into PrintTemplateBranchGrant(TemplateId,BranchId)values(" + SqlUtil.GetSQLValue(key) + "," + SqlUtil.GetSQLValue(branchIds) + ")");
            SqlParameter[] parms = { new SqlParameter("@Id", key ?? string.Empty) };
            Context.Execute("update  InvoicePrintTemplate set BranchGrantFlag='1' where Id=@Id", parms);

        }

        public bool IsExistsBranchGrant(string TemplateId, string branchId)
        {
            bool exisitflag = false;

            string sql = "select count(1) from PrintTemplateBranchGrant where TemplateId=@TemplateId and BranchId=@BranchId";
            SqlParameter[] parms = { new SqlParameter("@TemplateId", TemplateId ?? string.Empty),
                                     new SqlParameter("@BranchId", branchId ?? string.Empty) };
            // The count passes through ToString and Convert.ToInt32, so any count above zero means
            // the grant exists.
            if (Convert.ToInt32(Context.GetScalar(sql, parms).ToString()) > 0)
            {
                exisitflag = true;
            }
            return exisitflag;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="TemplateId"></param>
        public void delete(string TemplateId)
        {
            // Removes every branch grant of the template, while the template's BranchGrantFlag in
            // InvoicePrintTemplate keeps its value.
            Context.Execute("delete from PrintTemplateBranchGrant where TemplateId=" + SqlUtil.GetSQLValue(TemplateId));
        }


        public IDataReader GetDT(string OperId)
        {
            // Returns one TemplateId row per matching grant, so a template granted to several of
            // the operator's branches appears more than once.
            string sql = " select TemplateId from PrintTemplateBranchGrant where BranchId in ( SELECT * FROM Sys_Fn_Select_OperatorBranch(@OperId)) ";
            SqlParameter[] parms = { new SqlParameter("@OperId", OperId ?? string.Empty) };
                
            return Context.GetRecordReader(sql, parms);
        }

        #endregion

    }
}
