/*
 * Changes GiftTicket rows in bulk from a key list that the caller builds: it marks them with
 * Status '9', deletes them, or reads back their Id and Status.
 */
using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;
using ZalvoRa.Core; 
using System.Text;
namespace PelmeRa.Dal.Promotion
{
    public class GiftTicketMDao : BaseDao
    {
        /// <summary>
        /// 销毁多个选中的行
        /// </summary>
        /// <param name="keys">多个行</param>       
        public void DestroyListD(string keys)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" UPDATE  GiftTicket ");
            sql.Append(" set  Status = '9' ");
            // keys goes into the IN list as given, so it must already be a comma-separated list of
            // SQL literals, such as '1','2'.
            sql.Append(" where   Id in (" + keys + ") ");
            Context.Execute(sql.ToString());
        }

        /// <summary>
        /// 删除多个选中的行
        /// </summary>
        /// <param name="keys"></param>
        public void DeleteListD(string keys)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" delete  GiftTicket ");
            // Same key format as DestroyListD, but the rows are removed instead of being marked.
            sql.Append(" where   Id in (" + keys + ") ");
            Context.Execute(sql.ToString());
        }

        /// <summary>
        /// 查询符合条件的接单
        /// </summary>
        /// <param name="keys">id拼接</param>
        /// <returns></returns>
        public IDataReader GetListByKeys(string keys)
        {
            // Here the list is wrapped in one outer pair of quotes, so the caller passes the inner
            // form: a','b produces in('a','b').
            string sql = string.Format(@"select Id,[Status] from GiftTicket where Id in('{0}')", keys);
            return Context.GetRecordReader(sql);
        }
    }
}
