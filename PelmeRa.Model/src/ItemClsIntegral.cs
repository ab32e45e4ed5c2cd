using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 类别积分规则实体
    /// </summary>
    [Desc("类别积分规则"), Table("ItemClsIntegral"), JoinTables(@" left join ItemCls b on b.Id = a.ItemClsId")]
    public class ItemClsIntegral : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号"), PK()]
        public double FlowId { set; get; }
        /// <summary>
        /// 商品类别编码
        /// </summary>
        [Desc("商品类别编码")]
        public string ItemClsId { set; get; }
        /// <summary>
        /// 商品类别名称
        /// </summary>
        [Desc("名称"), Derive("b.Name")]
        public string ItemClsName { set; get; }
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
