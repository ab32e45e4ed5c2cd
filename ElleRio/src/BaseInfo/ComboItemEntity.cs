/*
 * Serializable row for one component of a combined item: its sequence, quantity, price and amount,
 * plus an optional replacement item with its own sequence and price. All values are independent
 * settable properties, and no member derives another.
 */
using System.Runtime.Serialization;
namespace ElleRio.BaseInfo
{
    [DataContract]
    public class ComboItemEntity
    {
        #region param

        /// <summary>
        /// 组合商品ID
        /// </summary>
        private string _ComboItemId;
        [DataMember]
        public string ComboItemId
        {
            get { return _ComboItemId; }
            set { _ComboItemId = value; }
        }
        /// <summary>
        /// 组合商品编码
        /// </summary>
        private string _ParentItemId;
        [DataMember]
        public string ParentItemId
        {
            get { return _ParentItemId; }
            set { _ParentItemId = value; }
        }
        /// <summary>
        /// 组合序号
        /// </summary>
        private double _P_Sequence;
        /// <summary>
        /// Sequences are doubles, so ordering by them is a floating-point comparison, and values
        /// such as 2.5 are accepted between whole ones.
        /// </summary>
        [DataMember]
        public double P_Sequence
        {
            get { return _P_Sequence; }
            set { _P_Sequence = value; }
        }
        /// <summary>
        /// 组合数量
        /// </summary>
        private double _P_ActualQty;
        [DataMember]
        public double P_ActualQty
        {
            get { return _P_ActualQty; }
            set { _P_ActualQty = value; }
        }
        /// <summary>
        /// 组合零售价
        /// </summary>
        private double _P_ActualPrice;
        [DataMember]
        public double P_ActualPrice
        {
            get { return _P_ActualPrice; }
            set { _P_ActualPrice = value; }
        }
        /// <summary>
        /// 组合额
        /// </summary>
        private double _P_SubAmt;
        /// <summary>
        /// Not computed from P_ActualQty and P_ActualPrice. With quantity 2 and price 3.5 the
        /// product is 7, but the setter stores whatever is assigned, so the writer must keep the
        /// three values consistent.
        /// </summary>
        [DataMember]
        public double P_SubAmt
        {
            get { return _P_SubAmt; }
            set { _P_SubAmt = value; }
        }
        /// <summary>
        /// 替代商品编号
        /// </summary>
        private string _ReplaceItemId;
        /// <summary>
        /// May be null when no replacement is set, in which case R_Sequence and R_ActualPrice keep
        /// their default 0.
        /// </summary>
        [DataMember]
        public string ReplaceItemId
        {
            get { return _ReplaceItemId; }
            set { _ReplaceItemId = value; }
        }
        /// <summary>
        /// 被替代序号
        /// </summary>
        private double _R_Sequence;
        [DataMember]
        public double R_Sequence
        {
            get { return _R_Sequence; }
            set { _R_Sequence = value; }
        }
        /// <summary>
        /// 被替代零售价
        /// </summary>
        private double _R_ActualPrice;
        [DataMember]
        public double R_ActualPrice
        {
            get { return _R_ActualPrice; }
            set { _R_ActualPrice = value; }
        }
        /// <summary>
        /// 功能
        /// </summary>
        private string _Func;
        [DataMember]
        public string Func
        {
            get { return _Func; }
            set { _Func = value; }
        }
        #endregion
    }
}
