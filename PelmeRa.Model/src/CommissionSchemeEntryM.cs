/*
 * Maps rows of the CommissionSchemeEntry table onto an entity whose only key is SchemeModelId;
 * with no join or Derive attributes, each property reads a column of that table directly.
 */
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Model
{
    /// <summary>
    /// 提成方案明细模型
    /// </summary>
    [Desc("提成明细")]
    [Table("CommissionSchemeEntry")]
    public class CommissionSchemeEntryM : Entity
    {
        /// <summary>
        /// 提成模式流水
        /// </summary>
        [PK]
        [Desc("模式编码")]
        public string SchemeModelId { get; set; }
        [Desc("商品提成方式")]
        public string CommissionWay { get; set; }
        [Desc("提成方式")]
        public string CommissionFlag { get; set; }
        [Desc("默认提成比例")]
        public double DefaultRate { get; set; }
        [Desc("营业额提成方式")]
        public string SaleCommissionWay { get; set; }
        /// <summary>
        /// 编码
        /// </summary>
        [Desc("编码")]
        public string ItemStrId { get; set; }
        /// <summary>
        /// Threshold amount, per its description the sales amount at which commission starts;
        /// stored as a double.
        /// </summary>
        [Desc("达到多少金额提成")]
        public double ShresholdAmt { get; set; }
        /// <summary>
        /// Commission rate as a double; DefaultRate above is a separate column.
        /// </summary>
        [Desc("提成比例")]
        public double CommissionRate { get; set; }
        [Desc("提成金额")]
        public double CommissionAmt { get; set; }
    }
}
