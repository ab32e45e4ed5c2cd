namespace DorraVik
{
    /// <summary>
    /// 享钱清网线会员基本信息
    /// </summary>
   public class FroeVip
    {
       /// <summary>
       /// 手机号
       /// </summary>
       public string mobile { get; set; }

       /// <summary>
       /// 公众号
       /// </summary>
       public string openid { get; set; }

       /// <summary>
       /// 时间戳
       /// </summary>
       public string random { get; set; }

       /// <summary>
       /// 交易类型
       /// </summary>
       public string tag { get; set; }

       /// <summary>
       /// 会员卡号，如果是优惠码则传"P"+优惠码
       /// </summary>
       public string vipcardno { get; set; }
    }
}
