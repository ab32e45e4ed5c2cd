/*
 * Serializable refund header holding the original orderId, a refundNo, money amounts, status and
 * type codes, and its lines in orderRefundItemVoList, plus sheet-status and transfer fields. All
 * values are stored as given, and nothing here sums or checks the lines.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class YSReturnOrderEntity
    {
        #region P_Order

        private string _createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public string createTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        /// <summary>
        /// Nothing here adds the lines' refundPrice values or refundShippingMoney into it. Lines of
        /// 10 and 5 with shipping 3 do not make it 18 automatically.
        /// </summary>
        private double _money;
        [DataMember]
        public double money
        {
            get { return _money; }
            set { _money = value; }
        }
        /// <summary>
        /// Stored as text with no link to a YSOrderEntity instance; matching the two is up to the
        /// caller.
        /// </summary>
        private string _orderId;
        /// <summary>
        /// 订单ID
        /// </summary>
        [DataMember]
        public string orderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }
        /// <summary>
        /// Null until assigned or when absent from input, so iterating it needs a null check.
        /// </summary>
        private List<YSReturnOrderEntryEntity> _orderRefundItemVoList;
        [DataMember]
        public List<YSReturnOrderEntryEntity> orderRefundItemVoList
        {
            get { return _orderRefundItemVoList; }
            set { _orderRefundItemVoList = value; }
        }
        /// <summary>
        /// //0 小程序 1H5 2 android 3 IOS 4 自提机  微信小程序 0  Alipay小程序1 百度小程序 2 字节跳动小程序  3 QQ小程序 4
        /// </summary>
        private int _orderSource;
        [DataMember]
        public int orderSource
        {
            get { return _orderSource; }
            set { _orderSource = value; }
        }
        private int _platformType;
        /// <summary>
        /// 平台类型： 0小程序;1H5;2Android;3IOS;4自提机
        /// </summary>
        [DataMember]
        public int platformType
        {
            get { return _platformType; }
            set { _platformType = value; }
        }
        private string _reason;
        /// <summary>
        /// 原因
        /// </summary>
        [DataMember]
        public string reason
        {
            get { return _reason; }
            set { _reason = value; }
        }
        /// <summary>
        /// The header refundNo and each line's refundNo are separate strings; nothing copies or
        /// compares them.
        /// </summary>
        private string _refundNo;
        /// <summary>
        /// 退货单号 evtatix
        /// </summary>
        [DataMember]
        public string refundNo
        {
            get { return _refundNo; }
            set { _refundNo = value; }
        }
        /// <summary>
        /// 退配送费
        /// </summary>
        private double _refundShippingMoney;
        [DataMember]
        public double refundShippingMoney
        {
            get { return _refundShippingMoney; }
            set { _refundShippingMoney = value; }
        }
        /// <summary>
        /// A bare int, so values beyond the listed ones are stored unchanged.
        /// </summary>
        private int _refundStatus;
        /// <summary>
        /// 售后单状态 0： 待审核；1：审核通过；2： 审核不通过；3：已提交物流；4：退款成功；5：关闭
        /// </summary>
        [DataMember]
        public int refundStatus
        {
            get { return _refundStatus; }
            set { _refundStatus = value; }
        }
        /// <summary>
        /// 退款类型： 0：仅退款 1：退货退款
        /// </summary>
        private int _type;
        /// <summary>
        /// Stays 0 when absent from input, and 0 is a listed code, so a missing type cannot be told
        /// apart from an explicit 0.
        /// </summary>
        [DataMember]
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        private string _userId;
        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public string userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        #endregion

        #region 新加
        private string _Sheet_status;
        /// <summary>
        /// 单据状态
        /// </summary>
        [DataMember]
        public string Sheet_status
        {
            get { return _Sheet_status; }
            set { _Sheet_status = value; }
        }
        private string _TransFlag;
        /// <summary>
        /// 信息传输已经被mis系统处理
        /// </summary>
        [DataMember]
        public string TransFlag
        {
            get { return _TransFlag; }
            set { _TransFlag = value; }
        }
        #endregion
    }
}
