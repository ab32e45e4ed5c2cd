/*
 * Lists currencies for selection. Each row holds the trimmed Id and a display Name of the form
 * [Id]Name, so Id 'C1' with the name 'Cash' becomes '[C1]Cash'.
 */
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;


namespace PelmeRa.Dal.Retail
{
    /// <summary>
    /// 币别Dao
    /// </summary>
    public class CurrencyDao:BaseDao
    {
        #region 币别--查询币别列表

        /// <summary>
        /// 币别--查询币别列表
        /// </summary>
        public IDataReader GetCurrencyList()
        {
            string sql = @"select RTRIM(Id) as Id,'['+RTRIM(Id)+']'+RTRIM(Name) as Name from Currency";

            return this.Context.GetRecordReader(sql);
        }

        #endregion
    }
}
