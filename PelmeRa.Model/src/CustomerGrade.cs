using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户等级
    /// </summary>
    [Desc("客户等级")]
    [Table("CustomerGrade")]
    public class CustomerGrade : Entity
    {
        /// <summary>
        /// 等级编码
        /// </summary>
        [PK]
        [Desc("等级编码")]
        public string Id { get; set; }
        /// <summary>
        /// 等级名称
        /// </summary>
        [Desc("等级名称")]
        public string Name { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 价格浮动比例
        /// </summary>
        [Desc("价格浮动比例")]
        [Precision(4)]
        public double Discount { get; set; }
        /// <summary>
        /// 基准价
        /// </summary>
        [Desc("基准价")]
        public string PriceType { get; set; }
    }
}
