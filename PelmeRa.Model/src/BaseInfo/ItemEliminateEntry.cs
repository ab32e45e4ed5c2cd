using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 淘汰单子表表
    /// </summary>   
    [Desc("调价单子表表")]
    [Table("ItemEliminateEntry")]
    [JoinTables(" left join Item b on b.Id = a.ItemId" +
                "\r\n    ")]
    public class ItemEliminateEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("b.Name")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Derive("b.Barcode")]
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Calc]
        public int Total { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
    }

}
