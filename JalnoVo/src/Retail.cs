/*
 * Represents one sales sheet. Its header holds branch, sell way, voucher, amounts, integral
 * values, operator, shift and dates. It also carries entry lines, payment lines, an optional
 * customer and Vip, certificate lists for printing, fee fields and third-party order data. Amount,
 * FinalAmt, the discounts and the fees are plain settable doubles, and nothing here computes or
 * cross-checks them.
 */
using System;
using System.Collections.Generic;

namespace JalnoVo
{
    public class Retail
    {
        /// <summary>
        /// PosId and the two certificate lists are public fields, not properties, so property-only
        /// reflection or binding skips them; both lists start as null.
        /// </summary>
        public string PosId;

        public List<PromotionCertificate> PrintCertificateList;

        public List<PrintGiftCertificateInfo> PrintGiftCertificateInfo;

        public string Id { get; set; }

        public string Type { get; set; }

        public string BranchId { get; set; }

        public string SellWay { get; set; }

        public string SellWayName { get; set; }

        public string VoucherId { get; set; }

        /// <summary>
        /// Amount is not linked to FinalAmt or to the fee fields, so changing one leaves the others
        /// as they were.
        /// </summary>
        public double Amount { get; set; }
        
        public double SheetIntegralAmt { get; set; }

        public double IntegralFlow { get; set; }

        /// <summary>
        /// 此次消费获得的积分是多少
        /// </summary>
        public double EarnedReward { get; set; }//赚取

        public string CrmReceiptNo { get; set; }

        public string TicketChangedFlag { get; set; }

        public string ShiftId { get; set; }

        public string BusinessDate { get; set; }

        public string VipId { get; set; }

        public string OperId { get; set; }

        public string OperName { get; set; }

        /// <summary>
        /// OperDate and BusinessDate are strings, so their format is whatever the writer supplies.
        /// </summary>
        public string OperDate { get; set;  }

        public string OperBranchId { get; set; }

        public string Memo { get; set; }

        public string BusinessOrderNo { get; set; }

     
        public string TransFlag { get; set; }

        /// <summary>
        /// Neither list has an initializer, so both are null until assigned; check them before
        /// iterating or adding.
        /// </summary>
        public List<RetailEntry> RetailEntryList { get; set; }
      
        public List<RetailPay> RetailPayList { get; set; }

        /// <summary>
        /// RetailCustomer and vip are single nested objects that stay null until assigned.
        /// </summary>
        public RetailCustomer RetailCustomer { get; set; }

        public Vip vip { get; set; }

        public double printIntegral { get; set; }

        public string UniquenessStr { get; set; }

        public String AssistantId { get; set; }

        public string DutyTime { get; set; }
        /// <summary>
        /// 平台服务费
        /// </summary>
        public double actPlatformFee{ get; set; }
        /// <summary>
        /// 店铺活动优惠
        /// </summary>
        public double actShopFee { get; set; }
        /// <summary>
        /// 打包费
        /// </summary>
        public double packingFee { get; set; }
        /// <summary>
        /// 平台服务费
        /// </summary>
        public double platformServiceFee { get; set; }
        /// <summary>
        /// 配送费
        /// </summary>
        public double shippingFee { get; set; }
        /// <summary>
        /// 外卖平台编码
        /// </summary>
        public String wmCode { get; set; }
        /// <summary>
        /// 外卖平台名称
        /// </summary>
        public String wmName { get; set; }
        public String thirdDaySeq { get; set; }
        /// <summary>
        /// 支付图片pdf格式
        /// </summary>
        public String picCode64 { get; set; }
        /// <summary>
        /// 小票来源 是店铺系统;1 还是 云订单系统2
        /// </summary>
        public string SheetSource { get; set; }
        /// <summary>
        /// 云订单系统的订单ID
        /// </summary>
        public string thirdOrderId { get; set; }
        /// <summary>
        /// 订单返利的金额
        /// </summary>
        public double RebateAmt { get; set; }
        /// <summary>
        /// 订单返利的积分
        /// </summary>
        public double RebateIntegral { get; set; }
        /// <summary>
        /// 单据优惠之后的金额
        /// </summary>
        public double FinalAmt { get; set; }
        /// <summary>
        /// 单据优惠之后的积分（）
        /// </summary>
        public double FinalIntegral { get; set; }
        /// <summary>
        /// 商品折扣额 无
        /// </summary>
        public double UnitDiscountAmt { get; set; }
        /// <summary>
        /// YSshippingType and Memo2 to Memo5 are extra strings with no meaning enforced here.
        /// </summary>
        public string YSshippingType { get; set; }
        public string Memo2 { get; set; }
        public string Memo3 { get; set; }
        public string Memo4 { get; set; }
        public string Memo5 { get; set; }
        /// <summary>
        /// 只有在代购等团购业务中使用
        /// 通过订单编码，可以确定某个团购业务的某个人
        /// </summary>
        public string EvtatixOrderCipher { get; set; }

        /// <summary>
        /// VipDiscountAmt is separate from UnitDiscountAmt and FinalAmt, and no code here derives
        /// any one of them from the others.
        /// </summary>
        public double VipDiscountAmt { get; set; }
    }
}
