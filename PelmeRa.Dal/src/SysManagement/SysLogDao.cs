/*
 * Deletes SysLog rows by a condition from the caller, and builds two usage reports from the log:
 * use counts per function name and login counts per month.
 */
#region Using

using System.Data;
using System.Data.SqlClient;

using LanteTec.Dal;

using ZalvoRa.Core;

#endregion



namespace PelmeRa.Dal.SysManagement
{
	/// <summary>
	/// SysLogDao 的摘要说明。
	/// </summary>
	public class SysLogDao:BaseDao 
	{
        #region 扩展接口

        public void DeleteByCondi(string str)
        {
            // With 1=1 in place, the caller's text is appended as further conditions and must
            // begin with a connector such as and. A null or empty str leaves the bare statement,
            // which deletes every log row.
            string sql = "delete from SysLog where 1=1";

            if (!string.IsNullOrEmpty(str))
            {
                sql += @str;
            }

            Context.Execute(sql);
        }

        public IDataReader GetFuncUsingStat()
        {
            // The name is cut before its first '['; with no '[', its first 99 characters are kept.
            // SUBSTRING from position 0 counts that position in the length, so 'Sales[2]', with
            // '[' at position 6, yields 'Sales', which is positions 1 to 5.
            string sql = @"SELECT count(1) UseCount,
substring(sl.FuncName,0, case charindex('[',sl.FuncName) when 0 then 100 else charindex('[',sl.FuncName) end) FuncName
FROM SysLog sl
group by substring(sl.FuncName,0, case charindex('[',sl.FuncName) when 0 then 100 else charindex('[',sl.FuncName) end)";
            return Context.GetRecordReader(sql);
        }

        public IDataReader GetLoginStat()
        {
            // Counts rows carrying either of two fixed login function names, per year and
            // two-digit month. Ordering by that key is chronological because the month always has
            // two digits.
            string sql = @"select (cast(datepart(year,sl.OperDate) as varchar)+ (case when (datepart(month,sl.OperDate))>=10 then (cast(datepart(month,sl.OperDate) as varchar)) else ('0'+(cast(datepart(month,sl.OperDate) as varchar))) end)) YearMonth,count(1) LoignCount from SysLog sl
where sl.FuncName in('科脉web专卖店管理软件', 'evrorix·蛙笑在线商业管理软件登录')
group by (cast(datepart(year,sl.OperDate) as varchar)+ (case when (datepart(month,sl.OperDate))>=10 then (cast(datepart(month,sl.OperDate) as varchar)) else ('0'+(cast(datepart(month,sl.OperDate) as varchar))) end))
order by (cast(datepart(year,sl.OperDate) as varchar)+ (case when (datepart(month,sl.OperDate))>=10 then (cast(datepart(month,sl.OperDate) as varchar)) else ('0'+(cast(datepart(month,sl.OperDate) as varchar))) end)) 
";
            return Context.GetRecordReader(sql);
        }

        #endregion
    }
}
