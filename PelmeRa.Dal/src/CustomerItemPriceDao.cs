/*
 * Handles per-customer item price rows: counting a customer/item pair, updating that pair's price
 * settings, and listing the customers that have such rows in a shape suited to a tree.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace PelmeRa.Dal
{
    public class CustomerItemPriceDao : BaseDao
    {
        public int Check(string key,string value)
        {
            // key is the CustomerId and value the ItemId; the count is 0 when the pair has no row.
            return BaseUtil.VarToInt(Context.GetScalar("select COUNT(*) from CustomerItemPrice " +
                " where CustomerId=" + SqlUtil.GetSQLValue(key) + " and ItemId=" + SqlUtil.GetSQLValue(value)));

        }

        public void UpdatePrice(string CustomerId,string ItemId,string PriceFlag,double Discount,double PreferentialPrice)
        {
            SqlParameter[] paras = {
                new SqlParameter("@CustomerId", (object)CustomerId ?? "")
            };
            // Only CustomerId is bound as a parameter. PriceFlag and ItemId go through
            // SqlUtil.GetSQLValue, and Discount and PreferentialPrice are written into the text by
            // string concatenation.
            Context.Execute("update  CustomerItemPrice set PriceFlag ="+ SqlUtil.GetSQLValue(PriceFlag) + ",Discount="+ Discount + 
                ",PreferentialPrice=" +PreferentialPrice+" where CustomerId =@CustomerId and ItemId ="+SqlUtil.GetSQLValue(ItemId), paras);
        }

        public IDataReader ListForTree(string where = "")
        {
            // The GROUP BY yields one row per customer, with an empty ParentId and a zero count as
            // fixed tree columns. The where argument is appended after "1=1", so it has to begin
            // with a connector such as "and".
            string sql = @"select CustomerId as Id,'' as ParentId,0 as count,b.Name  from CustomerItemPrice a left join Customer b on b.Id =a.CustomerId where 1=1 " +where+ " group by CustomerId,b.Name";
            return Context.GetRecordReader(sql);
        }
    }
}
