/*
 * Caches values as JSON strings under plain Redis keys, and each entry expires on its own timer.
 */
using System;
using Newtonsoft.Json;
using SessionRedis.Config;
using StackExchange.Redis;

namespace SessionRedis
{
    /// <summary>
    /// 缓存：值以JSON存于Redis，过期后自动删除。
    /// </summary>
    public static class CacheManager
    {
        /// <summary>
        /// 取缓存；没有或已过期时为default(T)。
        /// </summary>
        public static T Get<T>(string key)
        {
            RedisValue value = RedisConfig.Database.StringGet(key);
            // Redis drops expired keys, so a missing or expired entry reads as null and gives
            // default(T).
            return value.IsNull ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }

        /// <summary>
        /// 存缓存，expiry后过期。
        /// </summary>
        public static void Set<T>(string key, T value, TimeSpan expiry)
        {
            // StringSet replaces any earlier value together with its expiry.
            RedisConfig.Database.StringSet(key, JsonConvert.SerializeObject(value), expiry);
        }
    }
}
