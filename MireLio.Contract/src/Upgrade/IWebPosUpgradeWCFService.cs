using System;
using System.ServiceModel;
using ElleRio.Upgrade.BaseInfo;

namespace MireLio.Contract.Upgrade.IWebPosUpgradeService
{
    /// <summary>
    /// 提供前台(WebPos)升级的服务 (WebPosUpgradeWCFService; EllaDex calls it)
    /// </summary>
    [ServiceContract]
    public interface IWebPosUpgradeWCFService
    {
        /// <summary>
        /// 检验版本并返回需要更新的文件
        /// </summary>
        [OperationContract]
        ServerInfo CheckVersion(ClientInfo client);

        /// <summary>
        /// 检验升级程序的版本
        /// </summary>
        [OperationContract]
        ServerInfo CheckUpgradeVersion(ClientInfo client);

        /// <summary>
        /// 取文件流
        /// </summary>
        [OperationContract]
        KMFile DownLoadFile(KMFile file);

        /// <summary>
        /// 删除服务器文件
        /// </summary>
        [OperationContract]
        void DelFile(string filePath);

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

        /// <summary>
        /// 取商品图片文件
        /// </summary>
        [OperationContract]
        KMFile DownLoadPictureFile(KMFile file, bool isBigPicture, ref string errmsg);
    }
}
