/*
 * Tracks which user name is signed in on which SignalR connection and allows one connection per
 * user through a confirm-and-kick handshake. The online list lives in a shared cache entry. Every
 * method that changes it takes the static lock, reads the list through the OnLineUserList getter,
 * changes the backing field and writes the whole list back. A second login sends ConfirmOnLine to
 * the existing client and Wait to the newcomer. KillFirstMan then logs out the older connections
 * and registers the caller, and a disconnect drops the caller's entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElleRio;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using LogConfig;
using Microsoft.AspNet.SignalR;
using SessionRedis;
using SessionRedis.Config;

namespace PelmeRa.Web.SignalR
{
    public class MessageHub : Hub
    {
        #region 连接信息
        /// <summary>
        /// 当某个用户有新的连接时调用
        /// </summary>
        /// <returns></returns>
        public override Task OnConnected()
        {
            LogHelper.SetDebugLogAsync("创建连接成功...连接Id=" + Context.ConnectionId);
            return base.OnConnected();
        }

        #region 检查登录
        /// <summary>
        /// 检查
        /// </summary>
        /// <param name="form"></param>
        public void CheckIsLogin(dynamic form)
        {

			LogHelper.SetDebugLogAsync("检测是否已经有人登录...连接Id=" + Context.ConnectionId);
            //获取用户Id
            string userId = form.userName;
            string macaddress = form.macaddress;

            //判断是否已经有人登录该账户
            lock (_OnLineUserLock)
            {
            // These are entries for the same user on other connections. The caller's own
            // connection is excluded, so a repeated call from one client does not count as a
            // duplicate.
            List<OnLineUserInfo> list = OnLineUserList.FindAll(u => u.ConnectionId != Context.ConnectionId && u.UserId == userId);
            if (list.Count > 0)
            {
                //有则问第一个用户是否要踢掉用户
                Clients.Client(list[0].ConnectionId).ConfirmOnLine(list[0].ConnectionId, Context.ConnectionId);
                // The newcomer is told to wait, with 5 and the existing connection id passed
                // along, and it is not added to the list here.
                Clients.Client(Context.ConnectionId).Wait(Context.ConnectionId, 5, list[0].ConnectionId);
            }
            else
            {
                OnLineUserInfo userInfo = new OnLineUserInfo
                {
                    ConnectionId = Context.ConnectionId,
                    UserId = userId,
                    Macaddress = macaddress,
                };
                // Adding to the backing field works because the getter above just assigned it, and
                // the whole list is then written back under the same key.
                _OnLineUserList.Add(userInfo);
                CacheManager.Set("OnLineUserInfo", _OnLineUserList, new TimeSpan(2, 0, 0));
                Clients.Client(Context.ConnectionId).Login(Context.ConnectionId);
            }
            }
        }
        #endregion

        /// <summary>
        /// 更新ConnectionId
        /// </summary>
        /// <param name="currConnectionId"></param>
        /// <param name="oldConnId"></param>
        public void UpdataConnectionId(string currConnectionId, string oldConnId)
        {
            //更新在线用户列表ConnectionId
            lock (_OnLineUserLock)
            {
            // SingleOrDefault throws if more than one entry carries the old id, and with no match
            // nothing is changed or saved.
            OnLineUserInfo userInfo = OnLineUserList.SingleOrDefault(u => u.ConnectionId == oldConnId);
            if (userInfo != null)
            {
                userInfo.ConnectionId = currConnectionId;

                CacheManager.Set("OnLineUserInfo", _OnLineUserList, new TimeSpan(2, 0, 0));
            }
            }
        }

        #region 确认踢掉指定客户端

        /// <summary>
        /// 有用户登录询问第一个用户是否要踢掉用户
        /// </summary>
        /// <param name="removeConnectionId">要踢掉的用户的连接ID</param>
        /// <param name="currConnectionId">当前登录用户的连接ID</param>
        /// <param name="form"></param>
        public void ConfirmKill(string removeConnectionId, string currConnectionId, dynamic form)
        {
            // This only relays the question to the new connection, and the list is not touched
            // until that client calls KillFirstMan.
            Clients.Client(currConnectionId).IsKillFirstMan(removeConnectionId);
        }
        /// <summary>
        /// 踢掉指定客户端
        /// </summary>
        /// <param name="removeConnectionId">要踢掉的ConnectionId</param>
        /// <param name="form"></param>
        public void KillFirstMan(string removeConnectionId, dynamic form)
        {
            LogConfig.LogHelper.SetDebugLogAsync("踢掉用户removeConnectionId=" + removeConnectionId + ", 连接Id=" + Context.ConnectionId);
            //获取用户Id
            string userId = form.userName;
            //获取MAC地址
            string macaddress = form.macaddress;
            //如果这个用户已经登录则踢掉重复登录的用户
            lock (_OnLineUserLock)
            {
            // FindAll returns a separate list, so removing from _OnLineUserList inside the loop
            // does not alter the collection being enumerated. Every other connection of the user
            // is logged out, not just the first.
            List<OnLineUserInfo> xxx = OnLineUserList.FindAll(u => u.ConnectionId != Context.ConnectionId && u.UserId == userId);
            foreach (var user in xxx)
                {
                    Clients.Client(user.ConnectionId).Logout(user.ConnectionId);
                    _OnLineUserList.Remove(user);
                }
            OnLineUserInfo userInfo = new OnLineUserInfo
            {
                ConnectionId = Context.ConnectionId,
                UserId = userId,
                Macaddress = macaddress,
            };
            _OnLineUserList.Add(userInfo);
            CacheManager.Set("OnLineUserInfo", _OnLineUserList, new TimeSpan(2, 0, 0));
            Clients.Client(Context.ConnectionId).Login(Context.ConnectionId);
            }

            // The list update has already been saved, so an exception from the audit log that is
            // rethrown here reaches the client without undoing the login.
            try
            {
                Share.LogAction("在线踢人", "登录系统", userId, Share.GetIpv4Address());
            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion

        /// <summary>
        /// 当客户端重连到集线器成功时调用
        /// </summary>
        /// <returns></returns>
        public override Task OnReconnected()
        {
            LogConfig.LogHelper.SetDebugLogAsync("OnReconnected， Id=" + Context.ConnectionId);
            return base.OnReconnected();
        }

        /// <summary>
        /// 当某个用户断开连接是调用
        /// </summary>
        /// <returns></returns>
        public override Task OnDisconnected()
        {
            LogConfig.LogHelper.SetDebugLogAsync("断开连接,连接Id=" + Context.ConnectionId);
            lock (_OnLineUserLock)
            {
                int removed = OnLineUserList.RemoveAll(u => u.ConnectionId == Context.ConnectionId);
                // The cache is rewritten only when an entry was actually removed.
                if (removed > 0)
                {
                    CacheManager.Set("OnLineUserInfo", _OnLineUserList, new TimeSpan(2, 0, 0));
                }
            }
            return base.OnDisconnected();
        }

        #endregion

        #region 在线用户
        private List<OnLineUserInfo> _OnLineUserList;
        /// <summary>
        /// This lock is static, so all hub instances serialize on it, while the list field belongs
        /// to each instance and is refreshed on each getter read.
        /// </summary>
        internal static readonly object _OnLineUserLock = new object();
        /// <summary>
        /// 在线用户列表，保存在缓存中
        /// </summary>
        public List<OnLineUserInfo> OnLineUserList
        {
            get 
            {
                // Each read replaces the field with the cached list. When the key is absent, an
                // empty list is returned but not stored until a caller saves it.
                _OnLineUserList = CacheManager.Get<List<OnLineUserInfo>>("OnLineUserInfo");

                if (_OnLineUserList == null)
                {
                    _OnLineUserList = new List<OnLineUserInfo>();
                }
                return _OnLineUserList; 
            }
        }
        
        #endregion
    }
}
