/*
 * Issues sheet numbers for gift-ticket activities and checks or changes an activity's state. A
 * number is the current yyMMdd, then the type code, then a three-digit daily sequence taken from
 * the largest existing Id with that prefix. The other methods detect issued entries, run caller
 * SQL, mark an activity ended by setting ActivityStatus to '1', and return a reader that has a row
 * while the activity is open and not more than one day past its end date.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Promotion
{
    public partial class GiftTicketActivityMDao : BaseDao
    {
        /// <summary>
        /// 获取单据编号
        /// </summary>
        /// <param name="type">1:代金券;2:实物券</param>
        /// <returns></returns>
        public virtual string GetGiftTicketActivityId(string type)
        {
            // The LIKE on the date-plus-type prefix limits MAX to numbers of this type issued
            // today.
            string sql = @"SELECT MAX(Id) FROM dbo.GiftTicketActivity WHERE Id LIKE @Prefix + '%'";
            string id =BaseUtil.VarToStr(Context.GetScalar(sql,
                new SqlParameter("@Prefix", System.DateTime.Now.ToString("yyMMdd")+type)));
            // With no number yet for today and this type, the sequence starts at 001.
            if (string.IsNullOrEmpty(id))
            {
                return System.DateTime.Now.ToString("yyMMdd") + type+"001";
            }
            // The last three characters are the running sequence. For example, a largest Id ending
            // in 007 yields 008, padded back to three digits. After 999 the sequence becomes the
            // four-digit 1000.
            id = id.Substring(id.Length - 3, 3);
            return System.DateTime.Now.ToString("yyMMdd") + type + (BaseUtil.VarToInt(id) + 1).ToString().PadLeft(id.Length, '0');
        }

        /// <summary>
        /// 判断是否已领取或使用
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsUsed(string id)
        {
            // The result is true as soon as any entry for the sheet has Status '1'.
            string sql = string.Format(@"SELECT COUNT(1) FROM dbo.GiftTicketActivityEntry WHERE SheetId = {0} AND Status = '1' ", 
                SqlUtil.GetSQLValue(id));
            return BaseUtil.VarToInt(Context.GetScalar(sql)) > 0;
        }

        public virtual bool updateSendWxInfo(string sql)
        {
            // Returns true when Execute reports a value above zero.
            return BaseUtil.VarToInt(Context.Execute(sql)) > 0;
        }

        /// <summary>
        /// 手动结束当期活动
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool StopActivity(string id)
        {
            string sql = @"update GiftTicketActivity set ActivityStatus='1' where Id =@Id";
            // Id is trimmed before it is matched; a null id throws at Trim.
            return BaseUtil.VarToInt(Context.Execute(sql, new SqlParameter("@Id", id.Trim()))) > 0;
        }

        /// <summary>
        /// 判断活动是否还可以手动提前结束
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IDataReader ActivityEffects(string id)
        {
            // DATEADD keeps the activity stoppable through its whole end day. A row comes back
            // only while ActivityStatus is still '0' and the current time is before one day past
            // ActivityEndDate.
            string sql = @"select 1 from GiftTicketActivity where Id =@Id and ActivityStatus='0' and DATEADD(day,1,ActivityEndDate) >GETDATE();";
            return Context.GetRecordReader(sql, new SqlParameter("@Id", id.Trim()));
        }
    }
}
