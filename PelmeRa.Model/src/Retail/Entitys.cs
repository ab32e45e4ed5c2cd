using System;
using LanteTec.Model;

namespace PelmeRa.Model.Retail
{
    /// <summary>
    /// Maps to the UserLog table with alias a; the branch and operator joins are left joins, so a
    /// log row with a missing branch or operator still loads.
    /// </summary>
    [Desc("日志")]
    [Table("UserLog")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId
                   left join Operator d on d.Id=a.OperId")]
    public class UserLogM : Entity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [Desc("编号")]
        [PK]
        public int Id { get; set; }

        /// <summary>
        /// 操作
        /// </summary>
        [Desc("操作")]
        public string FunId { get; set; }

        /// <summary>
        /// 用户编号
        /// </summary>
        [Desc("用户编号")]
        public string operId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [Desc("门店编号")]
        public string BranchId { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [Desc("操作时间")]
        public DateTime operDate { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        [Desc("合计")]
        public double sum { get; set; }

        /// <summary>
        /// 详细
        /// </summary>
        [Desc("详细")]
        public string LogInfo { get; set; }

        /// <summary>
        /// 详细
        /// </summary>
        [Desc("详细")]
        public string sole { get; set; }

        /// <summary>
        ///     当班时间
        /// </summary>
        [Desc("当班时间")]
        public DateTime DutyTime { get; set; }
    }

    /// <summary>
    /// 门店享钱设置实体类
    /// </summary>
    [Desc("门店享钱设置")]
    [Table("EvtatixBranchSet")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId  
                  ")]
    public class EvtatixBranchSet : Entity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [Desc("编号")]
        [PK]
        public string UniquenessStr { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]

        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 享钱品牌编码
        /// </summary>
        [Desc("享钱品牌编码")]
        public string EvtatixCustID { get; set; }

        /// <summary>
        /// 享钱密钥
        /// </summary>
        [Desc("享钱密钥")]
        public string EvtatixCustKey { get; set; }

        /// <summary>
        /// 退款密码
        /// </summary>
        [Desc("退款密码")]
        public string EvtatixReturnKey { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [Desc("门店编号")]
        public string EvtatixBranchId { get; set; }

        /// <summary>
        /// 代理IP
        /// </summary>
        [Desc("代理IP")]
        public string EvtatixProxyIP { get; set; }

        /// <summary>
        /// 代理端口
        /// </summary>
        [Desc("代理端口")]
        public string EvtatixProxyPort { get; set; }

        /// <summary>
        /// 默认支付类型
        /// </summary>
        [Desc("默认支付类型")]
        public string EvtatixDefaultType { get; set; }

        /// <summary>
        /// 显示不优惠
        /// </summary>
        [Desc("显示不优惠")]
        [CharBool]
        public int EvtatixShowUnCheap { get; set; }

        /// <summary>
        /// 享钱分店编码
        /// </summary>
        [Desc("享钱分店编码")]
        public string EvtatixCustBranchId { get; set; }

        /// <summary>
        /// POS机号
        /// </summary>
        [Desc("POS机号")]
        public string POSId { get; set; }

        /// <summary>
        /// 是否启用外卖
        /// </summary>
        [Desc("是否启用外卖")]
        [CharBool]
        public int EvtatixTakeOut { get; set; }

        /// <summary>
        /// 增量同步商品FlowId
        /// </summary>
        [Desc("增量同步商品FlowId")]
        public int MaxItemFlowId { get; set; }

        /// <summary>
        /// 享钱分账钱包Id
        /// </summary>
        [Desc("享钱分账钱包Id")]
        public string LedgerCardId { get; set; }
    }

    /// <summary>
    /// 门店零售享钱支付明细实体类
    /// </summary>
    [Desc("享钱支付明细表")]
    [Table("ZFBRetailEntry")]
    public class ZFBRetailEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>		
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编码")]
        public string SheetId { get; set; }

        /// <summary>
        /// 线下交易单号
        /// </summary>		
        [Desc("线下交易单号")]
        public string OfflineTradeNo { get; set; }

        /// <summary>
        /// 线上交易单号
        /// </summary>		
        [Desc("线上交易单号")]
        public string OnlineTradeNo { get; set; }

        /// <summary>
        /// 交易单号
        /// </summary>		
        [Desc("交易单号")]
        public string TradeNo { get; set; }

        /// <summary>
        /// 买家支付账号
        /// </summary>		
        [Desc("买家交易账号")]
        public string BuyerLogonID { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>		
        [Desc("支付时间")]
        public string PayTime { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>		
        [Desc("支付方式")]
        public string FundBills { get; set; }

        /// <summary>
        /// 支付类别
        /// </summary>		
        [Desc("支付类别")]
        public string PayType { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>		
        [Desc("支付金额")]
        public double PayAmt { get; set; }

        /// <summary>
        /// 支付完成类别
        /// </summary>		
        [Desc("支付完成类别")]
        public string PayCompletedType { get; set; }
    }
}
