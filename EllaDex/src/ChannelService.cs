using System.ServiceModel;
using MireLio.Contract.Upgrade.IWebPosUpgradeService;

namespace EllaDex
{
    /// <summary>
    /// WCF 通道: the upgrade service at the client endpoint named IWebPosUpgradeWCFService in the
    /// program's config (the address the setup writes, see 031 QuanerelInstaller).
    /// </summary>
    public static class ChannelService
    {
        private static ChannelFactory<IWebPosUpgradeWCFService> _upgradeFactory;

        public static IWebPosUpgradeWCFService UpgradeWcf
        {
            get
            {
                if (_upgradeFactory == null || _upgradeFactory.State == CommunicationState.Faulted)
                    _upgradeFactory = new ChannelFactory<IWebPosUpgradeWCFService>("IWebPosUpgradeWCFService");
                return _upgradeFactory.CreateChannel();
            }
        }
    }
}
