using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 商品皮重表
    /// </summary>
    [DataContract]
    public class ItemTareEntity
    {

        /// <summary>
        /// FlowId is a double here; an item may have several tare rows, each naming its own weight.
        /// </summary>
        [DataMember]
        public double FlowId
        {
            get;
            set;
        }

        /// <summary>
        /// 商品ID
        /// </summary>
        [DataMember]
        public string ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// 皮重名称
        /// </summary>
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 重量
        /// </summary>
        [DataMember]
        public string Weight
        {
            // Weight is text, not a number, so readers must parse it and handle empty values.
            get;
            set;
        }

        /// <summary>
        /// 功能 0-merge into同步商品信息 1-insert插入商品信息 2-update更新商品信息 3-delete删除商品信息
        /// </summary>
        [DataMember]
        public string Func
        {
            get;
            set;
        }
    }
}
