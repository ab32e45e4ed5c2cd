using System;

namespace PelmeRa.Web.Classes.Auth
{
    /// <summary>
    /// 本地授权记录（SysLocalSoftAuth）的更新语句
    /// </summary>
    public static class Sql
    {
        /// <summary>
        /// The statement stores the value enciphered with a key of the licence scheme
        /// (TellaVan.Model.EncryKeyUtil). This build holds no licence key or cipher, so no
        /// statement is made: the call refuses, and no local licence record (login date, online
        /// validation date, failure count, upload flag) is ever rewritten.
        /// </summary>
        public static string GetUpdateSysLocalAuthFormatString(string name, string shortName, string value)
        {
            throw new NotSupportedException("本地授权写入不可用：" + name);
        }
    }
}
