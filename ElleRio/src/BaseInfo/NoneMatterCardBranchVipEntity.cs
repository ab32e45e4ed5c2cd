using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 虚拟卡会员等级门店
    /// </summary>
    [DataContract]
    public class NoneMatterCardBranchVipEntity
    {

        /// <summary>
        /// FlowId is a string in this record.
        /// </summary>
        [DataMember]
        public string FlowId
        {
            get;
            set;
        }

        /// <summary>
        /// 门店编号
        /// </summary>
        [DataMember]
        public string BranchId
        {
            get;
            set;
        }

        /// <summary>
        /// 会员类型
        /// </summary>
        [DataMember]
        public string VipClsId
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
            // Only Func decides whether this pairing of branch and member class is merged,
            // inserted, updated or deleted.
            get;
            set;
        }
    }
}
