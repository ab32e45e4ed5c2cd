using System.Collections.Generic;
using System.Runtime.Serialization;
using ElleRio.Upgrade.Enums;

namespace ElleRio.Upgrade.BaseInfo
{
    /// <summary>
    /// 服务端升级信息
    /// </summary>
    [DataContract]
    public class ServerInfo
    {
        /// <summary>
        /// 升级类型
        /// </summary>
        [DataMember]
        public UpgradeType UpgradeType { set; get; }

        /// <summary>
        /// 升级包最新版本
        /// </summary>
        [DataMember]
        public string ServerVersion { set; get; }

        /// <summary>
        /// 升级文件所依赖的物理目录
        /// </summary>
        [DataMember]
        public string UpgradeFoder { set; get; }

        /// <summary>
        /// 版本升级标识,true已升级
        /// </summary>
        [DataMember]
        public bool TengYunFlag { set; get; }

        /// <summary>
        /// 需升级文件列表
        /// </summary>
        [DataMember]
        public List<string> Files { set; get; }
    }
}
