using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Maps the Item table with its colour and size option codes. ColoursName, SizesName and fiowId
    /// are marked Calc, so they are not columns of Item.
    /// </summary>
    [Desc("商品")]
    [Table("Item")]
    public class ItemColourSize : Entity
    {
        /// <summary>
        /// Item code, used as the primary key.
        /// </summary>
        [PK]
        [Desc("商品编码")]
        public string Id { get; set; }
        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        public string Name { get; set; }
        /// <summary>
        /// 颜色ID号
        /// </summary>
        [Desc("颜色编码")]
        public string ColourOptionId { get; set; }
        /// <summary>
        /// 尺码ID号
        /// </summary>
        [Desc("尺寸编码")]
        public string SizeOptionId { get; set; }
        /// <summary>
        /// 颜色
        /// </summary>
        [Calc]
        public string ColoursName { get; set; }
        /// <summary>
        /// 尺码
        /// </summary>
        [Calc]
        public string SizesName { get; set; }
        /// <summary>
        /// 选项流水号
        /// </summary>
        [Calc]
        public string fiowId { get; set; }

    }
}
