using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 生鲜折扣码子表
    /// </summary>
    [Desc("生鲜折扣码子表")]
    [Table("FreshDiscountCodeEntry")]
    [JoinTables(@" left join item b on b.Id = a.ItemId 
                   left join itemcls c on c.Id = a.ItemClsId")]
    public class FreshDiscountCodeEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }
       

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }
        /// <summary>
        /// 商品类别编码
        /// </summary>
        [Desc("商品类别编码")]
        public string ItemClsId { get; set; }

        /// <summary>
        /// 商品类别名称
        /// </summary>
        [Desc("商品类别名称")]
        [Derive("c.Name")]
        public string ItemClsName { get; set; }
    }
}
