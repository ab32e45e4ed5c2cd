/*
 * Maintains invoice print templates: deletes one by Id, inserts or updates one, reads its detail
 * row height, and clears the default mark on all other templates. Save and UpdateDefaultTemplate
 * both reset DefaultValue to '0' on every template except the given Id. After Save with
 * defaultFlag "1", the saved template is therefore the only one marked '1'.
 */
#region Using

using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// InvoicePrintTemplateDao 的摘要说明。
	/// </summary>
	public class InvoicePrintTemplateDao:BaseDao
    {
        #region 扩展接口

        public void Delete(string key)
        {
            Context.Execute("delete from InvoicePrintTemplate where Id=" + SqlUtil.GetSQLValue(key));
        }

        public void Save(bool insertFlag, string Id, string name, string context, string branchGrantFlag, string defaultFlag,decimal DetailItemRowHeight)
        {
            string sql = string.Empty;
            // insertFlag picks the statement. The update form ends with a semicolon so that the
            // optional reset statement can be appended to the same batch.
            if (insertFlag)
            {
                sql = @"insert into InvoicePrintTemplate(Id,Name,Context,BranchGrantFlag,DefaultValue,DetailItemRowHeight) values(@Id,@Name,@Context,@BranchGrantFlag,@DefaultValue,@DetailItemRowHeight)";
            }
            else
            {
                sql = @" update InvoicePrintTemplate set name=@Name,context=@Context,BranchGrantFlag=@BranchGrantFlag,DefaultValue=@DefaultValue
                               ,DetailItemRowHeight=@DetailItemRowHeight where Id=@Id;";
            }
            // When this template becomes the default, every other template is reset to '0' in the
            // same Execute call, reusing the @Id parameter. Any other defaultFlag value leaves the
            // other templates untouched.
            if (defaultFlag == "1")
            {
                sql += @" update InvoicePrintTemplate set DefaultValue='0' where id <>@Id";
            }
            SqlParameter[] parms = { new SqlParameter("@Id", Id ?? string.Empty),
                                     new SqlParameter("@Name", name ?? string.Empty),
                                     new SqlParameter("@Context", context ?? string.Empty),
                                     new SqlParameter("@BranchGrantFlag", branchGrantFlag ?? string.Empty),
                                     new SqlParameter("@DefaultValue", defaultFlag ?? string.Empty),
                                     new SqlParameter("@DetailItemRowHeight", DetailItemRowHeight) };
            Context.Execute(sql, parms);
        }

        /// <summary>
        ///  动态行高
        /// </summary>
        /// <param name="tempId"></param>
        /// <returns></returns>
        public decimal GetRowHeight(string tempId)
        {
            SqlParameter[] parms = { new SqlParameter("@Id", tempId ?? string.Empty) };
            // Reads the DetailItemRowHeight that Save stores and converts it to decimal with
            // BaseUtil.VarToDecimal.
            return BaseUtil.VarToDecimal(Context.GetScalar(
                @"select DetailItemRowHeight from InvoicePrintTemplate where Id=@Id", parms));
        }

        /// <summary>
        /// Performs the same reset that Save appends when defaultFlag is "1", but as a separate
        /// statement, and it does not change the named template itself.
        /// </summary>
        public void UpdateDefaultTemplate(string key)
        {
            Context.Execute("update InvoicePrintTemplate set DefaultValue='0' where id <>" + SqlUtil.GetSQLValue(key));
        }

        #endregion
    }
}
