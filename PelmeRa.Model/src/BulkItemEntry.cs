using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 散装商品子表
    /// </summary>
    [Desc("散装商品成分单子表")]
    [Table("BulkItemEntry")]
    [JoinTables(@" left join Item b on b.Id=a.ItemId 
                   left join Unit c on c.Id=b.UnitId 
    ")]
    public class BulkItemEntry : Entity
    {
        #region 实体属性
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId {  get; set; }

        /// <summary>
        /// 父商品编码
        /// </summary>
        [Desc("父商品编码")]
        public string BulkItemId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Derive("b.Barcode")]
        [Desc("成分商品国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("b.Name")]
        [Desc("成分商品名称")]
        public string Name { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Derive("c.Name")]
        [Desc("单位")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        [Derive("b.PurchasePrice")]
        [Desc("进货价")]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 批发价
        /// </summary>
        [Derive("b.SalesPrice")]
        [Desc("批发价")]
        public double SalesPrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Derive("b.RetailPrice")]
        [Desc("零售价")]
        public double RetailPrice { get; set; }    

   
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        #endregion
    }
}
