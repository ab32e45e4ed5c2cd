/*
 * Hands out cached WCF client proxies, keeping one ChannelFactory and one IClientChannel per key.
 * The key doubles as the endpoint configuration name passed to WCFChannelFactory. A factory or
 * channel is rebuilt only when it is missing or its State is Faulted; otherwise the cached
 * instance is returned again. The parameterless overload locks, uses the service type's Name as
 * key, and turns any exception into a logged error and a null result.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using LogConfig;

namespace MireLio.Realize
{
    public static class ChannelService
    {
        #region 构造实例

        /// <summary>
        /// Guards both caches, but only the parameterless BuilderService takes it; direct callers
        /// of the keyed overload are not serialized.
        /// </summary>
        private static object _LockChannelService = new object();

        static IDictionary<string, ChannelFactory> _FactoryCache;
        static IDictionary<string, ChannelFactory> FactoryCache
        {
            get
            {
                if (_FactoryCache == null)
                {
                    _FactoryCache = new Dictionary<string, ChannelFactory>();
                }
                return _FactoryCache;
            }
        }


        static IDictionary<string, IClientChannel> _ChannelCache;
        static IDictionary<string, IClientChannel> ChannelCache
        {
            get
            {
                if (_ChannelCache == null)
                {
                    _ChannelCache = new Dictionary<string, IClientChannel>();
                }
                return _ChannelCache;
            }
        }

        /// <summary>
        /// 构造实例
        /// </summary>
        public static TService BuilderService<TService>() where TService : class
        {
            // The lock covers the whole check-then-create sequence, so two callers cannot both
            // build a channel for the same key.
            lock (_LockChannelService)
            {
                string key = typeof(TService).Name;

                try
                {
                    return BuilderService<TService>(key);
                }
                catch (Exception ex)
                {
                    LogHelper.SetErrorLogAsync(ex);
                }

                return default(TService);
            }
        }

        /// <summary>
        /// 构造实例
        /// </summary>
        public static TService BuilderService<TService>(string key) where TService : class
        {
            if (!FactoryCache.ContainsKey(key) || FactoryCache[key].State == CommunicationState.Faulted)
            {
                // Writes through the backing field, which is non-null here because the
                // FactoryCache getter in the condition above has already run.
                _FactoryCache[key] = new WCFChannelFactory<TService>(key);
            }

            if (!ChannelCache.ContainsKey(key) || ChannelCache[key].State == CommunicationState.Faulted)
            {
                // A key must always be used with the same TService, because the cached factory is
                // cast back to ChannelFactory<TService> and a different type would give null here.
                ChannelCache[key] = (FactoryCache[key] as ChannelFactory<TService>).CreateChannel() as IClientChannel;
            }

            return ChannelCache[key] as TService;
        }

        #endregion
    }
}
