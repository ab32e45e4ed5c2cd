/*
 * Maintains the gift ticket classes attached to a recharge scheme in RechargeSchemeGifts, keyed by
 * scheme id and ticket class id. InsertGiftEntry replaces one entry, DeleteEntry clears all
 * entries of a scheme, and GetExistEntry checks for one pair.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using LanteTec.Dal;


namespace PelmeRa.Dal.Vip
{
    public class RechargeSchemeGiftsDao : BaseDao
    {
        public void InsertGiftEntry(String SchemeId, String GiftTicketClsId, String GiftValidPeriodFlag, String GiftBeginDate, String GiftEndDate, String GiftBeginValidDays, String GiftValidDays)
        {
            StringBuilder text = new StringBuilder();
           // Deleting the pair before inserting, in the same batch, makes a second call for the
           // same scheme and ticket class replace the row instead of adding another.
           text.Append(" delete from RechargeSchemeGifts where SchemeId = @SchemeId and GiftTicketClsId = @GiftTicketClsId; ");

           text.Append(" INSERT INTO dbo.RechargeSchemeGifts\r\n                                ( SchemeId ,\r\n                                  GiftTicketClsId ,\r\n                                  GiftValidPeriodFlag ,\r\n                                  GiftBeginDate ,\r\n                                  GiftEndDate ,\r\n                                  GiftBeginValidDays ,\r\n                                  GiftValidDays\r\n                                )\r\n                        VALUES  ( @SchemeId,@GiftTicketClsId, @GiftValidPeriodFlag ,  @GiftBeginDate,@GiftEndDate , @GiftBeginValidDays , @GiftValidDays  )");
            // All values, dates and day counts included, are sent as strings, with null becoming
            // empty, and the server converts them to the column types.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@SchemeId", SchemeId ?? string.Empty),
                new SqlParameter("@GiftTicketClsId", GiftTicketClsId ?? string.Empty),
                new SqlParameter("@GiftValidPeriodFlag", GiftValidPeriodFlag ?? string.Empty),
                new SqlParameter("@GiftBeginDate", GiftBeginDate ?? string.Empty),
                new SqlParameter("@GiftEndDate", GiftEndDate ?? string.Empty),
                new SqlParameter("@GiftBeginValidDays", GiftBeginValidDays ?? string.Empty),
                new SqlParameter("@GiftValidDays", GiftValidDays ?? string.Empty)
            };
            Context.Execute(text.ToString(), parameters);
        }

        public void DeleteEntry(string Key)
        {
            // This removes every gift entry of the scheme, whatever its ticket class.
            string sqlText = " delete from RechargeSchemeGifts where SchemeId = @SchemeId ";
            Context.Execute(sqlText, new SqlParameter[] { new SqlParameter("@SchemeId", Key ?? string.Empty) });
        }

        public bool GetExistEntry(String SchemeId, String GiftTicketClsId)
        {
            string sqlText = "select count(1) from RechargeSchemeGifts ap where ap.SchemeId=@SchemeId and ap.GiftTicketClsId=@GiftTicketClsId ;";
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@SchemeId", SchemeId ?? string.Empty),
                new SqlParameter("@GiftTicketClsId", GiftTicketClsId ?? string.Empty)
            };
            // Returns true when at least one row matches; the count is compared as text with "0".
            return Context.GetScalar(sqlText, parameters).ToString() != "0";
        }
    }
}
