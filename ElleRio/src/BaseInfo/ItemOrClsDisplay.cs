using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// Result of a lookup by item number, category or barcode.
    /// </summary>
    [DataContract]//显示结果
    public class ItemOrClsDisplay
    {
        //显示结果是类别还是品号
        [DataMember]//I表示品号  C表示类别
        public string DispalyType { get; set; }

        //标明输入的值是什么类型,1表示用品号去检索了
        //2表示用类别去检索的,3表示用条码去检索的
        [DataMember]
        public string OrginType { get; set; }

        //名称如果是显示的品号，这里跟出的是 品号|品名
        // 如果显示的是类别，这里跟出的是 类别|类别名称
        [DataMember]
        public string Id { get; set; }

        //如果有条码，这里给出的条码
        [DataMember]
        public string Barcode { get; set; }
    }
}
