/*
 * Records one payment and reconciliation entry for a store: who paid and when, the payment and
 * accounting method, the card count, the POS book amount, the bank deposit, rounding and
 * difference amounts, and reconciliation and transfer flags. The amounts are separate doubles; the
 * class does not compute DiffAmt or check it against the others. Dates are strings, so no parsing
 * happens here.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{    
    /// <summary>
    /// FlowId is an int here; DataContractSerializer writes members in alphabetical order when no
    /// Order is set, not in declaration order.
    /// </summary>
    [DataContract]
    public class PayAndCheckAccountFlowEntity
    {

        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public int FlowId
        {
            get;
            set;
        }

        /// <summary>
        /// 门店编号
        /// </summary>
        [DataMember]
        public string BranchId
        {
            get;
            set;
        }

        /// <summary>
        /// 缴款人
        /// </summary>
        [DataMember]
        public string PayOperId
        {
            get;
            set;
        }

        /// <summary>
        /// 缴款日期
        /// </summary>
        [DataMember]
        public string PayOperDate
        {
            get;
            set;
        }

        /// <summary>
        /// 缴款方式
        /// </summary>
        [DataMember]
        public string PayWay
        {
            get;
            set;
        }

        /// <summary>
        /// POS记账方式ID
        /// </summary>
        [DataMember]
        public string CoinId
        {
            get;
            set;
        }

        /// <summary>
        /// 张数
        /// </summary>
        [DataMember]
        public int CardCount
        {
            // An int count that defaults to 0; nothing relates it to CoinId or PayWay.
            get;
            set;
        }

        /// <summary>
        /// POS账上金额
        /// </summary>
        [DataMember]
        public double PayAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 缴入银行金额
        /// </summary>
        [DataMember]
        public double DepositAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 抹零金额
        /// </summary>
        [DataMember]
        public double FactAmt
        {
            // Doubles hold amounts in binary, so sums of these fields can differ from exact
            // decimal totals by tiny fractions.
            get;
            set;
        }

        /// <summary>
        /// 差额
        /// </summary>
        [DataMember]
        public double DiffAmt
        {
            get;
            set;
        }

        /// <summary>
        /// 操作员编号
        /// </summary>
        [DataMember]
        public string OperId
        {
            get;
            set;
        }

        /// <summary>
        /// 对账标志
        /// </summary>
        [DataMember]
        public string CheckAccountFlag
        {
            // The flag and CheckOperDate are independent; the class does not stamp the date when
            // the flag changes.
            get;
            set;
        }

        /// <summary>
        /// 对账操作日期
        /// </summary>
        [DataMember]
        public string CheckOperDate
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 划账标志
        /// </summary>
        [DataMember]
        public string TransFlag
        {
            get;
            set;
        }
    }
}
