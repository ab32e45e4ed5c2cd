using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 零售管理类
    /// </summary>
    [DataContractAttribute]
    public class RetailEntity
    {
        /// <summary>
        /// 单据号
        /// </summary>
        [DataMemberAttribute]
        public string Id { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMemberAttribute]
        public string Type { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [DataMemberAttribute]
        public string BranchId { get; set; }

        /// <summary>
        /// 销售方式
        /// </summary>
        [DataMemberAttribute]
        public string SellWay { get; set; }

        /// <summary>
        /// 凭证编号
        /// </summary>
        [DataMemberAttribute]
        public string VoucherId { get; set; }

        /// <summary>
        /// 销售金额
        /// </summary>
        [DataMemberAttribute]
        public double Amount { get; set; }

        /// <summary>
        /// 单据使用积分
        /// </summary>
        [DataMemberAttribute]
        public double SheetIntegralAmt { get; set; }

        /// <summary>
        /// 积分流水
        /// </summary>
        [DataMemberAttribute]
        public double? IntegralFlow { get; set; }

        /// <summary>
        /// 积分赠送总数
        /// </summary>
        [DataMemberAttribute]
        public double EarnedReward { get; set; }

        /// <summary>
        /// CRM会员消费验券返回的交易序列号
        /// </summary>
        [DataMemberAttribute]
        public string CrmReceiptNo { get; set; }

        /// <summary>
        /// 优惠券是否变动
        /// </summary>
        [DataMemberAttribute]
        public string TicketChangedFlag { get; set; }

        /// <summary>
        /// 交班号
        /// </summary>
        [DataMemberAttribute]
        public string ShiftId { get; set; }

        /// <summary>
        /// 营业日期 , 去除DateTime可空类型，便于WCF服务数据接收
        /// </summary>
        [DataMemberAttribute]
        public string BusinessDate { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        [DataMemberAttribute]
        public string VipId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [DataMemberAttribute]
        public string OperId { get; set; }

        /// <summary>
        /// 制单日期 , 去除DateTime可空类型，便于WCF服务数据接收
        /// </summary>
        [DataMemberAttribute]
        public string OperDate { get; set; }

        /// <summary>
        /// 制单部门
        /// </summary>
        [DataMemberAttribute]
        public string OperBranchId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMemberAttribute]
        public string Memo { get; set; }

        /// <summary>
        /// 传输标志
        /// </summary>
        [DataMemberAttribute]
        public string TransFlag { get; set; }

        /// <summary>
        /// 唯一字符串
        /// </summary>
        [DataMemberAttribute]
        public string UniquenessStr { get; set; }

        /// <summary>
        /// 线上单号
        /// </summary>
        [DataMemberAttribute]
        public string O2oOrderno { get; set; }

        /// <summary>
        /// 单据来源
        /// </summary>
        [DataMemberAttribute]
        public string SheetSource { get; set; }

        /// <summary>
        /// 表体
        /// </summary>
        [DataMemberAttribute]
        public List<RetailEntryEntity> Details { get; set; }

        /// <summary>
        /// 零售支付明细
        /// </summary>
        [DataMemberAttribute]
        public List<RetailPayEntity> RetailPayDetails { get; set; }

        /// <summary>
        /// VIP消费明细
        /// </summary>
        [DataMemberAttribute]
        public List<VipCashFlowEntity> VipCashFlowDetails { get; set; }

        /// <summary>
        /// 零售预约表体
        /// </summary>
        [DataMemberAttribute]
        public RetailIndentEntity RetailIndent { get; set; }

        /// <summary>
        /// 小票单号 , 给派送使用
        /// </summary>
        [DataMemberAttribute]
        public List<DeliveryNoteEntity> DeliveryNoteList { get; set; }

        /// <summary>
        /// 小票单号对应的扣货退货 , 给派送使用
        /// </summary>
        [DataMemberAttribute]
        public List<DeliveryReturnStockEntity> DeliveryRSList { get; set; }

        /// <summary>
        /// 零售客户信息
        /// </summary>
        [DataMemberAttribute]
        public RetailCustomerEntity RetailCustomer { get; set; }

        /// <summary>
        /// 当班时间,查找交班号使用
        /// </summary>
        [DataMemberAttribute]
        public DateTime DutyTime { get; set; }

        /// <summary>
        /// 是否发送微信消息
        /// </summary>
        [DataMemberAttribute]
        public string SendWxMsg { get; set; }

        /// <summary>
        /// 单位优惠总额
        /// </summary>
        [DataMemberAttribute]
        public double UnitDiscountAmt { get; set; }

        /// <summary>
        /// 小鹅通零售-数据实体
        /// </summary>
        [DataMemberAttribute]
        public List<ZFBRetailEntryEntity> evtatixDetails { get; set; }

        /// <summary>
        /// 小鹅通零售-支付优惠券,数据实体
        /// </summary>
        [DataMemberAttribute]
        public List<EvtatixPayTickeEntity> EvtatixPayTgqList { get; set; }

        /// <summary>
        /// 小鹅通零售-显示配送方式,数据实体
        /// </summary>
        [DataMemberAttribute]
        public string YSshippingType { get; set; }

        /// <summary>
        /// 小鹅通零售-店员编号
        /// </summary>
        [DataMemberAttribute]
        public string PosId { get; set; }

        /// <summary>
        /// 小鹅通零售-备注2
        /// </summary>
        [DataMemberAttribute]
        public string Memo2 { get; set; }

        /// <summary>
        /// 小鹅通零售-备注3
        /// </summary>
        [DataMemberAttribute]
        public string Memo3 { get; set; }

        /// <summary>
        /// 小鹅通零售-备注4
        /// </summary>
        [DataMemberAttribute]
        public string Memo4 { get; set; }

        /// <summary>
        /// 小鹅通零售-备注5
        /// </summary>
        [DataMemberAttribute]
        public string Memo5 { get; set; }

        /// <summary>
        /// 小鹅通零售-支付单号
        /// </summary>
        [DataMemberAttribute]
        public string BusinessOrderNo { get; set; }

        /// <summary>
        /// 小鹅通零售-密文
        /// </summary>
        [DataMemberAttribute]
        public string EvtatixOrderCipher { get; set; }

        
    }
}
