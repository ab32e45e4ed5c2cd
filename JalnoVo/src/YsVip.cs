using System;
using System.Collections.Generic;


namespace JalnoVo
{
    // 查询会员信息
    public class YsVipInfo
    {
        /// <summary>
        /// 会员卡号，erp会员号
        /// </summary>
        public string cardNo { get; set; }
        /// <summary>
        /// 累计消费金额
        /// </summary>
        public double consumBalance { get; set; }
        /// <summary>
        /// 当前团购量
        /// </summary>
        public double currentGroupValue { get; set; }
        /// <summary>
        /// 当前积分
        /// </summary>
        public double currentIntegral { get; set; }
        /// <summary>
        /// 折扣额度（0.95，表示9.5折）
        /// </summary>
        public string discount { get; set; }
        /// <summary>
        /// 会员失效时间 例如(2016-01-09 12:00:00)
        /// </summary>
        public string expireTime { get; set; }
        /// <summary>
        /// 第一次消费时间，不存在则返回空 例如(2016-01-01 23:59:59)
        /// </summary>
        public string firstConsumTime { get; set; }
        /// <summary>
        /// 电子卡赠送餐金余额(根据会员可消费哪张卡余额进行取余额，一般是电子卡赠送)
        /// </summary>
        public double giveElectronRechargeBalance { get; set; }
        /// <summary>
        /// 赠送余额(非电子卡赠送)
        /// </summary>
        public double giveRechargeBalance { get; set; }
        /// <summary>
        /// 会员类型
        /// </summary>
        public string erpCode { get; set; }
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string gradeId { get; set; }
        /// <summary>
        /// 会员等级名字
        /// </summary>
        public string gradeName { get; set; }
        /// <summary>
        /// 卡密码 1：已设置 2：未设置
        /// </summary>
        public string isPwd { get; set; }
        /// <summary>
        /// 是否续费 1：可续费 0：不可续费
        /// </summary>
        public string isRenew { get; set; }
        /// <summary>
        /// 最近消费时间 例如(2016-01-01 23:59:59)如果没有则返回空
        /// </summary>
        public string nearConsumTime { get; set; }
        /// <summary>
        /// 优惠券类型（1.折扣 2.减免 3.会员折扣 4.现金券）
        /// </summary>
        public string preferentialType { get; set; }
        /// <summary>
        /// 充值余额
        /// </summary>
        public double rechargeBalance { get; set; }
        /// <summary>
        /// 店面名字,不存在则返回空（收银查询时返回充值店铺的名称；pos查询返回）
        /// </summary>
        public string storeName { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string tel { get; set; }
        /// <summary>
        /// 当前时间 例如(2016-01-01 23:59:59)
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 总实际充值余额
        /// </summary>
        public double totalActualBalance { get; set; }
        /// <summary>
        /// 总余额"
        /// </summary>
        public double totalBalance { get; set; }
        /// <summary>
        /// 总消费次数"
        /// </summary>
        public int totalConsumTimes { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string name { get; set; }
        // 扫码进入标志
        public string IsScanInto { get; set; }
    }

    /// <summary>
    /// Only the shape of an entity card entry is defined here; nothing in this file links it to
    /// YsVipInfo, so the owning member must be tracked by the caller.
    /// </summary>
    [Serializable]
    public class YsVipEntityCards
    {
        /// <summary>
        /// 会员实体卡号
        /// </summary>
        public string entityCardNo { get; set; }
        /// <summary>
        /// 会员实体卡二级号码
        /// </summary>

        public string erpSecEntityCardNo { get; set; }
        /// <summary>
        /// 卡状态：0.未激活 1.激活 4已停用
        /// </summary>

        public string status { get; set; }
    }



    // 会员支付
    [Serializable]
    public class YsVipPay
    {
        // POS句柄
        public int HWND { get; set; }
        // 会员支付金额=实际支付订单金额+扣卡金额
        public double PayAmount { get; set; }
        // 是否闪付
        public string IsQuickPayment { get; set; }
        // 是否开启密码支付
        public string isPwd { get; set; }
        /// <summary>
        /// 会员实体卡号（非必传）
        /// </summary>
        public string entityCardNo { get; set; }
        /// <summary>
        /// 刷脸支付 非必传  0-不启用  1-启用
        /// </summary>
        public string IsPayWithFace { get; set; }
        /// <summary>
        /// 玉掌柜会员Id
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 实际支付金额
        /// </summary>
        public double orderPayMoney { get; set; }
        /// <summary>
        /// 反传过来订单总金额
        /// </summary>
        public double orderTotalMoney { get; set; }
        /// <summary>
        /// 反传过来订单优惠券抵扣总金额
        /// </summary>
        public double couponMoney { get; set; }
        /// <summary>
        /// 反传过来订单优折扣抵扣总金额
        /// </summary>
        public double disCountMoney { get; set; }
    }


    // 会员支付退款
    [Serializable]
    public class YsVipReturn
    {
        /// <summary>
        /// 银掌柜ID
        /// </summary>
        public string orderId { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public double returnMoney { get; set; }
        /// <summary>
        /// 小票号（订单号）
        /// </summary>
        public string thirdOrderId { get; set; }
    }

    /// <summary>
    /// Result of a member card payment. The money fields are doubles, so any check that they add up
    /// to a total should compare with a tolerance rather than exact equality.
    /// </summary>
    [Serializable]
    public class YsVipPayResult
    {
        /// <summary>
        /// 当前积分余额
        /// </summary>
        public double currentIntegration { get; set; }
        /// <summary>
        /// 当前等于金额
        /// </summary>
        public double currentMoney { get; set; }
        /// <summary>
        /// erp卡表余额
        /// </summary>
        public double edMoney { get; set; }
        /// <summary>
        /// (非必传)
        /// </summary>
        public string entityCardNo { get; set; }
        /// <summary>
        /// 赠送余额；本次使用赠送的金额
        /// </summary>
        public double giveMoney { get; set; }
        /// <summary>
        /// 积分抵扣金额(等于usedIntegration*承诺金/承诺积分)
        /// </summary>
        public double integrationMoney { get; set; }
        /// <summary>
        /// 银掌柜的订单ID
        /// </summary>
        public string orderId { get; set; }
        /// <summary>
        /// 本次使用自充值的金额（要计入实收考核，并要记录退货还原账户）
        /// </summary>
        public double payMoney { get; set; }
        /// <summary>
        /// 充值余额；本次使用自充值的金额
        /// </summary>
        public double rechargeMoney { get; set; }
        /// <summary>
        /// Has no description; going by its name it is the amount still owed after this card
        /// payment, but nothing shown here fills it or reads it.
        /// </summary>
        public double waitPayMoney { get; set; }
        /// <summary>
        /// 反传过来的会员ID 
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// 使用积分
        /// </summary>
        public string useIntegration { get; set; }
    }

    /// <summary>
    /// Result of refunding a member card payment. returnIntegral is a string while the other
    /// amounts are doubles, so it must be parsed before any arithmetic.
    /// </summary>
    [Serializable]
    public class YsVipReturnResult
    {
        /// <summary>
        /// 当前余额
        /// </summary>
        public double currentMoney { get; set; }
        /// <summary>
        /// 实际余额
        /// </summary>
        public double edMoney { get; set; }
        /// <summary>
        /// 赠送余额
        /// </summary>
        public double giveMoney { get; set; }
        /// <summary>
        /// 扣减的积分
        /// </summary>
        public double integralMoney { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public double money { get; set; }
        /// <summary>
        /// 订单号
        /// </summary>
        public string orderId { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public string payTime { get; set; }
        /// <summary>
        /// 退款金额
        /// </summary>
        public double returnMoney { get; set; }
        /// <summary>
        /// 退还返利积分
        /// </summary>
        public string returnIntegral { get; set; }
    }

    // 会员零钱消费
    [Serializable]
    public class YsVipSmallChange
    {
        // 扣款金额
        public double money { get; set; }
        // 订单号
        public string orderId { get; set; }
        // 会员ID
        public string userId { get; set; }
    }

    /// <summary>
    /// Result of a small change deduction. giveRechargeBalance and rechargeBalance are strings
    /// while electronRrechargeBalance is a double, so callers must parse the string fields, and the
    /// misspelled name must stay as it is if it is matched against incoming field names.
    /// </summary>
    [Serializable]
    public class YsVipSmallChangeResult
    {
        // 抵扣的充值金额
        public double electronRrechargeBalance { get; set; }
        // 抵扣赠送的金额
        public string giveRechargeBalance { get; set; }
        // 账户总余额
        public string rechargeBalance { get; set; }
    }

    /// <summary>
    /// Points exchange request from the till. goodsItems may be null when nothing is exchanged, so
    /// callers should check it before enumerating.
    /// </summary>
    [Serializable]
    public class YsIntegralExChangeResult
    {
        /// <summary>
        /// Window handle of the POS, the same convention as YsVipPay.HWND, so the result can be
        /// routed back to that window.
        /// </summary>
        public int HWND { get; set; }
        // 会员卡号            
        public string cardNumber { get; set; }
        // 消耗的积分    
        public double integral { get; set; }
        // 在线交易订单  
        public string ids { get; set; }
        // 兑换商品列表           
        public List<YsIntegralExChangeDetails> goodsItems { get; set; }
    }
    /// <summary>
    /// One exchanged goods line. The points value is a string and must be parsed before it is
    /// summed into integral.
    /// </summary>
    [Serializable]
    public class YsIntegralExChangeDetails
    {
        /// <summary>
        /// Product code, kept beside the barcode because either may be used for lookup.
        /// </summary>
        public string productCode { get; set; }
        /// <summary>
        /// Goods barcode.
        /// </summary>
        public string goodsbarcode { get; set; }
        /// <summary>
        /// Points for this line, held as text.
        /// </summary>
        public string goodsintegral { get; set; }
    }
    /// <summary>
    /// Reply to a points exchange. When IsSucc is 0, FailedReason must be filled.
    /// </summary>
    [Serializable]
    public class YsIntegralExChangeInfo
    {
        /// <summary>
        /// Echoes the window handle from the request.
        /// </summary>
        public int HWND { get; set; }
        //积分兑换状态（0 失败，1： 成功）
        public int IsSucc { get; set; }
        //状态为（0：失败）必须返回失败原因
        public string FailedReason { get; set; }

    }
    /// <summary>
    /// Handles and message id that the till passes so that a ticket selection can report back
    /// through a window message.
    /// </summary>
    [Serializable]
    public class YsItemTicket
    {
        /// <summary>
        /// Target window handle.
        /// </summary>
        public int hWnd { get; set; }
        /// <summary>
        /// Window that receives the message.
        /// </summary>
        public int hMsgWnd { get; set; }
        /// <summary>
        /// Message id to post; the caller chooses it.
        /// </summary>
        public int MsgId { get; set; }
    }
    /// <summary>
    /// Coupon query for a basket. userId is left empty for customers who are not members.
    /// </summary>
    [Serializable]
    public class YsCashTicket
    {
        /// <summary>
        /// An empty value marks a customer who is not a member.
        /// </summary>
        public string userId { get; set; } //会员ID，非会员传空
        /// <summary>
        /// Window handle of the till.
        /// </summary>
        public int hWnd { get; set; }
        /// <summary>
        /// Basket lines the coupons are checked against.
        /// </summary>
        public List<YsCashTicketItemDetail> goodsItem { get; set; }
    }
    /// <summary>
    /// Basket line for a coupon query. salePrice is a double, as in the result line.
    /// </summary>
    [Serializable]
    public class YsCashTicketItemDetail
    {
        /// <summary>
        /// Ties each line to the matching line in YsCashTicketResultItemDetail.
        /// </summary>
        public int lineNumber { get; set; } //订单行号
        public double salePrice { get; set; }// 商品实际支付单价
        /// <summary>
        /// Quantity may be fractional, for example for goods sold by weight.
        /// </summary>
        public double quantity { get; set; } //商品数量
        public string upc { get; set; } //商品条形码
        public string productCode { get; set; }// 商品编码
        /// <summary>
        /// Only 1 and 0 are used; special price lines are flagged separately.
        /// </summary>
        public int isSpecProduct { get; set; } //是否特价商品：1特价商品， 0否
    }

    /// <summary>
    /// Coupon query result. It is not marked Serializable, unlike its item and coupon types.
    /// </summary>
    public class YsCashTicketResult
    {
        /// <summary>
        /// Status text as returned; its meaning is not defined here.
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// Lines matched back to the request through lineNumber.
        /// </summary>
        public List<YsCashTicketResultItemDetail> goodsDetails { get; set; }
        /// <summary>
        /// Coupons that may be applied.
        /// </summary>
        public List<YsTicketCashCoupon> coupon { get; set; }
    }
    /// <summary>
    /// Result line carrying the coupon deduction applied to the matching request line.
    /// </summary>
    [Serializable]
    public class YsCashTicketResultItemDetail
    {
        /// <summary>
        /// Same line number as the request line.
        /// </summary>
        public int lineNumber { get; set; } //订单行号
        public double salePrice { get; set; }// 商品实际支付单价
        public double quantity { get; set; } //商品数量
        public string upc { get; set; } //商品条形码
        public string productCode { get; set; }// 商品编码
        /// <summary>
        /// Same 1 and 0 flag as the request.
        /// </summary>
        public int isSpecProduct { get; set; } //是否特价商品：1特价商品， 0否
        /// <summary>
        /// Coupon deduction given to this line.
        /// </summary>
        public double couponDeductionMoney { get; set; } //优惠券抵扣金额
        /// <summary>
        /// When several coupons are used, each smallest coupon unit appears with its own id, so one
        /// line may carry more than one id.
        /// </summary>
        public string couponId { get; set; }//实际使用的优惠券（是优惠券最小单位的记录，比如同时选择了1张和2张，则couponid就要返回2个id）
    }
    /// <summary>
    /// Coupon that can be chosen; discount is a double and its unit depends on couponType.
    /// </summary>
    [Serializable]
    public class YsTicketCashCoupon
    {
        /// <summary>
        /// Id sent back in YsTicketCashUseNos once the coupon is used.
        /// </summary>
        public string couponId { get; set; }
        /// <summary>
        /// Kind of coupon, as text.
        /// </summary>
        public string couponType { get; set; }
        /// <summary>
        /// Rate or amount, depending on couponType.
        /// </summary>
        public double discount { get; set; }
        /// <summary>
        /// Carried as text; its meaning is not defined here.
        /// </summary>
        public string lessCustomer { get; set; }
    }
    /// <summary>
    /// Reports how the coupons ended up. A return (2) must send the same coupons that were passed
    /// at sale time.
    /// </summary>
    [Serializable]
    public class YsTicketCashUse
    {
        /// <summary>
        /// Till receipt number that links this report to the sale.
        /// </summary>
        public string thirdOrderId { get; set; } //小票号（订单号）
        public string userId { get; set; } //会员ID
        /// <summary>
        /// 1 for success, 0 for failure, 2 for a return; no other values are described.
        /// </summary>
        public int status { get; set; } //成功=1，失败=0，退货=2  （退货时传入当初传过来的优惠券）
        //优惠券列表（多张优惠券逗号分割）
        public List<YsTicketCashUseNos> coupon { get; set; }
    }
    /// <summary>
    /// Single coupon id in a use report; the list holds one entry per coupon rather than a comma
    /// separated string.
    /// </summary>
    [Serializable]
    public class YsTicketCashUseNos
    {
       /// <summary>
       /// Coupon id.
       /// </summary>
       public string couponId { get; set; } 
    }

    /// <summary>
    /// Order upload to the member system. couponIds is a comma separated string, unlike the list
    /// form in YsTicketCashUse.
    /// </summary>
    [Serializable]
    public class YsVipOrder
    {
        /// <summary>
        /// Total of the coupon deductions.
        /// </summary>
        public double couponDeductionMoney { get; set; }//优惠券抵扣金额
        public string createTime { get; set; }//创建时间
        /// <summary>
        /// Discount on regular priced goods; special price discounts go in redDeductionMoney.
        /// </summary>
        public double discountDeductionMoney { get; set; }//会员折扣抵扣金额（打折金额，正价商品优惠金额）
        public double integration { get; set; }//计算的积分（暂时用不上，传订单时可不传）
        /// <summary>
        /// May be left unset when the order is sent.
        /// </summary>
        public double integrationMoney { get; set; }//积分扣减金额(当前还有3000积分，最多可以使用50.00去抵扣50rmb，30rmb)（传订单时可不传）
        /// <summary>
        /// 0 means the order earns no points.
        /// </summary>
        public int isCalcIntegration { get; set; }//计算积分（是否享受积分生成） 0代表不享受
        /// <summary>
        /// Original price total, before any deductions.
        /// </summary>
        public double money { get; set; }//订单金额（订单原价总金额）
        /// <summary>
        /// Amount actually paid after deductions.
        /// </summary>
        public double payMoney { get; set; }//实际支付金额（订单总交易价格）
        /// <summary>
        /// Discount on special price goods only.
        /// </summary>
        public double redDeductionMoney { get; set; }//折让金额（特价商品优惠金额）
        public string memberId { get; set; }//会员ID
        public string thirdOrderId { get; set; }//小票号
        /// <summary>
        /// Several coupon ids are joined with commas.
        /// </summary>
        public string couponIds { get; set; }//优惠券ID（多张优惠券逗号分割）
        /// <summary>
        /// Lines of the order.
        /// </summary>
        public List<YsVipOrderGoodsDetail> goodsDetails { get; set; }
        /// <summary>
        /// One entry per tender.
        /// </summary>
        public List<YsVipOrderPay> payLists { get; set; }
        /// <summary>
        /// Member details used when points are worked out.
        /// </summary>
        public YsVipOrderMember memberInfo { get; set; }
    }

    /// <summary>
    /// Order line. price is the unit price of a single record, so the same goods are recorded as
    /// separate lines.
    /// </summary>
    [Serializable]
    public class YsVipOrderGoodsDetail
    {
        public string brandCode { get; set; }//品牌代码
        public double couponDeductionMoney { get; set; }//优惠券抵扣金额
        /// <summary>
        /// Discount rate applied to this line.
        /// </summary>
        public double discount { get; set; }//折扣率
        public int isSpecProduct { get; set; }//是否特价商品：1特价商品， 0否
        /// <summary>
        /// Discount from the special price.
        /// </summary>
        public double specDeductionMoney { get; set; }//特价商品优惠金额
        public string goodsId { get; set; }//商品ID
        public string goodsCode { get; set; }//商品编码
        public string goodsName { get; set; }//商品名称
        /// <summary>
        /// May be left unset when the order is sent.
        /// </summary>
        public double integration { get; set; }//计算的积分（暂时用不上，传订单时可不传）
        /// <summary>
        /// Amount paid for the line.
        /// </summary>
        public double payMoney { get; set; }//商品交易价格
        /// <summary>
        /// Original unit price for one record.
        /// </summary>
        public double price { get; set; }//原价（最小记录单价（1相同商品分开记录））（netprice1）
        public double quantity { get; set; }//购买数量
        public double salePrice { get; set; }//实际销售价
        public string upc { get; set; }//商品条码
        /// <summary>
        /// 1 regular, 2 coupon goods, 3 points exchange goods, 4 card points top-up goods.
        /// </summary>
        public string goodTypeId { get; set; }//商品类型：1正价商品  2优惠券商品  3积分兑换商品  4福益卡积分充值商品
        /// <summary>
        /// 1 means the line earns points.
        /// </summary>
        public int isCalScore { get; set; }//1代表商品享受积分
    }

    /// <summary>
    /// One tender of an order; both orderId and thirdOrderId are carried so the tender can be
    /// matched either way.
    /// </summary>
    [Serializable]
    public class YsVipOrderPay
    {
        /// <summary>
        /// Tender type code, held as an int.
        /// </summary>
        public int payType { get; set; }
        public double payMoney { get; set; }
        /// <summary>
        /// Tender code as known to the ERP.
        /// </summary>
        public string erpPayTypeCode { get; set; }
        public string orderId { get; set; }//订单id
        public string thirdOrderId { get; set; }//小票号
    }

    /// <summary>
    /// Member fields sent with an order.
    /// </summary>
    [Serializable]
    public class YsVipOrderMember
    {
        /// <summary>
        /// Birthday, kept as text.
        /// </summary>
        public string birth { get; set; }//生日
        /// <summary>
        /// Member grade id.
        /// </summary>
        public string gradeId { get; set; }//会员等级
    }
    /// <summary>
    /// Points worked out for an uploaded order.
    /// </summary>
    [Serializable]
    public class YsVipOrderIntegralResult
    {
        /// <summary>
        /// Points earned.
        /// </summary>
        public double integration { get; set; }
    }
    /// <summary>
    /// Order return request; lines are matched by upc.
    /// </summary>
    [Serializable]
    public class YSOrderReturn
    {
        /// <summary>
        /// Member system order id.
        /// </summary>
        public string orderId { get; set; }//订单ID
        /// <summary>
        /// Lines being returned.
        /// </summary>
        public List<YSOrderReturnEntry> goodsDetails { get; set; }//订单商品列表
    }
    /// <summary>
    /// One returned line. number may be fractional, like quantity on sale lines.
    /// </summary>
    [Serializable]
    public class YSOrderReturnEntry
    {
        /// <summary>
        /// Amount paid for the returned line.
        /// </summary>
        public double payMoney { get; set; }//支付订单金额
        /// <summary>
        /// Quantity being returned.
        /// </summary>
        public double number { get; set; }//退货商品数量
        /// <summary>
        /// Barcode that matches the line of the original order.
        /// </summary>
        public string upc { get; set; }//订单商品条形码
    }

    /// <summary>
    /// Result of a return, giving the points taken back.
    /// </summary>
    [Serializable]
    public class YSOrderReturnResult
    {
        /// <summary>
        /// Points taken back from the member.
        /// </summary>
        public double returnIntegration { get; set; }//订单扣回积分
    }

    /// <summary>
    /// Coupon record. It holds both string and DateTime forms of some dates, so both must be filled
    /// where either is read.
    /// </summary>
    [Serializable]
    public class YsEvtatixTicketReault
    {
        /// <summary>
        /// Kept as received; its meaning is not defined here.
        /// </summary>
        public string cBill_C { get; set; }
        /// <summary>
        /// Coupon code.
        /// </summary>
        public string couponCode { get; set; }
        /// <summary>
        /// Exchange time, as a DateTime.
        /// </summary>
        public DateTime dbusiness { get; set; } //兑换时间
        /// <summary>
        /// 优惠券描述及详情
        /// </summary>
        public string couponDesc { get; set; } 
        /// <summary>
        /// 优惠券面值（折扣券折算金额）
        /// </summary>
        public decimal couponPrice { get; set; }
        /// <summary>
        /// 优惠券抵扣金额
        /// </summary>
        public decimal couponDiscountPrice { get; set; }
        
        /// <summary>
        /// Has no description and is kept as received.
        /// </summary>
        public decimal disamount { get; set; }
        /// <summary>
        /// 优惠券状态（草稿、已开启、已停止、已终止）
        /// </summary>

        public string couponState { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string couponName { get; set; }
        /// <summary>
        /// 优惠券使用时间
        /// </summary>
        public string expireDate { get; set; }
        /// <summary>
        /// Purchase date, as text.
        /// </summary>
        public string buyingDate { get; set; }
        /// <summary>
        /// Same purchase date as buyingDate, as a DateTime; keep the two consistent.
        /// </summary>
        public DateTime buyingDate1 { get; set; }
        /// <summary>
        /// Date of use, as text.
        /// </summary>
        public string usingDate { get; set; }
        /// <summary>
        ///  优惠券类型（折扣券或现金券）
        /// </summary>
        public string couponType { get; set; }//优惠券类型
        /// <summary>
        /// Operator id.
        /// </summary>
        public string operid { get; set; }
        /// <summary>
        /// Extra field kept as received.
        /// </summary>
        public string other2 { get; set; }
        /// <summary>
        /// Number of coupons.
        /// </summary>
        public int couponNum { get; set; }
        /// <summary>
        /// Full coupon code.
        /// </summary>
        public string couponAllCode { get; set; }
        /// <summary>
        /// Member card number.
        /// </summary>
        public string cardNumber { get; set; }//会员卡号
        /// <summary>
        /// Where the exchange came from.
        /// </summary>
        public string exchangeSource { get; set; }
        /// <summary>
        /// Store id.
        /// </summary>
        public string storeId { get; set; }
        /// <summary>
        /// Staff member.
        /// </summary>
        public string worker { get; set; }
        /// <summary>
        /// Name of the goods.
        /// </summary>
        public string goodsName { get; set; }
        /// <summary>
        /// Barcode of the goods.
        /// </summary>
        public string goodsUpc { get; set; }//商品条形码
        /// <summary>
        /// Stock quantity, held as text.
        /// </summary>
        public string stockQty { get; set; }
        /// <summary>
        /// Member id.
        /// </summary>
        public string userId { get; set; } //会员Id
        /// <summary>
        /// Separate from expireDate and spelled differently; both are kept so each name binds on
        /// its own.
        /// </summary>
        public string exprireDate { get; set; }
        /// <summary>
        /// Goods code.
        /// </summary>
        public string productCode { get; set; } //商品编码

    }

    //自提码
    public class YZ_SelfFetchCode
    {
        /// <summary>
        /// Holds HTML that combines the pickup code and the pickup time, for staff display only.
        /// </summary>
        public string extra_info { get; set; }//自提顺序码,自提码+自提时间组合时HTML 格式,供线下人工展示信息使用
        /// <summary>
        /// Marks one trade; one order yields exactly one pickup sequence code.
        /// </summary>
        public string tid { get; set; }//用于标识唯一交易,一笔订单可生成唯一自提顺序码
    }
}
