using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// 操作员门店授权档
    /// </summary>
    [DataContract]
    public class OperatorBranchGrantEntity
    {

        /// <summary>
        /// 操作员编号
        /// </summary>
        [DataMember]
        public string OperId
        {
            // Each record grants one operator access to one branch; Func decides whether the grant
            // is added or removed.
            get;
            set;
        }

        /// <summary>
        /// 店铺编号
        /// </summary>
        [DataMember]
        public string BranchId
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
