/*
 * A ChannelFactory that loads its endpoint from configuration, either the "*" name or a given key.
 * A configuration failure is logged instead of thrown, so the factory is still built and errors
 * surface later when a channel is created.
 */
using System;
using System.ServiceModel;
using LogConfig;

namespace MireLio.Realize
{
    public class WCFChannelFactory<TChannel> : ChannelFactory<TChannel> where TChannel : class
    {
        public WCFChannelFactory()
        {
            try
            {
                this.ApplyConfiguration("*");
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
            }
        }

        public WCFChannelFactory(string key)
        {
            try
            {
                this.ApplyConfiguration(key);
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
            }
        }
    }
}
