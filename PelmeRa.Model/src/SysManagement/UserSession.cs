/*
 * Keeps one logged-in operator's session in memory: session and operator ids, login time and IP,
 * state, the chosen customer's mobile, last refresh time and an online flag. It can only be built
 * through its six-argument constructor, which stamps the refresh time and marks the session
 * online.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model.SysManagement
{
    public class UserSession
    {
        public UserSession(string sessionID, string operID, DateTime loginDate, string loginIp, string state, string custMobile)
        {
            this.SessionID  = sessionID;
            this.OperID =  operID;
            this.LoginDateTime = loginDate;
            this.LoginIP = loginIp;
            // Set to local now rather than to loginDate. The two differ whenever a caller passes
            // an earlier login time.
            this.LastRefreshDateTime = System.DateTime.Now;
            // Every new session starts online. Nothing in this class clears the flag.
            this.IsonLine = true;
            this.State = state;
            this.CustMobile = custMobile;
        }
        /// <summary>
        /// SessionID,与中间件数据库一致
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// 随着顾客的选取，存放顾客的手机号，并且后面的Session都由这个属性决定
        /// </summary>
        public string CustMobile { get; set; }

        /// <summary>
        /// 操作者ID
        /// </summary>
        public string OperID { get; set; }
        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime LoginDateTime { get; set; }
        /// <summary>
        /// 终端IP
        /// </summary>
        public string LoginIP { get; set; }
        /// <summary>
        /// 上一次刷新时间
        /// </summary>
        public DateTime LastRefreshDateTime { get; set; }
        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsonLine { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }
    }
}
