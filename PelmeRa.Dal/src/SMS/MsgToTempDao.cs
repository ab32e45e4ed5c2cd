/*
 * Stages SMS recipients in Msg_To_Temp. SaveMsgToTemp copies rows from a caller's query and stamps
 * them with the current time. IsExitsMobleTo counts a staged content and mobile pair, and Delete
 * removes rows older than a given time.
 */
namespace PelmeRa.Dal.SMS
{
    using System.Linq;
    using ZalvoRa.Core;
    using System.Data.SqlClient;
    using LanteTec.Dal;

    public class MsgToTempDao : BaseDao
    {
        public void SaveMsgToTemp(string sql)
        {
            // The caller's query becomes a derived table and must expose Mobile, Content and
            // OperId. DISTINCT applies to the whole selected row, so one mobile with two contents
            // still yields two rows.
            sql = "select distinct(Mobile),Content,GETDATE(),OperId from(" + sql + ") as ShowTable";

            string sqlInto = string.Format("insert into Msg_To_Temp([Msg_To],Msg_Title,Msg_Time,Msg_User_No) {0}", sql);
           
            Context.Execute(sqlInto);
        }
        /// <summary>
        /// 判断是否存在手机号码
        /// </summary>
        /// <param name="content"></param>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public int IsExitsMobleTo(string content, string mobile)
        {
            string sql = "select COUNT(*) from Msg_To_Temp where Msg_Title=@Content and Msg_To=@Mobile";
            SqlParameter[] parameters = new SqlParameter[]
            {
                new SqlParameter("@Content", (object)content ?? string.Empty),
                new SqlParameter("@Mobile", (object)mobile ?? string.Empty)
            };
            // Returns the raw count, so 0 means the pair is not staged. Null arguments are
            // compared as empty strings.
            return BaseUtil.VarToInt(Context.GetScalar(sql, parameters));
        }

        public void Insert(string sql)
        {
            Context.Execute(sql);
        }

        public void Delete(string time)
        {
            // Removes rows whose Msg_Time, which SaveMsgToTemp sets with GETDATE(), is earlier
            // than time.
            Context.Execute("delete from Msg_To_Temp where Msg_Time<" + SqlUtil.GetSQLValue(time));
        }
    }
}
