using System;

namespace MireLio.Contract.IUnionPay
{
        /// <summary>
        /// This is a generic reply wrapper. Data is an array, so a call that yields one result
        /// still returns a one-element array. The codes Status can take are not defined in this
        /// type.
        /// </summary>
        public class ApiResult<T>
    {
        /// <summary>
        /// 返回状态
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 数据
        /// </summary> 
        public T[] Data { get; set; }
    }
   
    /// <summary>
    /// No DataContract attributes are used, so serializers that accept plain objects include every
    /// public property under its own name.
    /// </summary>
    public class GetCardBalanceRequest
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }
    }
    /// <summary>
    /// Balance is decimal, which keeps money values exact. For example, 0.1 + 0.2 is exactly 0.3,
    /// with no binary rounding.
    /// </summary>
    public class GetCardBalanceResponse
    {
        /// <summary>
        /// 会员名称
        /// </summary>
        public string VipName { get; set; }
        /// <summary>
        /// 余额
        /// </summary>
        public decimal Balance { get; set; }
    }
    /// <summary>
    /// Checking a return takes a TicketNo and a CardNo together with Serial.
    /// </summary>
    public class CheckReturnRequest
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 小票编号
        /// </summary>
        public string TicketNo { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }
    }
    /// <summary>
    /// ReturnQuantity is an int, so only whole units can be returned.
    /// </summary>
    public class CheckReturnResponse
    {       
        /// <summary>
        /// 小票编号
        /// </summary>
        public string TicketNo { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        public int ReturnQuantity { get; set; }
        /// <summary>
        /// 退货金额
        /// </summary>
        public decimal ReturnAmount { get; set; }
    }
    /// <summary>
    /// PayAmount, TotalAmount and InputAmount are three separate decimals; nothing in the type
    /// relates them to each other.
    /// </summary>
    public class PaymentRequest
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 小票编号
        /// </summary>
        public string TicketNo { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// 终端编号
        /// </summary>
        public string PosId { get; set; }
        /// <summary>
        /// 机构编号
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 商品总额
        /// </summary>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// 录入金额
        /// </summary>
        public decimal InputAmount { get; set; }
    }
    /// <summary>
    /// PaymentResponse and ReturnResponse have the same properties. TradeResponse has these minus
    /// FlowId.
    /// </summary>
    public class PaymentResponse
    {
        /// <summary>
        /// 流水表主键
        /// </summary>
        public int FlowId { get; set; }
        /// <summary>
        /// 卡余额
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// 消费商户
        /// </summary>
        public string MerchantId { get; set; }
        /// <summary>
        /// 消费产生积分
        /// </summary>
        public int Integral { get; set; }
        /// <summary>
        /// 会员卡总积分
        /// </summary>
        public int TotalIntegral { get; set; }
    }
    /// <summary>
    /// Serial is the only property in the request.
    /// </summary>
    public class MerchantValidateRequest
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public string Serial { get; set; }
    }
    /// <summary>
    /// Flag is a string, so the values listed above are compared as the text "0", "1" and "2", not
    /// as numbers.
    /// </summary>
    public class MerchantValidateResponse
    {
        /// <summary>
        /// 密码处理标志 0不处理1 md5加密 2 des加密
        /// </summary>
        public string Flag { get; set; }
        /// <summary>
        /// 卡框密码
        /// </summary>
        public string CardPassword { get; set; }
    }
    /// <summary>
    /// Type is a one-letter string, with the letters listed above. The entered amount is named
    /// InputBalance here but InputAmount in PaymentRequest and ReturnRequest, so the JSON names
    /// differ.
    /// </summary>
    public class TradeRequest
    {
        /// <summary>
        /// A现金B支付宝C微信D实创
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 流水号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 小票编号   
        /// </summary>
        public string TicketNo { get; set; }
        /// <summary>
        /// 退货小票编号
        /// </summary>
        public string  OrignalTicketNo { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// 终端编号
        /// </summary>
        public string PosId { get; set; }
        /// <summary>
        /// 机构编号
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>     
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 录入金额
        /// </summary>
        public decimal InputBalance { get; set; }
        /// <summary>
        /// 商品金额
        /// </summary>
        public decimal  TotalAmount { get; set; }   
    }
    /// <summary>
    /// There is no FlowId, unlike PaymentResponse and ReturnResponse. Integral and TotalIntegral
    /// are ints, so points are whole numbers.
    /// </summary>
    public class TradeResponse
    {
        /// <summary>
        /// 卡余额
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// 消费商户
        /// </summary>
        public string MerchantId { get; set; }
        /// <summary>
        /// 消费产生积分
        /// </summary>
        public int Integral { get; set; }
        /// <summary>
        /// 会员卡总积分
        /// </summary>
        public int TotalIntegral { get; set; }        
    }
    /// <summary>
    /// There is no CardNo and no PayAmount; the return is described by the two ticket numbers and
    /// ReturnAmount.
    /// </summary>
    public class ReturnRequest
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 小票编号
        /// </summary>
        public string TicketNo { get; set; }
        /// <summary>
        /// 退货小票编号
        /// </summary>
        public string OrignalTicketNo { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperId { get; set; }
        /// <summary>
        /// 终端编号
        /// </summary>
        public string PosId { get; set; }
        /// <summary>
        /// 机构编号
        /// </summary>
        public string BranchId { get; set; }
        /// <summary>
        /// 退货金额
        /// </summary>
        public decimal  ReturnAmount { get; set; }
        /// <summary>
        /// 录入金额
        /// </summary>
        public decimal InputAmount { get; set; }
    }
    /// <summary>
    /// The properties match PaymentResponse exactly, so one client type can read both.
    /// </summary>
    public class ReturnResponse
    {
        /// <summary>
        /// 流水表主键
        /// </summary>
        public int FlowId { get; set; }
        /// <summary>
        /// 卡余额
        /// </summary>
        public decimal Balance { get; set; }
        /// <summary>
        /// 消费商户
        /// </summary>
        public string MerchantId { get; set; }
        /// <summary>
        /// 消费产生积分
        /// </summary>
        public int Integral { get; set; }
        /// <summary>
        /// 会员卡总积分
        /// </summary>
        public int TotalIntegral { get; set; } 
    }
    /// <summary>
    /// CardFlag is an int here, while MerchantValidateResponse.Flag is a string.
    /// </summary>
    public class GetVipPasswordResponse
    {
        /// <summary>
        /// 卡密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 卡密码标志
        /// </summary>
        public int CardFlag { get; set; }
    }


}
