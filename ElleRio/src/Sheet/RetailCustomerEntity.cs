using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    ///	表名称: RetailCustomer
    ///	描述:零售客户信息
    /// </summary>
    [DataContractAttribute]
    public class RetailCustomerEntity
    {
        /// <summary>
        /// 本地自增ID
        /// </summary>
        [DataMemberAttribute]
        public int Id { get; set; }

        /// <summary>
        /// 销售单据单号
        /// </summary>
        [DataMemberAttribute]
        public string SheetId { get; set; }

        /// <summary>
        /// 收货人
        /// </summary>
        [DataMemberAttribute]
        public string Consignee { get; set; }

        /// <summary>
        /// 收货人联系电话
        /// </summary>
        [DataMemberAttribute]
        public string ConMobile { get; set; }

        /// <summary>
        /// 收货人联系地址
        /// </summary>
        [DataMemberAttribute]
        public string ConAddr { get; set; }

        /// <summary>
        /// 提货人
        /// </summary>
        [DataMemberAttribute]
        public string Taker { get; set; }

        /// <summary>
        /// 提货人联系电话
        /// </summary>
        [DataMemberAttribute]
        public string TakerMobile { get; set; }

        /// <summary>
        /// 派送日期
        /// </summary>
        [DataMemberAttribute]
        public string SendDate { get; set; }

        /// <summary>
        /// 提货日期
        /// </summary>
        [DataMemberAttribute]
        public string TakeDate { get; set; }

        /// <summary>
        /// 收货人备注
        /// </summary>
        [DataMemberAttribute]
        public string ConMemo { get; set; }

        /// <summary>
        /// 提货人备注
        /// </summary>
        [DataMemberAttribute]
        public string TakeMemo { get; set; }

    }
}
