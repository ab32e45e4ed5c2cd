/*
 * Manages which branches a commission scheme covers through SchemeBranch link rows: it lists the
 * linked branches with address and property name, checks one scheme-branch pair, and deletes every
 * link of a scheme. The queries return data readers, and a null id is sent as an empty string
 * instead of NULL.
 */
using System;
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Retail
{
    public class SchemeBranchDao:BaseDao
    {
        /// <summary>
        /// 获取方案下的部门列表
        /// </summary>
        /// <param name="SchemeId">方案ID</param>
        /// <returns>部门数据读取器</returns>
        public IDataReader GetBranchList(String SchemeId)
        {
            // The property name comes from DictTable options of type 'Property' matched to
            // Branch.Property. A branch with no matching option, or a link whose branch row is
            // gone, still yields a row, with the missing columns null.
            string SQL = @"SELECT b.Id as BranchId,s.FlowId,b.Name as BranchName,d.Name as PropertyName,b.Addr 
                            FROM SchemeBranch s LEFT JOIN dbo.Branch b ON s.BranchId = b.Id LEFT JOIN 
                            (select OptionId as Id, OptionName as Name from DictTable where DictType = 'Property') d 
                            ON b.Property = d.Id WHERE s.SchemeId =@SchemeId ";
            return Context.GetRecordReader(SQL, new SqlParameter[] { new SqlParameter("@SchemeId", (object)SchemeId ?? string.Empty) });          
        }
        /// <summary>
        /// 根据方案ID和部门ID进行搜索
        /// </summary>
        /// <param name="SchemeId">方案ID</param>
        /// <param name="BranchId">部门ID</param>
        /// <returns>部门数据读取器</returns>
        public IDataReader GetBranchByIdDao(String SchemeId,String  BranchId)
        {
            string SQL = @"SELECT * FROM SchemeBranch WHERE SchemeId = @SchemeId AND BranchId=@BranchId";
            // Both ids must match, so an empty reader means the pair is not linked.
            return Context.GetRecordReader(SQL, new SqlParameter[] { new SqlParameter("@SchemeId", (object)SchemeId ?? string.Empty), new SqlParameter("@BranchId", (object)BranchId ?? string.Empty) });
        }
        /// <summary>
        /// 根据方案ID删除部门
        /// </summary>
        public void DeleteBranchBySchemeId(string SchemeId)
        {
            string strSQL = "delete SchemeBranch where SchemeId = @SchemeId";
            // Execute's result is discarded, so the caller cannot tell how many links were
            // removed, and a scheme with no links raises no error.
            Context.Execute(strSQL, new SqlParameter[] { new SqlParameter("@SchemeId", (object)SchemeId ?? string.Empty) });
        }
        #region 根据方案获取部门信息
        /// <summary>
        /// 根据方案获取部门信息
        /// </summary>
        public IDataReader GetBranchInfoBySchemeIdDao(string SchemeId)
        {
            IDataReader stkReader;
            try
            {
                // Returns only the id and name of each linked branch, a narrower form of
                // GetBranchList. A link whose branch row is gone gives a row with both columns
                // null.
                string strSQL = @"SELECT b.Id as BranchId,b.Name as BranchName FROM dbo.SchemeBranch a LEFT JOIN dbo.Branch b ON a.BranchId=b.Id where SchemeId=@SchemeId";
                stkReader=Context.GetRecordReader(strSQL, new SqlParameter[] { new SqlParameter("@SchemeId", (object)SchemeId ?? string.Empty) }); 
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return stkReader;
        }
        #endregion
    }
}
