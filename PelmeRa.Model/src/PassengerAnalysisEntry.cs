using System;
namespace PelmeRa.Model
{
    /// <summary>
    /// 需要定义为可序列化自有对象
    /// </summary>
    [System.SerializableAttribute()]
    public class PassengerAnalysisEntry
    {
        /// <summary>
        /// Every figure starts as the string "0". Callers that show or parse a result with no data
        /// get zero rather than null.
        /// </summary>
        public PassengerAnalysisEntry()
        {
            //人数
            this.ComQty = "0";
            //销售人数
            this.VipComQty = "0";
            //销售额
            this.SumSaleAamt = "0";
            //交易笔数
            this.SumOrderCount = "0";
            //客单价
            this.CustomerUnitPrice = "0";
            //转化率
            this.TurnoverRate = "0";
        }
        /// <summary>
        /// 人数
        /// </summary>
        public string ComQty { get; set; }
        /// <summary>
        /// 销售人数
        /// </summary>
        public string VipComQty { get; set; }
        /// <summary>
        /// 销售额
        /// </summary>
        public string SumSaleAamt { get; set; }
        /// <summary>
        /// 交易笔数
        /// </summary>
        public string SumOrderCount { get; set; }
        /// <summary>
        /// 客单价
        /// </summary>
        public string CustomerUnitPrice { get; set; }
        /// <summary>
        /// 转化率
        /// </summary>
        public string TurnoverRate { get; set; }
    }
}
