/*
 * Records which gift tickets were issued under an activity sheet, and looks up or removes those
 * entry rows. Saving builds one SQL batch that, for each DataTable row, inserts an entry row and
 * deletes the matching GiftTicket row, then runs the whole batch in one Execute call. The other
 * methods read a status for a sheet, test whether a ticket id already has an entry, and delete a
 * sheet's entries together with its GiftTicketActivity row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Promotion
{
    public class GiftTicketActivityEntryMDao : BaseDao
    {
        /// <summary>
        /// The DataTable must carry GiftTicketId, GiftBeginDate and GiftEndDate columns, and each
        /// value is sent as its string form.
        /// </summary>
        public void SaveGiftTicketActivityEntry(DataTable dt, string sheetId)
        {
            string sql = "";
            List<SqlParameter> paramList = new List<SqlParameter>();
            if (dt != null)
            {
                // Every insert in the batch shares @SheetId; a null sheetId is sent as an empty
                // string.
                paramList.Add(new SqlParameter("@SheetId", sheetId ?? ""));
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each parameter name carries the row index so that rows stay distinct. For
                    // example, row 2 uses @GiftTicketId2, @GiftBeginDate2 and @GiftEndDate2.
                    // Status is written as the literal '1', the value IsUsed counts, and SendDate
                    // is the current local time.
                    sql += string.Format(@" insert into GiftTicketActivityEntry(SheetId, GiftTicketId,Status,SendDate,GiftBeginDate,GiftEndDate )

                            VALUES  (@SheetId,@GiftTicketId{0},'{1}','{2}',@GiftBeginDate{0},@GiftEndDate{0})", 
                            i, "1",System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    paramList.Add(new SqlParameter("@GiftTicketId" + i, dt.Rows[i]["GiftTicketId"].ToString()));
                    paramList.Add(new SqlParameter("@GiftBeginDate" + i, dt.Rows[i]["GiftBeginDate"].ToString()));
                    paramList.Add(new SqlParameter("@GiftEndDate" + i, dt.Rows[i]["GiftEndDate"].ToString()));

                    // The issued ticket's GiftTicket row is deleted in the same batch, right after
                    // its entry is inserted.
                    sql = sql + " delete GiftTicket where Id= " + SqlUtil.GetSQLValue(dt.Rows[i]["GiftTicketId"].ToString());
                }
               
            }
            Context.Execute(sql, paramList.ToArray());
        }

        public void UpdateGiftTicketActivityEntry(string sql)
        {
            Context.Execute(sql);
        }

        public string SelectGiftTicketActivityEntry(string SheetId)
        {
            string sql = "select top 1 status  from GiftTicketActivityEntry where SheetId=" + SqlUtil.GetSQLValue(SheetId);
            // Reads a single row's status; with no ORDER BY, which row supplies it is not fixed
            // when a sheet has several.
            return BaseUtil.VarToStr(Context.GetScalar(sql));
        }

        public bool SelectGiftTicketId(string GiftTicketId)
        {
            string sql = "select 1 from GiftTicketActivityEntry where GiftTicketId=" + SqlUtil.GetSQLValue(GiftTicketId);
            string a = BaseUtil.VarToStr(Context.GetScalar(sql));
            // Returns true only when the scalar text is "1", meaning some entry row references the
            // ticket.
            if (a == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void DeleteGiftTicketActivityEntry(string sheetId)
        {
            // The sheet's entries are deleted before the GiftTicketActivity header, and both
            // statements go in one batch.
            string sql = string.Format(" delete GiftTicketActivityEntry where SheetId={0} ",SqlUtil.GetSQLValue(sheetId));
            sql += string.Format(" delete GiftTicketActivity where Id={0} ", SqlUtil.GetSQLValue(sheetId));
            Context.Execute(sql);
        }
    }
}
