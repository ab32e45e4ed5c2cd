using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 品牌积分规则实体
    /// </summary>
    [Desc("品牌积分规则"), Table("ItemBrandIntegral"), JoinTables(@" left join ItemBrand b on b.Id = a.ItemBrandId")]
    public class ItemBrandIntegral : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK()]
        public double FlowId { set; get; }
        /// <summary>
        /// 商品品牌编码
        /// </summary>
        [Desc("商品品牌编码")]
        public string ItemBrandId { set; get; }
        /// <summary>
        /// 商品品牌名称
        /// </summary>
        [Desc("名称"), Derive("b.Name")]
        public string ItemBrandName { set; get; }
        /// <summary>
        /// 消费金额
        /// </summary>
        [Desc("消费金额")]
        public double ConsAmt { set; get; }
        /// <summary>
        /// 积分值
        /// </summary>
        [Desc("积分值")]
        public double IntegralScore { set; get; }
    }
}
