/*
 * Reads the payments recorded against a retail sheet in RetailPay. One query totals the paid
 * amounts per currency for a return. The other lists each payment line with its sell way, payment
 * method and currency names.
 */
using System.Data;
using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;
using System.Data.SqlClient;

namespace PelmeRa.Dal.Retail
{
    /// <summary>
    ///零售支付Dao
    /// </summary>
    public class RetailPayDao:BaseDao
    {
        #region 零售退货--取得零售退货的支付形式

        /// <summary>
        /// 零售退货--取得零售退货的支付形式
        /// </summary>
        public IDataReader GetReturnMoney(string SheetId)
        {
            SqlTable result;
            // Grouping by CoinId and Name gives one row per currency with PayAmt summed; two lines
            // of 30 and 20 in the same currency give one row of 50. The comma join acts as an
            // inner join, so payments whose CoinId has no Currency row are left out.
            result = new SqlTable(@" select distinct(CoinId),sum(PayAmt) as PayAmt,b.Name
                                            from RetailPay a,Currency b
                                           where a.CoinId=b.Id  and SheetId = @SheetId group by  CoinId,Name",
                                  new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? "") });


            return Context.GetRecordReader(result);
        }

        #endregion

        #region 根据单据Id查询对应的支付方式

        /// <summary>
        /// 根据单据Id查询对应的支付方式
        /// </summary>
        public IDataReader SearchPayBySheet(string SheetId)
        {
            //组装sql
            string sql =
                   @" select 
                                  a.Sequence as Sequence,
                                  d.OptionName as SellWayName,
                                  b.Name as PayWayName,
                                  a.CardId as CardId,
                                  c.Name as CoinName,
                                  a.ExchangeRate as ExchangeRate,
                                  a.PayAmt as PayAmt
                             from RetailPay a 
                             left join Payment b on b.Id = a.PayWay  
                             left join (select * from DictTable where DictType='Sellway') d on d.OptionId = a.Sellway 
                             left join Currency c on c.Id = a.CoinId      
                            where SheetId=@SheetId ";

            // The left joins keep every payment line even when its payment method, sell way or
            // currency name is missing. The DictTable subquery limits option names to the Sellway
            // type. No order by is applied; Sequence is returned as a column.
            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@SheetId", SheetId ?? "") });
        }

        #endregion

    }
}
