namespace DorraVik
{
    /// <summary>
    /// 付款信息类
    /// </summary>
   public  class FroePayment
    {
       /// <summary>
       /// “会员支付”，“现金”，支付方法名字
       /// </summary>
       public string payname { get; set; }

       /// <summary>
       /// 支付金额
       /// </summary>
       public string payamount { get; set; }

       /// <summary>
       /// 预留字段，有些支付，酒店等需要显示，跟客户约定好jm=酒店，jm1 =酒店成人，jm5  = 酒店儿童，lsh= 体检流水号
       /// </summary>
       public string paycode { get; set; }
    }
}
