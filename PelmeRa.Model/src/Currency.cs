using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 币种
    /// </summary>
    [Desc("币种")]
    [Table("Currency")]
    public class Currency : Entity
    {
        /// <summary>
        /// 币种符号
        /// </summary>
        [PK]
        [Desc("币种符号")]
        public string Id { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        [Desc("币种名称")]
        public string Name { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Desc("汇率")]
        public double ExchangeRate { get; set; }

        /// <summary>
        /// 最大面额
        /// </summary>
        [Desc("最大面额")]
        public int MaxMoney { get; set; }
    }
}
