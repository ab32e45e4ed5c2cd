/*
 * Stores and reads entries of the SysLog table through the _Sale helper calls, which the
 * constructor prepares with CreateConnectionString_Sale. InsertSysLog writes one entry and binds
 * every column as a named parameter. GetLastSysLog fetches the newest entry with LogType 0 and a
 * non-null DutyTime, and copies its columns onto a SysLog. When no row matches, the caller gets a
 * SysLog holding its default field values, not null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using JalnoVo;
using Quanerel.Core;

namespace MiraRen
{
    public class SysLogDAO : SQLiteHelper
    {
        public SysLogDAO()
        {
            CreateConnectionString_Sale();
        }

        /// <summary>
        /// The nine parameters match the nine placeholders in the insert one to one, and each takes
        /// the SysLog property of the same name.
        /// </summary>
        public void InsertSysLog(SysLog sysLog)
        {
            List<SQLiteParameter> listParam = new List<SQLiteParameter>();
            string sql = @"insert into SysLog (BranchId,OperId,OperName,OperDate,LogType,FuncName,Description,TransFlag,DutyTime) values(@BranchId,@OperId,@OperName,@OperDate,@LogType,@FuncName,@Description,@TransFlag,@DutyTime)";
            listParam.Add(new SQLiteParameter("@BranchId", sysLog.BranchId));
            listParam.Add(new SQLiteParameter("@OperId", sysLog.OperId));
            listParam.Add(new SQLiteParameter("@OperName", sysLog.OperName));
            listParam.Add(new SQLiteParameter("@OperDate", sysLog.OperDate));
            listParam.Add(new SQLiteParameter("@LogType", sysLog.LogType));
            listParam.Add(new SQLiteParameter("@FuncName", sysLog.FuncName));
            listParam.Add(new SQLiteParameter("@Description", sysLog.Description));
            listParam.Add(new SQLiteParameter("@TransFlag", sysLog.TransFlag));
            listParam.Add(new SQLiteParameter("@DutyTime", sysLog.DutyTime));
            ExecuteNonQuery_Sale(sql, listParam.ToArray());
        }

        /// <summary>
        /// 查询最后的日志
        /// </summary>
        /// <returns></returns>
        public SysLog GetLastSysLog()
        {
            SysLog sysLogs = new SysLog();
            // Sorting on operdate descending and then applying limit 0,1 (offset 0, count 1)
            // yields at most one row, the latest by OperDate. Rows with another LogType or with a
            // null dutytime are excluded before the sort.
            string sql = @" SELECT * FROM SysLog  where LogType=0 and dutytime is not null ORDER BY operdate DESC limit 0,1;";
            using (IDataReader reader = ExecuteReader_Sale(sql))
            {
                // Because of the limit, the loop body runs at most once. With no matching row it
                // never runs, and the freshly built SysLog is returned unchanged.
                while (reader.Read())
                {
                    sysLogs.BranchId = GetString(reader["BranchId"]);
                    sysLogs.LogType = GetString(reader["LogType"]);
                    sysLogs.OperId = GetString(reader["OperId"]);
                    sysLogs.OperName = GetString(reader["OperName"]);
                    sysLogs.OperDate = GetString(reader["OperDate"]);
                    sysLogs.FuncName = GetString(reader["FuncName"]);
                    sysLogs.Description = GetString(reader["Description"]);
                    sysLogs.DutyTime = GetString(reader["DutyTime"]);
                    // TransFlag is read as text first and then converted to an int through
                    // BaseUtil.VarToInt.
                    sysLogs.TransFlag = BaseUtil.VarToInt(GetString(reader["TransFlag"]));
                }
            }
            return sysLogs;
        }
    }
}
