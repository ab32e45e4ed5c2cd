/*
 * Manages bulletin messages in the BulletinContent table: inserting, listing newest first,
 * deleting by FlowId and marking them read. It also keeps bookkeeping on the ts_t_transtype_info
 * row whose funname is 'BulletinContentEntity'. GetBulletinContentMaxFlowId reads the maxFlowId
 * value that UpdateBulletinContentMaxFlowId last wrote to that row. Each write method returns true
 * only when at least one row was affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using Quanerel.Core;
using JalnoVo;

namespace MiraRen
{
    public class BulletinContentDao : SQLiteHelper
    {
        public BulletinContentDao()
        {
            CreateConnectionString_Base();
        }

        /// <summary>
        /// Inserts one bulletin taken from the object's fields. ReadFlag is always written as '0',
        /// so every new row starts unread whatever the object holds.
        /// </summary>
        public bool InsertBulletinContent(JalnoVo.BulletinContent bulletinContent)
        {
            bool isSuccess = false;
            String sSql = @"insert into BulletinContent('FlowId','Ttitle','Content','Oper','OperDate','ExpiryDate','ReadFlag')
         values(@FlowId,@Ttitle,@Content,@Oper,@OperDate,@ExpiryDate,'0')";

            List<SQLiteParameter> param = new List<SQLiteParameter>();
            param.Add(new SQLiteParameter("@FlowId", bulletinContent.FlowId));
            param.Add(new SQLiteParameter("@Ttitle", bulletinContent.Ttitle));
            param.Add(new SQLiteParameter("@Content", bulletinContent.Content));
            param.Add(new SQLiteParameter("@Oper", bulletinContent.Oper));
            param.Add(new SQLiteParameter("@OperDate", bulletinContent.OperDate));
            param.Add(new SQLiteParameter("@ExpiryDate", bulletinContent.ExpiryDate));

            isSuccess = ExecuteNonQuery_Base(sSql, param.ToArray()) > 0;
            return isSuccess;
        }

        /// <summary>
        /// Does the same insert as the object overload, but takes the values separately. Id is
        /// stored as FlowId, and the dates are passed as the caller's strings without any
        /// conversion.
        /// </summary>
        public bool InsertBulletinContent(int Id, string Ttitle, string Content, string Oper, string OperDate, string ExpiryDate)
        {
            bool isSuccess = false;
            String sSql = @"insert into BulletinContent('FlowId','Ttitle','Content','Oper','OperDate','ExpiryDate','ReadFlag')
         values(@FlowId,@Ttitle,@Content,@Oper,@OperDate,@ExpiryDate,'0')";
            List<SQLiteParameter> param = new List<SQLiteParameter>();
            param.Add(new SQLiteParameter("@FlowId", Id));
            param.Add(new SQLiteParameter("@Ttitle", Ttitle));
            param.Add(new SQLiteParameter("@Content", Content));
            param.Add(new SQLiteParameter("@Oper", Oper));
            param.Add(new SQLiteParameter("@OperDate", OperDate));
            param.Add(new SQLiteParameter("@ExpiryDate", ExpiryDate));


            isSuccess = ExecuteNonQuery_Base(sSql, param.ToArray()) > 0;
            return isSuccess;
        }


        /// <summary>
        /// Removes every row with that FlowId. It returns false when no row has that FlowId.
        /// </summary>
        public bool DeleteBulletinContent(int Id)
        {
            bool isSuccess = false;
            String sSql = @"delete from BulletinContent where FlowId = @FlowId ";

            List<SQLiteParameter> param = new List<SQLiteParameter>();
            param.Add(new SQLiteParameter("@FlowId", Id));

            isSuccess = ExecuteNonQuery_Base(sSql, param.ToArray()) > 0;
            return isSuccess;
        }


        /// <summary>
        /// Reads maxFlowId from the 'BulletinContentEntity' bookkeeping row and converts the scalar
        /// result with BaseUtil.VarToInt.
        /// </summary>
        public int GetBulletinContentMaxFlowId()
        {
            string sSql = string.Format(@"select maxFlowId  from  ts_t_transtype_info  where funname='BulletinContentEntity'");
            return BaseUtil.VarToInt(ExecuteScalar_Base(sSql, null));
        }

        /// <summary>
        /// Records the run on the bookkeeping row: count goes to lastcount, maxFlowId is stored,
        /// the current local time goes to lastdate, and the time since dtStart goes to lasttime. It
        /// returns false if the row does not exist.
        /// </summary>
        public bool UpdateBulletinContentMaxFlowId(int maxFlowId, DateTime dtStart, int count)
        {
            bool isSuccess = false;
            DateTime dtEnd = DateTime.Now;
            String sSql = @"update ts_t_transtype_info set lastdate=@end_date,lastcount=@count,lasttime=@time,maxFlowId=@maxFlowId where funname='BulletinContentEntity' ";

            List<SQLiteParameter> param = new List<SQLiteParameter>();
            param.Add(new SQLiteParameter("@count", count));
            param.Add(new SQLiteParameter("@end_date", dtEnd.ToString("yyyy-MM-dd HH:mm:ss.fff")));
            // Elapsed time is measured in milliseconds. For example, a dtStart of 10:00:00.000 and
            // a current time of 10:00:02.500 store 2500.
            param.Add(new SQLiteParameter("@time", (dtEnd - dtStart).TotalMilliseconds));
            param.Add(new SQLiteParameter("@maxFlowId", maxFlowId));

            isSuccess = ExecuteNonQuery_Base(sSql, param.ToArray()) > 0;
            return isSuccess;
        }
        /// <summary>
        /// Returns all bulletins in descending FlowId order, so the highest FlowId comes first.
        /// </summary>
        public List<BulletinContent> LoadAll()
        {
            String sSql = @"select FlowId,
                                    Ttitle,
                                    Content,
                                    Oper,
                                    OperDate,
                                    ExpiryDate,
                                    ReadFlag 
                               from BulletinContent 
                              where 1=1 order by FlowId desc";
            List<BulletinContent> iList = new List<BulletinContent>();
            using (IDataReader dr = ExecuteReader_Base(sSql, null))
            {
                while (dr.Read())
                {
                    BulletinContent info = new BulletinContent();
                    // FlowId is read as an integer. All the other columns, including the two dates
                    // and ReadFlag, are kept as strings.
                    info.FlowId = GetInt32(dr["FlowId"]);
                    info.Ttitle = GetString(dr["Ttitle"]);
                    info.Content = GetString(dr["Content"]);
                    info.Oper = GetString(dr["Oper"]);
                    info.OperDate = GetString(dr["OperDate"]);
                    info.ExpiryDate = GetString(dr["ExpiryDate"]);
                    info.ReadFlag = GetString(dr["ReadFlag"]);
                    iList.Add(info);
                }
            }
            return iList;
        }
        /// <summary>
        /// Works like Branch filtering: the where text follows "where 1=1", so it must be empty or
        /// begin with "and", for example " and ReadFlag='0'".
        /// </summary>
        public DataTable GetList(string where)
        {
            string sSql = " select * from BulletinContent where 1=1 " + where;
            return ExecuteDataTable_Base(sSql, null);
        }

        /// <summary>
        /// Sets ReadFlag to 1 on the row or rows with the given FlowId. It returns false when no
        /// such row exists.
        /// </summary>
        public bool SetBulletinContentRead(int FlowId)
        {
            bool isSuccess = false;
            String sSql = @"update BulletinContent set ReadFlag=1 where FlowId=@FlowId";

            List<SQLiteParameter> param = new List<SQLiteParameter>();
            param.Add(new SQLiteParameter("@FlowId", FlowId));

            isSuccess = ExecuteNonQuery_Base(sSql, param.ToArray()) > 0;
            return isSuccess;
        }

    }
}
