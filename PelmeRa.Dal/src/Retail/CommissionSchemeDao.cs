/*
 * Reads commission schemes: one query lists schemes with their branch names under a caller-built
 * condition, the other fetches one scheme by id, and both hand back a data reader that the caller
 * reads and disposes.
 */
using System;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Retail
{
    public class CommissionSchemeDao : BaseDao
    {
        #region 提成方案列表
        public IDataReader GetCommissionSchemeInfo(IPagerInfo info, string SqlFilter)
        {
            IDataReader ChlReader;
            try
            {
                // SqlFilter follows WHERE verbatim and must be a full condition, so empty text
                // leaves a bare WHERE and the query fails. The LEFT JOINs give one row per linked
                // branch: a scheme with three branches appears three times, and one with no branch
                // appears once with BranchName null.
                string strSQL = string.Format(@"SELECT   A.Id
		                                                ,A.Name
                                                        ,A.Type
		                                                ,C.Name as BranchName 
			                                            FROM CommissionScheme A
                                   LEFT JOIN SchemeBranch B ON A.Id=B.SchemeId 
			                       LEFT JOIN Branch C ON B.BranchId=C.Id
                                   where {0}", SqlFilter);

                ChlReader = Context.GetRecordReader(strSQL, null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ChlReader;

        }
        #endregion
        #region  根据方案ID获取方案信息
        public IDataReader GetSchemeInfoByIdDao(String SchemeId)
        {
            IDataReader stkReader;
            try
            {
                string strSQL = @"SELECT * FROM CommissionScheme A where Id=@SchemeId";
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
