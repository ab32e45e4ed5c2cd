using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 对何种类别的商品设置销售提成
    /// </summary>
    [Desc("类别提成设置")]
    [Table("ItemClsCommission")]
    [JoinTables(" left join ItemCls b on b.Id = a.ItemClsId")]
    public class ItemClsCommission : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 商品类别编码
        /// </summary>
        [Desc("商品类别编码")]
        public string ItemClsId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        [Desc("名称")]
        [Derive("b.Name")]
        public string ItemClsName { get; set; }
        /// <summary>
        /// 提成比例
        /// </summary>
        [Desc("提成比例")]
        public double CommissionRate { get; set; }
    }
}
