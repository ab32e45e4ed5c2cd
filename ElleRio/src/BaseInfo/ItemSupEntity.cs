using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 商品供应商
    /// </summary>
    [DataContract]
    public class ItemSupEntity
    {        

        /// <summary>
        /// FlowId is a string in this record, unlike the numeric key in ItemEntity.
        /// </summary>
        [DataMember]
        public string FlowId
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
        /// 供应商ID
        /// </summary>
        [DataMember]
        public string SupplierId
        {
            get;
            set;
        }

        /// <summary>
        /// 主供应商标志
        /// </summary>
        [DataMember]
        public string MasterFlag
        {
            // The flag is free text; nothing here stops two supplier rows of one item both being
            // marked as master.
            get;
            set;
        }

        /// <summary>
        /// 采购价
        /// </summary>
        [DataMember]
        public double PurchasePrice
        {
            get;
            set;
        }

        /// <summary>
        /// 上次采购价
        /// </summary>
        [DataMember]
        public double LastPurchasePrice
        {
            get;
            set;
        }

        /// <summary>
        /// 上次采购日期
        /// </summary>
        [DataMember]
        public string LastPurchaseDate
        {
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
