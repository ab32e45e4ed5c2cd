using System.Runtime.Serialization;

namespace ElleRio.Upgrade.BaseInfo
{
    /// <summary>
    /// 文件信息
    /// </summary>
    [DataContract]
    public class KMFile
    {
        /// <summary>
        /// 文件名
        /// </summary>
        [DataMember]
        public string FileName { set; get; }

        /// <summary>
        /// 文件路径
        /// </summary>
        [DataMember]
        public string FielPath { set; get; }

        /// <summary>
        /// 文件字节数据
        /// </summary>
        [DataMember]
        public byte[] FileData { set; get; }

        /// <summary>
        /// 文件字节数据读取操作进度
        /// </summary>
        [DataMember]
        public long CurrentIndex { set; get; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [DataMember]
        public long FileSize { set; get; }

        /// <summary>
        /// 服务端已偏移下标,一般客户端用到
        /// </summary>
        [DataMember]
        public long OffSet { set; get; }
    }
}
