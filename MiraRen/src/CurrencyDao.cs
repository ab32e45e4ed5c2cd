/*
 * Loads every row of the Currency table from the base database into Currency objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 币种设置
    /// </summary>
    public class CurrencyDao : SQLiteHelper
    {
        public CurrencyDao()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// Reads all rows with no filter or order. The using block disposes the reader even when a
        /// parse below throws.
        /// </summary>
        public List<Currency> getCurrencyList()
        {
            List<Currency> currList = new List<Currency>();
            string strSql = @"select Id,
                                    Name,
                                    ExchangeRate,
                                    MaxMoney 
                               from Currency";
            using (IDataReader dr = SQLiteHelper.ExecuteReader_Base(strSql, null))
            {
                while (dr.Read())
                {
                    Currency model = new Currency();
                    model.Id = GetString(dr["Id"]);
                    model.Name = GetString(dr["Name"]);
                    model.ExchangeRate = BaseUtil.VarToFloat(dr["ExchangeRate"].ToString());
                    // An empty or NULL MaxMoney becomes 0, since DBNull prints as empty text. Any
                    // other text must be a whole number: "500" gives 500, while "12.5" makes
                    // Int32.Parse throw.
                    model.MaxMoney = (dr["MaxMoney"].ToString() == "" ? 0 : Int32.Parse(dr["MaxMoney"].ToString()));
                    currList.Add(model);
                }
            }
            return currList;
        }
    }
}
