using System.Collections.Generic;

namespace DorraVik
{
    /// <summary>
    /// 支付结果类
    /// </summary>
   public class ForeReturnPayment
    {
       /// <summary>
       /// 标签--zfcg 支付成功
       /// </summary>
       public string tag { get; set; }

       /// <summary>
       /// 时间
       /// </summary>
       public string random { get; set; }

       /// <summary>
       /// 支付状态及金额
       /// </summary>
       public List<FroePayment> list { get; set; }

    }
}
