using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Upgrade.BaseInfo
{
    /// <summary>
    /// 客户端升级信息
    /// </summary>
    [DataContract]
    public class ClientInfo
    {
        /// <summary>
        /// 客户端类型
        /// </summary>
        [DataMember]
        public string ClientType { set; get; }

        /// <summary>
        /// 客户端程序版本号
        /// </summary>
        [DataMember]
        public string ClientVersion { set; get; }

        /// <summary>
        /// 客户端标识
        /// </summary>
        [DataMember]
        public string ClientMark { set; get; }

        /// <summary>
        /// 强制升级
        /// </summary>
        [DataMember(IsRequired=false)]
        public bool ForceCheckLatestVersion { set; get; }

        /// <summary>
        /// 客户端已存在的文件散列表
        /// </summary>
        [DataMember]
        public Dictionary<string,string> HashTable { set; get; }
    }
}
