using System.Resources;

namespace VelleVel
{
    /// <summary>
    /// 权限类型
    /// </summary>
    public enum OperGrant
    {
        /// <summary>
        /// 会员查询
        /// </summary>
        VipQuery,
        /// <summary>
        /// 库存查询
        /// </summary>
        StockQuery,
        /// <summary>
        /// 交易查询
        /// </summary>
        RetailQuery,
        /// <summary>
        /// 赠送
        /// </summary>
        Present,
        /// <summary>
        /// 退货
        /// </summary>
        SaleReturn,
        /// <summary>
        /// 单品折扣
        /// </summary>
        SingleDiscount,
        /// <summary>
        /// 整单折扣
        /// </summary>
        AllDiscount,
        /// <summary>
        /// 整单取消（清屏）
        /// </summary>
        AllCancel,
        /// <summary>
        /// 挂单
        /// </summary>
        HoldSheet,
        /// <summary>
        /// 交款
        /// </summary>
        HandInMoney = 62,
        /// <summary>
        /// 补小票
        /// </summary>
        RePrint = 9,
        /// <summary>
        /// 修改数量
        /// </summary>
        ChangeNum,
        /// <summary>
        /// 修改价格
        /// </summary>
        ChangePrc,
        /// <summary>
        /// 删除明细
        /// </summary>
        DelItem,
        /// <summary>
        /// 提货
        /// </summary>
        GetGoods,
        /// <summary>
        /// 退订金
        /// </summary>
        ReturnOrder,
        /// <summary>
        /// 换货
        /// </summary>
        ExChangeItem,
        /// <summary>
        /// 开卡
        /// </summary>
        SignCard,
        /// <summary>
        /// 充值
        /// </summary>
        Recharge,
        /// <summary>
        /// 挂失
        /// </summary>
        CanLostVip,
        /// <summary>
        /// 解挂
        /// </summary>
        DeLostVip,
        /// <summary>
        /// 换卡
        /// </summary>
        ChangeCard,
        /// <summary>
        /// 退卡
        /// </summary>
        ReturnCard,
        /// <summary>
        /// 会员消费明细及(点击交款明细保安专用）
        /// </summary>
        QueryConsumeDetail,
        /// <summary>
        /// 收银统计
        /// </summary>
        CashAggregate,
        /// <summary>
        /// 现金消费
        /// </summary>
        CashConsume,
        /// <summary>
        /// 积分兑换
        /// </summary>
        ChangeIntegral,
        /// <summary>
        /// 退零钱
        /// </summary>
        ReturnSmallChange,
        ///<summary>
        /// 练习
        /// </summary>
        Practice,
        ///<summary>
        ///开钱箱
        /// </summary>
        OpenMoneyBox = 47,
        ///<summary>
        ///班结
        /// </summary>
        CashierDaysum = 30,
        ///<summary>
        ///反充
        /// </summary>
        AntiCharge = 56,
        ///<summary>
        /// 整单让价
        /// </summary>
        AllGive,
        ///<summary>
        /// 打印末笔
        /// </summary>
        PrintLastInfo = 65,
        ///<summary>
        /// 计次商品退货
        /// </summary>
        ReturnUseCountBySheetNo = 67,
        ///<summary>
        /// 合卡
        /// </summary>
        MergeCard = 70,
        ///<summary>
        /// 扫码删除
        /// </summary>
        ScanDeleteItem,
        /// <summary>
        /// 券包销售
        /// </summary>
        CouponPackage = 73,
        /// <summary>
        /// 折扣券核销
        /// </summary>
        DiscountGiftUse,
        /// <summary>
        /// AI设置
        /// </summary>
        AISetting
    }
}
