/*
 * Defines XML shapes used to read payment-gateway replies with XmlSerializer, grouped as nested
 * types of one holder class. Two families exist: classes rooted at a Result element with flat
 * child elements, and classes rooted at an alipay element. Each alipay-rooted reply wraps an
 * is_success flag, sign, sign_type and error text, plus a response element holding an inner alipay
 * element with that call's data. Each of these reply classes is tied to its own response wrapper
 * and inner data class, so the three must change together. All values are strings, so
 * deserialization does no parsing or range checks.
 */
using System.Xml.Serialization;


namespace JalnoVo
{
    //支付宝返回信息
    public class ZFBInterFaceReturnInfo
    {
        /// <summary>
        /// The outer class declares no fields or properties, so this empty constructor builds an
        /// object with no state; the nested types are reached as ZFBInterFaceReturnInfo.returnPay1
        /// and so on, with no instance needed.
        /// </summary>
        public ZFBInterFaceReturnInfo() { }
        //支付返回

        [XmlRoot(ElementName = "Result")]
        public class returnPay
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 结果码
            /// </summary>
            public string ResultCode { get; set; }
            /// <summary>
            /// 返回码描述
            /// </summary>
            public string Message { get; set; }
            /// <summary>
            /// 买家支付宝账号
            /// </summary>
            public string BuyerLogonID { get; set; }
            /// <summary>
            /// 支付宝交易号
            /// </summary>
            public string OnlineTradeNo { get; set; }

            /// <summary>
            /// 银行交易凭证
            /// </summary>
            public string TradeNo { get; set; }
            /// <summary>
            /// 支付时间yyyyMMddHHmnmss
            /// </summary>
            public string PayTime { get; set; }
            /// <summary>
            /// 支付信息
            /// </summary>
            public string FundBills { get; set; }

        }

        //交易查询

        [XmlRoot(ElementName = "Result")]
        public class returnQuery
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 结果码
            /// </summary>
            public string ResultCode { get; set; }
            /// <summary>
            /// 返回码描述
            /// </summary>
            public string Message { get; set; }
            /// <summary>
            /// 买家支付宝账号
            /// </summary>
            public string BuyerLogonID { get; set; }
            /// <summary>
            /// 支付宝交易号
            /// </summary>
            public string OnlineTradeNo { get; set; }

            /// <summary>
            /// 银行交易凭证
            /// </summary>
            public string TradeNo { get; set; }
            /// <summary>
            /// 支付时间yyyyMMddHHmnmss
            /// </summary>
            public string PayTime { get; set; }
            /// <summary>
            /// 支付信息
            /// </summary>
            public string FundBills { get; set; }
        }

        //取消交易

        [XmlRoot(ElementName = "Result")]
        public class returnCancel
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 结果码
            /// </summary>
            public string ResultCode { get; set; }
            /// <summary>
            /// 返回码描述
            /// </summary>
            public string Message { get; set; }
        }


        //交易退款
        [XmlRoot(ElementName = "Result")]
        public class returnRefund
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 结果码
            /// </summary>
            public string ResultCode { get; set; }
            /// <summary>
            /// 返回码描述
            /// </summary>
            public string Message { get; set; }
            /// <summary>
            /// 买家支付宝账号
            /// </summary>
            public string BuyerLogonID { get; set; }
            /// <summary>
            /// 保留域
            /// </summary>
            public string FundBills { get; set; }
        }


        //二维码会员激活

        [XmlRoot(ElementName = "Result")]
        public class returnCustActive
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 结果码
            /// </summary>
            public string ResultCode { get; set; }
            /// <summary>
            /// 返回码描述
            /// </summary>
            public string Message { get; set; }
            /// <summary>
            /// 持卡人姓名
            /// </summary>
            public string CustName { get; set; }
            /// <summary>
            /// 会员所在门店
            /// </summary>
            public string BranchName { get; set; }

            /// <summary>
            /// 会员累计交易总次数
            /// </summary>
            public string FinancialType { get; set; }
            /// <summary>
            /// 账户当前可使用余额
            /// </summary>
            public string SellerNo { get; set; }
        }

        //卡密码修改、重置、状态修改

        [XmlRoot(ElementName = "Result")]
        public class returnCustStatus
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 结果码
            /// </summary>
            public string ResultCode { get; set; }
            /// <summary>
            /// 返回码描述
            /// </summary>
            public string Message { get; set; }
        }

        //交易预下单---商户扫支付宝条形码

        [XmlRoot(ElementName = "Result")]
        public class returnPreCreate
        {
            /// <summary>
            /// 描述
            /// </summary>
            public string Code { get; set; }
            /// <summary>
            /// 结果码
            /// </summary>
            public string ResultCode { get; set; }
            /// <summary>
            /// 返回码描述
            /// </summary>
            public string Message { get; set; }
            /// <summary>
            /// 二维码返回通行码
            /// </summary>
            public string QRCode { get; set; }
            /// <summary>
            /// 支付宝交易号
            /// </summary>
            public string OnlineTradeNo { get; set; }
        }

        #region 测试接口

        /// <summary>
        /// Root type for a pay reply read from an alipay element that contains is_success,
        /// response, sign, sign_type and error. XmlRoot sets only the outer element name;
        /// properties without attributes match child elements by exact, case-sensitive property
        /// name, so the lowercase spellings must stay. Elements missing from the reply leave their
        /// properties null.
        /// </summary>
        [XmlRoot(ElementName = "alipay")]
        public class returnPay1
        {
            /// <summary>
            /// 调用是否成功
            /// </summary>
            public string is_success { get; set; }
            /// <summary>
            /// response
            /// </summary>
            [XmlElement(ElementName = "response")]
            public response Response { get; set; }
            /// <summary>
            /// 签名
            /// </summary>
            public string sign { get; set; }
            /// <summary>
            /// 签名方式
            /// </summary>
            public string sign_type { get; set; }
            /// <summary>
            /// 错误信息
            /// </summary>
            public string error { get; set; }
        }

        /// <summary>
        /// Wrapper for the response element; its Alipay property maps to a child named alipay, the
        /// same name as the document root, which XmlSerializer tells apart by nesting level.
        /// </summary>
        public class response
        {
            /// <summary>
            /// alipay
            /// </summary>
            [XmlElement(ElementName = "alipay")]
            public alipay Alipay { get; set; }
        }
        /// <summary>
        /// Data carried by a pay reply; each property reads the child element with the same
        /// lowercase name.
        /// </summary>
        public class alipay
        {
            /// <summary>
            ///  数据
            /// </summary>
            public string buyer_logon_id { get; set; }            
            /// <summary>
            /// gmt_payment is kept as raw text, so whatever date format it holds is neither checked
            /// nor converted here.
            /// </summary>
            public string gmt_payment { get; set; }            
            /// <summary>
            /// result_code sits inside the nested data while is_success sits on the root, so
            /// reading one never fills the other and both levels have to be inspected separately.
            /// </summary>
            public string result_code { get; set; }            
            public string trade_no { get; set; }            
            /// <summary>
            /// The two error detail fields arrive as plain text; if the reply leaves them out they
            /// are null, not empty strings.
            /// </summary>
            public string detail_error_code { get; set; }           
            public string detail_error_des { get; set; }
        }

        /// <summary>
        /// Root type for the pre-create reply, laid out like returnPay1 except that Response is
        /// typed response1, so the inner alipay element is read into alipay1 instead of alipay.
        /// </summary>
        [XmlRoot(ElementName = "alipay")]
        public class returnPreCreate1
        {
            /// <summary>
            /// 调用是否成功
            /// </summary>
            public string is_success { get; set; }
            /// <summary>
            /// response
            /// </summary>
            [XmlElement(ElementName = "response")]
            public response1 Response { get; set; }
            /// <summary>
            /// 签名
            /// </summary>
            public string sign { get; set; }
            /// <summary>
            /// 签名方式
            /// </summary>
            public string sign_type { get; set; }
            /// <summary>
            /// 错误信息
            /// </summary>
            public string error { get; set; }
        }

        /// <summary>
        /// A separate wrapper is needed because XmlSerializer fixes the inner element's type per
        /// property; reusing response here would read the inner element as pay data, and qr_code,
        /// having no matching property there, would be skipped.
        /// </summary>
        public class response1
        {
            /// <summary>
            /// alipay
            /// </summary>
            [XmlElement(ElementName = "alipay")]
            public alipay1 Alipay { get; set; }
        }
        /// <summary>
        /// Data carried by a pre-create reply; qr_code is kept exactly as received, with no length
        /// or format rule applied.
        /// </summary>
        public class alipay1
        {
            /// <summary>
            ///  数据
            /// </summary>
            public string qr_code { get; set; }
            /// <summary>
            /// These result and error names repeat in every inner data class but are declared
            /// separately in each, so renaming one reply's element does not affect the others.
            /// </summary>
            public string result_code { get; set; }
            public string detail_error_code { get; set; }
            public string detail_error_des { get; set; }
        }

        /// <summary>
        /// Root type for the query reply; its Response is typed responseQuery, which routes the
        /// inner element into alipayQuery.
        /// </summary>
        [XmlRoot(ElementName = "alipay")]
        public class returnQuery1
        {
            /// <summary>
            /// 调用是否成功
            /// </summary>
            public string is_success { get; set; }
            /// <summary>
            /// response
            /// </summary>
            [XmlElement(ElementName = "response")]
            public responseQuery Response { get; set; }
            /// <summary>
            /// 签名
            /// </summary>
            public string sign { get; set; }
            /// <summary>
            /// 签名方式
            /// </summary>
            public string sign_type { get; set; }
            /// <summary>
            /// 错误信息
            /// </summary>
            public string error { get; set; }
        }

        /// <summary>
        /// Wrapper for the query reply's response element, mapping Alipay to the nested alipay
        /// child as the other wrappers do.
        /// </summary>
        public class responseQuery
        {
            /// <summary>
            /// alipay
            /// </summary>
            [XmlElement(ElementName = "alipay")]
            public alipayQuery Alipay { get; set; }
        }
        /// <summary>
        /// Data carried by a query reply; compared with the pay data it adds out_trade_no and
        /// trade_status and has no gmt_payment.
        /// </summary>
        public class alipayQuery
        {
            /// <summary>
            ///  数据
            /// </summary>
            public string buyer_logon_id { get; set; }
            public string trade_no { get; set; }
            public string out_trade_no { get; set; }
            public string result_code { get; set; }
            public string detail_error_code { get; set; }
            public string detail_error_des { get; set; }
            /// <summary>
            /// trade_status is a plain string, so nothing in this class restricts or converts its
            /// value.
            /// </summary>
            public string trade_status { get; set; }
        }

        /// <summary>
        /// Root type for the cancel reply; Response is typed responseCancel1, so the inner element
        /// fills alipayCancel1.
        /// </summary>
        [XmlRoot(ElementName = "alipay")]
        public class returnCancel1
        {
            /// <summary>
            /// 调用是否成功
            /// </summary>
            public string is_success { get; set; }
            /// <summary>
            /// response
            /// </summary>
            [XmlElement(ElementName = "response")]
            public responseCancel1 Response { get; set; }
            /// <summary>
            /// 签名
            /// </summary>
            public string sign { get; set; }
            /// <summary>
            /// 签名方式
            /// </summary>
            public string sign_type { get; set; }
            /// <summary>
            /// 错误信息
            /// </summary>
            public string error { get; set; }
        }

        /// <summary>
        /// Wrapper for the cancel reply's response element, pointing its Alipay property at the
        /// cancel data type.
        /// </summary>
        public class responseCancel1
        {
            /// <summary>
            /// alipay
            /// </summary>
            [XmlElement(ElementName = "alipay")]
            public alipayCancel1 Alipay { get; set; }
        }
        /// <summary>
        /// Data carried by a cancel reply; it has retry_flag and out_trade_no but no buyer_logon_id
        /// or trade_no, unlike the pay and refund data.
        /// </summary>
        public class alipayCancel1
        {
            /// <summary>
            ///  数据
            /// </summary>
            public string retry_flag { get; set; }
            /// <summary>
            /// out_trade_no is read here as text in the same way as in the query data, with no link
            /// between the two classes.
            /// </summary>
            public string out_trade_no { get; set; }          
            public string result_code { get; set; }
            public string detail_error_code { get; set; }
            public string detail_error_des { get; set; }
        }

        /// <summary>
        /// Root type for the refund reply; Response is typed responseRefund1, so the inner element
        /// fills alipayRefund1.
        /// </summary>
        [XmlRoot(ElementName = "alipay")]
        public class returnRefund1
        {
            /// <summary>
            /// 调用是否成功
            /// </summary>
            public string is_success { get; set; }
            /// <summary>
            /// response
            /// </summary>
            [XmlElement(ElementName = "response")]
            public responseRefund1 Response { get; set; }
            /// <summary>
            /// 签名
            /// </summary>
            public string sign { get; set; }
            /// <summary>
            /// 签名方式
            /// </summary>
            public string sign_type { get; set; }
            /// <summary>
            /// 错误信息
            /// </summary>
            public string error { get; set; }
        }

        /// <summary>
        /// Wrapper for the refund reply's response element, pointing its Alipay property at the
        /// refund data type.
        /// </summary>
        public class responseRefund1
        {
            /// <summary>
            /// alipay
            /// </summary>
            [XmlElement(ElementName = "alipay")]
            public alipayRefund1 Alipay { get; set; }
        }
        /// <summary>
        /// Data carried by a refund reply; it has the buyer and trade fields of the pay data but no
        /// gmt_payment.
        /// </summary>
        public class alipayRefund1
        {
            /// <summary>
            ///  数据
            /// </summary>
            public string buyer_logon_id { get; set; }
            public string trade_no { get; set; }
            public string result_code { get; set; }
            public string detail_error_code { get; set; }
            /// <summary>
            /// Error detail text is taken as is; a missing element leaves it null.
            /// </summary>
            public string detail_error_des { get; set; }
        }
        #endregion
    }
}
