/*
 * Gives callers a named lock held in Redis, so site processes sharing RedisConfig's connection
 * exclude one another. Construct with a name, call SetBlock to wait for it, then Release; each
 * instance has its own token.
 */
using System;
using System.Threading;
using SessionRedis.Config;

namespace SessionRedis
{
    /// <summary>
    /// Redis分布式锁：同名的锁同一时间只有一个持有者（多个站点进程之间亦然）。
    /// </summary>
    public class Redislock
    {
        /// <summary>
        /// A holder that dies without Release frees the lock after this time.
        /// </summary>
        private static readonly TimeSpan LockTime = TimeSpan.FromMinutes(10);

        private readonly string key;
        /// <summary>
        /// Stored as the lock's value, so LockRelease frees only a lock this instance took.
        /// </summary>
        private readonly string token = Guid.NewGuid().ToString("N");

        public Redislock(string name)
        {
            key = "Redislock:" + name;
        }

        /// <summary>
        /// 阻塞取锁：每隔interval试一次，最多试times次，仍取不到则抛出TimeoutException。
        /// </summary>
        public void SetBlock(TimeSpan interval, int times)
        {
            // With times zero or less, nothing is tried and TimeoutException follows at once.
            for (int i = 0; i < times; i++)
            {
                if (RedisConfig.Database.LockTake(key, token, LockTime))
                {
                    return;
                }
                // Sleeps after every failed try, the last included: interval 1s and times 5 wait
                // about 5 seconds before throwing.
                Thread.Sleep(interval);
            }
            throw new TimeoutException("锁" + key + "被占用");
        }

        /// <summary>
        /// 释放本对象取得的锁。
        /// </summary>
        public void Release()
        {
            RedisConfig.Database.LockRelease(key, token);
        }
    }
}
