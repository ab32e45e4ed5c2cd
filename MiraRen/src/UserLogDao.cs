/*
 * Records user operations in the userlog table through the inherited *_Sale helpers and reads them
 * back for upload, lookup and cleanup. Insert stamps each row with the current time, a new GUID in
 * Sole and Flag '0'. SearchUploadInfo returns every row still at '0', and markUpload sets one row
 * to '1' by FlowId, so an uploader reads the pending rows and then marks each one it has sent.
 * UpdateByGet and UpdateByDelete rewrite the text of the newest row for a FunId and reset its flag
 * to 0, which puts that row back in the upload queue. The search methods filter by date, operator
 * and FunId prefix, and DelHistory removes rows older than a cut-off day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using JalnoVo;
using Quanerel.Core;

namespace MiraRen
{
    public class UserLogDao : SQLiteHelper
    {
        public UserLogDao()
        {
            CreateConnectionString_Sale();
        }
        /// <summary>
        /// 插入日志表
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public bool Insert(UserLogModel models)
        {
            bool result = false;
            string sql = @"insert into userlog(funid,operid,operdate
                                                ,loginfo,sum,Flag,Sole,DutyTime) 
                                   values(@funid,@operid,@operdate
                                         ,@loginfo,@sum,@Flag,@Sole,@DutyTime) ";


            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@funid", models.FunId));
            parms.Add(new SQLiteParameter("@operid", models.operId));
            // operdate is stored as text in yyyy-MM-dd HH:mm:ss form, so text comparison orders it
            // by time. searchTimes and DelHistory rely on this when they compare it with date
            // strings.
            parms.Add(new SQLiteParameter("@operdate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            parms.Add(new SQLiteParameter("@loginfo", models.LogInfo));
            parms.Add(new SQLiteParameter("@sum", models.Sum));
            // Sole gets a fresh GUID on every call, so two inserts of the same model still differ
            // in this column.
            parms.Add(new SQLiteParameter("@Sole", System.Guid.NewGuid().ToString()));
            // Flag '0' marks the row as not yet uploaded, so SearchUploadInfo returns it until
            // markUpload sets it to '1'.
            parms.Add(new SQLiteParameter("@Flag", "0"));
            parms.Add(new SQLiteParameter("@DutyTime", models.DutyTime));
           

            // Returns true only when the insert reports at least one affected row.
            result = ExecuteNonQuery_Sale(sql, parms.ToArray()) > 0;

            return result;
        }
        /// <summary>
        /// 更新最后一个最LogInfo
        /// </summary>
        /// <param name="FunId"></param>
        /// <returns></returns>
        public bool UpdateByGet(string FunId)
        {
            bool result = false;
            // The subquery takes the flowId of the row with the latest OperDate for this FunId, so
            // only that one row is touched. In it, the first marker text is replaced by the
            // second, and flag goes back to 0 so the row is uploaded again. When the FunId has no
            // rows, the subquery yields null, nothing matches, and the method returns false.
            string sql = @"update userlog set LogInfo=REPLACE(LogInfo,'未取','已取'),flag=0   where funid=@funid and flowid=(select flowId from userlog where FunId=@funid order by OperDate desc limit 1) ";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@funid", FunId));
            result = ExecuteNonQuery_Sale(sql, parms.ToArray()) > 0;
            return result;
        }
        /// <summary>
        /// 更新最后一个最LogInfo
        /// </summary>
        /// <param name="FunId"></param>
        /// <returns></returns>
        public bool UpdateByDelete(string FunId)
        {
            bool result = false;
            // This picks the same newest row as UpdateByGet. If that row never received the second
            // marker, REPLACE leaves LogInfo unchanged. The row still matches and its flag is
            // reset, so the method returns true.
            string sql = @"update userlog set LogInfo=REPLACE(LogInfo,'已取','删除'),flag=0   where funid=@funid and flowid=(select flowId from userlog where FunId=@funid order by OperDate desc limit 1) ";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@funid", FunId));
            result = ExecuteNonQuery_Sale(sql, parms.ToArray()) > 0; 
            return result;
        }
        /// <summary>
        /// 查询未上传数据
        /// </summary>
        /// <returns></returns>
        public DataTable SearchUploadInfo()
        {
            DataTable result = new DataTable();
            string sql = @"select  FlowId
                                     ,funid
                                     ,operid  
                                     ,operdate  
                                     ,loginfo  
                                     ,sum  
                                     ,Sole
                                     ,DutyTime  
                                from UserLog 
                               where Flag='0' ";

            // The query has no parameters, so null is passed. The result includes rows reset to
            // '0' by UpdateByGet and UpdateByDelete, not only new inserts.
            result = ExecuteDataTable_Sale(sql, null);


            return result;
        }

        /// <summary>
        /// Setting flag to '1' drops the row from SearchUploadInfo. A null FlowId is bound as an
        /// empty string rather than null.
        /// </summary>
        public bool markUpload(string FlowId)
        {
            string sql = @"update userlog
                                               set flag='1'
                                             where flowid=@flowid ";
            List<SQLiteParameter> parms = new List<SQLiteParameter>();
            parms.Add(new SQLiteParameter("@flowid", FlowId ?? string.Empty));
            return ExecuteNonQuery_Sale(sql, parms.ToArray()) >0;
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<UserLogModel> search(string data, string operId, List<string> searchTypeList)
        {
            // Each filter below is added only when its argument is non-empty. With all three
            // empty, the query returns every row, newest first.
            List<UserLogModel> result = new List<UserLogModel>();
            List<SQLiteParameter> parms = new List<SQLiteParameter>();

            StringBuilder sql = new StringBuilder();
            // operid is returned as "[id]" followed by the name from wxbase.OPERATOR. Because of
            // the left join, an id with no operator row still appears: for id 1001 the value is
            // "[1001]".
            sql.Append(@" select FlowId
                                 ,funid
                                  ,'[' ||operid || ']' ||  ifnull(b.name,'')  as   operid
                                 ,operdate  
                                 ,loginfo  
                                 ,sum  
                                 ,Sole
                                 ,DutyTime  
                            from userLog A
                       LEFT JOIN wxbase.OPERATOR  B ON A.operid = B.id
                            where 1=1 ");

            if (!string.IsNullOrEmpty(data))
            {

                // The argument is parsed by BaseUtil.VarToDate and re-formatted as yyyy-MM-dd. It
                // is then written into the SQL as a literal and must equal the DutyTime text
                // exactly.
                DateTime selectDate = BaseUtil.VarToDate(data);
                sql.Append(" and DutyTime ='" + selectDate.ToString("yyyy-MM-dd") + "'  ");
            }


            if (!string.IsNullOrEmpty(operId))
            {
                sql.Append(" and operId=@operId ");
                parms.Add(new SQLiteParameter("@operId", operId));
            }


            if (searchTypeList != null && searchTypeList.Count() > 0)
            {
                // "1=2" opens a group that is false on its own, so each entry adds one OR
                // alternative. For example, {"A","B"} gives "(1=2 or FunId like @searchType0 ||
                // '%' or FunId like @searchType1 || '%')", which matches FunIds starting with A or
                // with B. A null entry is bound as an empty string.
                sql.Append(" and  ( 1=2 ");
                int index = 0;
                foreach (string searchType in searchTypeList)
                {
                    sql.Append(" or FunId like @searchType" + index + " || '%' ");
                    parms.Add(new SQLiteParameter("@searchType" + index, searchType ?? string.Empty));
                    index++;
                }

                sql.Append(") ");
            }




            sql.Append(" order by operdate desc ");

            DataTable dt = ExecuteDataTable_Sale(sql.ToString(), parms.ToArray());
            foreach (DataRow dr in dt.Rows)
            {
                // Only FunId, operId, operDate, Sum, LogInfo and DutyTime are copied into each
                // model. Sum is converted with VarToFloat and the rest with VarToStr.
                result.Add(new UserLogModel
                {
                    FunId = BaseUtil.VarToStr(dr["FunId"])
                    ,operId=BaseUtil.VarToStr(dr["operId"])
                    , operDate = BaseUtil.VarToStr(dr["operDate"])
                    ,Sum = BaseUtil.VarToFloat(dr["Sum"])
                   
                    , LogInfo = BaseUtil.VarToStr(dr["LogInfo"])
                    ,DutyTime=BaseUtil.VarToStr(dr["DutyTime"])
                });             
            }
            return result;
        }



        /// <summary>
        /// 查询落地数据
        /// </summary>
        /// <param name="searchTypeList"></param>
        /// <returns></returns>
        public List<UserLogModel> searchTimes(List<string> searchTypeList)
        {
            // Returns models with only FunId filled, one for each row logged today whose FunId
            // starts with one of the given prefixes.
            List<UserLogModel> result = new List<UserLogModel>();
            List<SQLiteParameter> parms = new List<SQLiteParameter>();

            StringBuilder sql = new StringBuilder();
            sql.Append(@" select FlowId
                                 ,funid
                            from userLog
                            where 1=1 ");


            //获取时间范围today
            string nowday = DateTime.Now.ToString("yyyy-MM-dd");
            // The range runs from midnight up to, but not including, 23:59:59. The comparison at
            // the end is strict, so a row stamped exactly 23:59:59 falls outside it.
            string beginDate = nowday + " 00:00:00";
            string endDate = nowday + " 23:59:59";

            sql.Append(" and operDate >='" + beginDate + "' and OperDate < '" + endDate + "' ");


            // This builds the same prefix OR-group as in search. A null or empty list leaves only
            // the today filter.
            if (searchTypeList != null && searchTypeList.Count() > 0)
            {
                sql.Append(" and  ( 1=2 ");
                int index = 0;
                foreach (string searchType in searchTypeList)
                {
                    sql.Append(" or FunId like @searchType" + index + " || '%' ");
                    parms.Add(new SQLiteParameter("@searchType" + index, searchType ?? string.Empty));
                    index++;
                }

                sql.Append(") ");
            }


            

            DataTable dt = ExecuteDataTable_Sale(sql.ToString(), parms.ToArray());
            foreach (DataRow dr in dt.Rows)
            {
                result.Add(new UserLogModel
                {
                    FunId = BaseUtil.VarToStr(dr["FunId"])

                });
            }



            return result;
        }


        /// <summary>
        /// 数据过期删除数据
        /// </summary>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public bool DelHistory(DateTime endDate)
        {


            // operDate is text, so this delete relies on string comparison against a bare date.
            string sql = "DELETE FROM UserLog WHERE operDate < @endDate";


            List<SQLiteParameter> parms = new List<SQLiteParameter>();

            // Only the day part of endDate is kept. Rows from earlier days sort below it and are
            // deleted. A row on endDate itself, such as one at 08:00:00, sorts above the bare date
            // and stays. The method returns false when nothing was deleted.
            parms.Add(new SQLiteParameter("@endDate", endDate.ToString("yyyy-MM-dd")));


            //真正执行
            return ExecuteNonQuery_Sale(sql, parms.ToArray()) > 0;
        }


    }


}
