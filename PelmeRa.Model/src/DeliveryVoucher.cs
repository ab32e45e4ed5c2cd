using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 配送单原始单号表
    /// </summary>
    [Desc("配送单原始单号表")]
    [Table("DeliveryVoucher")]
    public class DeliveryVoucher : Entity
    {
        #region 实体属性
        /// <summary>
        /// 流水号
        /// </summary>
        [Desc("流水号")]
        [PK]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// 原始单号
        /// </summary>
        [Desc("原始单号")]
        public string VoucherId { get; set; }

        #endregion
    }
}
