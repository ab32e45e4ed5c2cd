using System;
using System.Linq;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SessionRedis.Config;
using StackExchange.Redis;

namespace SessionRedis
{
    /// <summary>
    /// 会话：一个会话是Redis中的一个hash（"Session:" + SessionId），每个键一个字段，值为JSON；
    /// 闲置Timeout后过期。The id comes with each request in the SessionId cookie (or a SessionId
    /// header); a request without one gets a new id, sent back as that cookie.
    /// </summary>
    public class Session
    {
        public const string IdName = "SessionId";
        public static readonly TimeSpan Timeout = TimeSpan.FromMinutes(20);
        private const string NewIdItem = "SessionRedis.NewSessionId";

        public Session(string sessionId)
        {
            SessionId = sessionId;
        }

        public Session(HttpRequest request)
            : this(IdOrNew(request.Cookies[IdName] == null ? request.Headers[IdName] : request.Cookies[IdName].Value))
        {
        }

        public Session(HttpRequestMessage request)
            : this(IdOrNew(FromMessage(request)))
        {
        }

        public string SessionId { get; private set; }

        /// <summary>
        /// 会话用户（"User"）的ID；未登录为null。
        /// </summary>
        public string UserId
        {
            get
            {
                JObject user = Get<JObject>("User");
                return user == null ? null : (string)user["ID"];
            }
        }

        private string Key
        {
            get { return "Session:" + SessionId; }
        }

        public T Get<T>(string key)
        {
            RedisValue value = RedisConfig.Database.HashGet(Key, key);
            return value.IsNull ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }

        public void Set<T>(string key, T value)
        {
            IDatabase db = RedisConfig.Database;
            db.HashSet(Key, key, JsonConvert.SerializeObject(value));
            db.KeyExpire(Key, Timeout);
        }

        /// <summary>
        /// Set that asks to keep the value at least <paramref name="minutes"/> minutes (the report
        /// cache): a hash field cannot expire alone, so the session is kept that long at least.
        /// </summary>
        public void Set<T>(string key, T value, int minutes)
        {
            IDatabase db = RedisConfig.Database;
            db.HashSet(Key, key, JsonConvert.SerializeObject(value));
            TimeSpan keep = TimeSpan.FromMinutes(minutes);
            db.KeyExpire(Key, keep > Timeout ? keep : Timeout);
        }

        /// <summary>
        /// 删除一个键；true when the key was there (the import pages return it to the page).
        /// </summary>
        public bool RemoveSession(string key)
        {
            return RedisConfig.Database.HashDelete(Key, key);
        }

        /// <summary>
        /// 延长期限：自现在起再保留Timeout。
        /// </summary>
        public void Postpone()
        {
            RedisConfig.Database.KeyExpire(Key, Timeout);
        }

        public bool IsExist()
        {
            return RedisConfig.Database.KeyExists(Key);
        }

        /// <summary>
        /// 退出：删除整个会话。
        /// </summary>
        public void Quit()
        {
            RedisConfig.Database.KeyDelete(Key);
        }

        private static string FromMessage(HttpRequestMessage request)
        {
            var cookie = request.Headers.GetCookies(IdName).FirstOrDefault();
            if (cookie != null)
            {
                return cookie[IdName].Value;
            }
            return request.Headers.Where(h => h.Key == IdName).SelectMany(h => h.Value).FirstOrDefault();
        }

        // One new id per request, however many Session objects the request makes.
        private static string IdOrNew(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                return id;
            }
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return Guid.NewGuid().ToString("N");
            }
            id = context.Items[NewIdItem] as string;
            if (id == null)
            {
                id = Guid.NewGuid().ToString("N");
                context.Items[NewIdItem] = id;
                context.Response.Cookies.Add(new HttpCookie(IdName, id) { HttpOnly = true });
            }
            return id;
        }
    }
}
