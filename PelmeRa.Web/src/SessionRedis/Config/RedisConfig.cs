using System.Configuration;
using StackExchange.Redis;

namespace SessionRedis.Config
{
    /// <summary>
    /// Redis的连接：appSettings的RedisConnection（StackExchange.Redis的写法，如127.0.0.1:6379），
    /// 未设置时为本机的6379。Sessions, CacheManager and Redislock share one connection; a failed
    /// connect is tried again on the next call.
    /// </summary>
    public static class RedisConfig
    {
        private static readonly object sync = new object();
        private static ConnectionMultiplexer connection;

        public static string ConnectionString
        {
            get { return ConfigurationManager.AppSettings["RedisConnection"] ?? "127.0.0.1:6379"; }
        }

        public static IDatabase Database
        {
            get
            {
                lock (sync)
                {
                    if (connection == null)
                    {
                        connection = ConnectionMultiplexer.Connect(ConnectionString);
                    }
                }
                return connection.GetDatabase();
            }
        }
    }
}
