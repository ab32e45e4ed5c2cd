using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 一品多码
    /// </summary>
    [Desc("一品多码")]
    [Table("ItemBarcode")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId ")]
    public class ItemBarcode : Entity
    {
        /// <summary>
        /// 编码
        /// </summary>
        [PK]
        [Desc("FlowId")]
        public int FlowId { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }
        /// <summary>
        /// 国际码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称 
        /// </summary>
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }
    }
}
