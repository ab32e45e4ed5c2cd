using System.Collections.Generic;

namespace DorraVik
{
    /// <summary>
    /// 会员结果集
    /// </summary>
   public class FroeResultVip
    {
       /// <summary>
       /// 商品优惠总额，w只在商品销售时使用，支付时可不填
       /// </summary>
       public string preamt { get; set; }

       /// <summary>
       /// 本次消费总金额包括，使用会员卡支付的金额，商品销售的套餐支付的优惠卷的集合，w只在商品销售时使用，支付时可不填
       /// </summary>
       public string payamt { get; set; }

       /// <summary>
       /// 会员卡号，w只在支付时时使用，商品销售时可不填
       /// </summary>
       public string vipno { get; set; }

       /// <summary>
       /// 会员姓名
       /// </summary>
       public string vipname { get; set; }

       /// <summary>
       /// 手机号
       /// </summary>
       public string viptel { get; set; }

       /// <summary>
       /// 会员卡余额
       /// </summary>
       public string cardbalance { get; set; }

       /// <summary>
       /// 会员卡券
       /// </summary>
       public string cardticket { get; set; }

       /// <summary>
       /// 商品
       /// </summary>
       public List<FroeItem> itemList { get; set; }
    }
}
