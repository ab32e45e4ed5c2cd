/*
 * Removes a receiving note's detail lines, and reads the lines whose received quantity is zero.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Purchase
{
    public class ReceivingNoteEntryDao : BaseDao
    {
        /// <summary>
        /// 根据单据ID删除明细数据
        /// </summary>
        /// <param name="KeyAsStr"></param>
        public void DeleteReceivingNoteEntry(string KeyAsStr)
        {
            // Every line of the sheet is deleted; the sheet id becomes an SQL value through
            // SqlUtil.GetSQLValue.
            Context.Execute("delete from ReceivingNoteEntry where SheetId=" + SqlUtil.GetSQLValue(KeyAsStr));
        }
        /// <summary>
        /// 判读收货数量是否存在为零的数据
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public IDataReader SelectReceiveQty(string Id)
        {
            // Returns full rows; any row means the sheet has a zero-quantity line. A NULL
            // ReceiveQty does not match =0.
            string sql = "select * from ReceivingNoteEntry where SheetId=@SheetId and ReceiveQty=0";
            return Context.GetRecordReader(sql, new SqlParameter("@SheetId", Id ?? ""));
        }
    }
}
