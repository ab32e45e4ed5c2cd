namespace ElleRio.Api
{
   /// <summary>
   /// TransFlag selects the conversion: 1 converts points, 2 converts an amount.
   /// </summary>
   public class IntegralTransferRequest
   {
       /// <summary>
       /// 分店
       /// </summary>
       public string branchId { get; set; }
       /// <summary>
       /// 会员卡号
       /// </summary>
       public string vipId { get; set; }
       /// <summary>
       /// 转换积分
       /// </summary>
       public double integral { get; set; }
       /// <summary>
       /// 转换金额
       /// </summary>
       public double TransAmt { get; set; }
       /// <summary>
       /// 转换标志 1：积分转换 2：金额转换
       /// </summary>
       public string TransFlag { get; set; }
       /// <summary>
       /// 转换时会员卡的加密余额
       /// </summary>
       public string EncryBalance { get; set; }
       /// <summary>
       /// 操作员
       /// </summary>
       public string operId { get; set; }


   }
}
