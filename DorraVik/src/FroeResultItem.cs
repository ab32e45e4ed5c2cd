namespace DorraVik
{
    /// <summary>
    /// 享钱卷流水类
    /// </summary>
   public class FroeResultItem
    {
       /// <summary>
       /// 0=成功,1=失败
       /// </summary>
       public string status { get; set; }

       /// <summary>
       /// 交易类型 
       /// </summary>
       public string tag { get; set; }

       /// <summary>
       /// 时间戳
       /// </summary>
       public string random { get; set; }

       /// <summary>
       /// 消息
       /// </summary>
       public string message { get; set; }

       /// <summary>
       /// 会员
       /// </summary>
       public FroeResultVip result { get; set; }
    }
}
