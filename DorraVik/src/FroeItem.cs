namespace DorraVik
{
    /// <summary>
    /// 商品信息
    /// </summary>
   public class FroeItem
    {
       /// <summary>
       /// 商品名称
       /// </summary>
       public string itemname { get; set; }

       /// <summary>
       /// 商品数量
       /// </summary>
       public string qnty { get; set; }

       /// <summary>
       /// 商品单位
       /// </summary>
       public string unit { get; set; }

       /// <summary>
       /// 销售金额
       /// </summary>
       public string salemoney { get; set; }

       /// <summary>
       /// benefit=“惠”，为空的话该商品不参与优惠
       /// </summary>
       public string benefit { get; set; }
    }
}
