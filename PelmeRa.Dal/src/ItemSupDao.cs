/*
 * Reads every supplier-item pair from ItemSup as a data reader, with no filter and no parameters,
 * and leaves the reader to the caller to consume.
 */
using System.Linq;
using LanteTec.Dal;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    /// <summary>
    /// 商品供应商数据层
    /// </summary>
    public class ItemSupDao : BaseDao
    {
        /// <summary>
        /// 获取所有商品和供应商
        /// </summary>
        /// <returns></returns>
        public IDataReader GetAllItemSupIds()
        {
            string sql = "select SupplierId,ItemId from ItemSup";
            return Context.GetRecordReader(sql, null);
        }
    }
}
