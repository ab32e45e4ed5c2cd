using System;
using System.ServiceModel;
using ElleRio.Upgrade.BaseInfo;

namespace MireLio.Contract.Upgrade.IUpgradeService
{
    /// <summary>
    /// 提供客户端升级的服务 (UpgradeWCFService)
    /// </summary>
    [ServiceContract]
    public interface IUpgradeWCFService
    {
        /// <summary>
        /// 检验版本并返回需要更新的补丁名
        /// </summary>
        [OperationContract]
        ServerInfo CheckVersion(ClientInfo client);

        /// <summary>
        /// 取文件流
        /// </summary>
        [OperationContract]
        KMFile DownLoadFile(KMFile file);

        /// <summary>
        /// 获取产品版本号
        /// </summary>
        [OperationContract]
        string GetProductVersion(string productId);

        /// <summary>
        /// 获取IIS服务器当前时间
        /// </summary>
        [OperationContract]
        DateTime GetIISServerCurrentTime();
    }
}
