using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// Holds a whole file in FileData, so the message grows with the file size. It is sent together
    /// with the sheet it belongs to through SheetFlowId.
    /// </summary>
    [DataContract]
    public class DoubleScreenFileEntity
    {
        /// <summary>
        /// 单据流水表流水号
        /// </summary>
        [DataMember]
        public string SheetFlowId { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        [DataMember]
        public string FileName { get; set; }
        /// <summary>
        /// 文件类型文字说明（发送助销、民族元素.jpg）
        /// </summary>
        [DataMember]
        public string FileType { get; set; }
        /// <summary>
        /// 文件字节数据
        /// </summary>
        [DataMember]
        public byte[] FileData { get; set; }
        /// <summary>
        /// 功能:A新建,E修改
        /// </summary>
        [DataMember]
        public string Func { get; set; }
    }
}
