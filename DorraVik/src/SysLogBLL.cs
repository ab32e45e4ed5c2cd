/*
 * Writes operation log entries and reads the latest one through SysLogDAO. Each call uses a new
 * DAO instance.
 */
using MiraRen;
using JalnoVo;

namespace DorraVik
{
    public class SysLogBLL
    {
        /// <summary>
        /// 插入操作日志
        /// </summary>
        public void InsertSysLog(SysLog sysLog)
        {
            SysLogDAO dao = new SysLogDAO();
            dao.InsertSysLog(sysLog);
        }

        /// <summary>
        /// 最后日志
        /// </summary>
        /// <returns></returns>
        public SysLog GetLastSysLog()
        {
            SysLogDAO dao = new SysLogDAO();
            return dao.GetLastSysLog();
        }
    }
}
