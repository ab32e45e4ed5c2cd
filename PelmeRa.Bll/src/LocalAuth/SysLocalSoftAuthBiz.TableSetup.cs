/*
 * Passes a statement the caller has built for the local authorization table to SysLocalSoftAuthDao
 * to run.
 */
using PelmeRa.Dal.LocalAuth;

namespace PelmeRa.Bll.LocalAuth
{
    public partial class SysLocalSoftAuthBiz
    {
        /// <summary>
        /// 执行本地授权表的维护语句(登录页建表)
        /// </summary>
        public virtual void LocalAuthExecute(string sql)
        {
            Get<SysLocalSoftAuthDao>().LocalAuthExecute(sql);
        }
    }
}
