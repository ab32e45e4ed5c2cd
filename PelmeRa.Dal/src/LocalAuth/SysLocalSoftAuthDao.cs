/*
 * Gives direct access to the local authorisation tables. Two methods run SQL text built by the
 * caller exactly as given; the other two read every column and row of SysLocalSoftAuth and
 * BatchAuth.
 */
using System.Data;
using LanteTec.Dal;

namespace PelmeRa.Dal.LocalAuth
{
    /// <summary>
    /// SysLocalSoftAuth的数据操作类
    /// </summary>
    public class SysLocalSoftAuthDao : BaseDao
    {
        /// <summary>
        /// LocalAuthExecute and UpdateSysLocalAuth do the same thing, so the caller's SQL text
        /// alone decides the effect.
        /// </summary>
        public void LocalAuthExecute(string sql)
        {
            Context.Execute(sql);
        }

        public void UpdateSysLocalAuth(string sql)
        {
            Context.Execute(sql);
        }

        public IDataReader GetSysLocalAuth()
        {
            string strSql = string.Format(@" select * from SysLocalSoftAuth");
            return Context.GetRecordReader(strSql);
        }
        public IDataReader GetBatchAuth()
        {
            string strSql = "select * from BatchAuth";
            return Context.GetRecordReader(strSql);
        }
    }
}
