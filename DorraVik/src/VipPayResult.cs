namespace DorraVik
{
    /// <summary>
    /// 官方会员卡信息
    /// </summary>
   public class VipPayResult
    {
      
       /// <summary>
       /// 标签
       /// </summary>
       public string tag { get; set; }

       /// <summary>
       /// 时间戳
       /// </summary>
       public string random { get; set; }

       /// <summary>
       /// 会员支付模式，W 1代表使用,0代表未使用，此标签标识会员支付模式下最终是否使用会员支付
       /// </summary>
       public string isUse { get; set; }
    }
}
