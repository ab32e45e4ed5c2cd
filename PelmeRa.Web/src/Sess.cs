/*
 * Keeps a process-wide cache of session users in front of the Redis session entry "User", keyed by
 * "userId&sessionId". Each read leaves at most one cached entry per user ID, dropping the entries
 * of that user's other sessions. The setter writes to Redis and then evicts the session's cached
 * entry, so the next read reloads it.
 */
using ElleRio;
using PelmeRa.Model;
using PelmeRa.Web.Classes;
using SessionRedis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web
{
    public class Sess
    {
        /// <summary>
        /// Guarded by locking the dictionary itself; the part after '&amp;' in each key is the
        /// session ID.
        /// </summary>
        static Dictionary<string, SessUser> list = new Dictionary<string, SessUser>();
        //找到用户，user 返回
        public static SessUser User
        {
            get
            {
                var session = new SessionRedis.Session(HttpContext.Current.Request);
                var SessionId = session.SessionId;
                if (!string.IsNullOrWhiteSpace(session.UserId))
                {
                    lock (list)
                    {
                        List<string> pendinglist = new List<string>();
                        foreach (var item in list)
                        {
                            SessUser user = item.Value;
                            string sessionId = item.Key.Split('&')[1];
                            if (user.ID == session.UserId && sessionId != SessionId)
                            {
                                
                                pendinglist.Add(item.Key);
                            }
                        }

                        // Removal happens in a second pass because changing a Dictionary while
                        // enumerating it throws.
                        foreach (var item in pendinglist)
                        {
                            
                            list.Remove(item);
                        }


                        if (list.ContainsKey(session.UserId + "&" + SessionId))
                        {
                            var keyValuePair = list.FirstOrDefault(p => p.Key == (session.UserId + "&" + SessionId));
                            return keyValuePair.Value;
                        }
                        else
                        {
                            // A null user is not cached and an empty SessUser is returned, so the
                            // next read asks Redis again.
                            SessUser user = session.Get<SessUser>("User");
                            if (user != null)
                                list.Add(session.UserId + "&" + SessionId, user);
                            return user == null ? new SessUser() : user;
                        }
                    }
                }
                else
                {
                    // A request whose session has no user ID also gets a fresh empty SessUser,
                    // never null.
                    return new SessUser();
                }
            }
            set
            {
                var session = new SessionRedis.Session(HttpContext.Current.Request);
                session.Set<SessUser>("User", value);
                Forget(session.SessionId);
            }
        }

        /// <summary>
        /// Drops the cached user of a session whose "User" was just written, so the next read
        /// loads the new one.
        /// </summary>
        internal static void Forget(string sessionId)
        {
            lock (list)
            {
                // ToList snapshots the matching keys before removal, for the same enumeration
                // reason.
                foreach (var key in list.Keys.Where(k => k.Split('&')[1] == sessionId).ToList())
                    list.Remove(key);
            }
        }
    }
}
