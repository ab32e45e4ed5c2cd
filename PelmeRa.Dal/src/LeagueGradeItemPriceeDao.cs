/*
 * Writes per-grade item prices in LeagueGradeItemPrice: UpdatePrice changes the row for a grade
 * and item, and InsertPrice adds one. Here PreferentialPrice is a double and is placed into the
 * SQL text the same way as Discount.
 */
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal
{
    public class LeagueGradeItemPriceeDao : BaseDao
    {
        /// <summary>
        /// UpdatePrice
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="PriceFlag"></param>
        /// <param name="Discount"></param>
        public void UpdatePrice(string LeagueGradeId, string ItemId, string PriceFlag, double Discount, double PreferentialPrice)
        {
            // Only the grade Id is bound as a parameter, with null sent as an empty string. The
            // item Id, flag and numbers are written into the statement text.
            Context.Execute("update  LeagueGradeItemPrice set PriceFlag =" + SqlUtil.GetSQLValue(PriceFlag) + ",Discount=" + Discount + ",PreferentialPrice=" + PreferentialPrice + " where LeagueGradeId =@LeagueGradeId and ItemId =" + SqlUtil.GetSQLValue(ItemId),
                new SqlParameter[] { new SqlParameter("@LeagueGradeId", LeagueGradeId ?? "") });
        }

        /// <summary>
        /// InsertPrice
        /// </summary>
        /// <param name="LeagueGradeId"></param>
        /// <param name="ItemId"></param>
        /// <param name="PriceFlag"></param>
        /// <param name="Discount"></param>
        /// <param name="PreferentialPrice"></param>
        public void InsertPrice(string LeagueGradeId, string ItemId, string PriceFlag, double Discount, double PreferentialPrice)
        {
            // All five values are formatted through SqlUtil.GetSQLValue; none of them is bound as
            // a parameter.
            Context.Execute("  insert into LeagueGradeItemPrice(LeagueGradeId,ItemId,PriceFlag,Discount,PreferentialPrice) values(" + SqlUtil.GetSQLValue(LeagueGradeId) + "," + SqlUtil.GetSQLValue(ItemId) + "," + SqlUtil.GetSQLValue(PriceFlag) + "," + SqlUtil.GetSQLValue(Discount) + "," + SqlUtil.GetSQLValue(PreferentialPrice) + ")");
        }
    }
}
