/*
 * Sends a retail client's remote requests for scanned-code payment, reversal, status query, refund
 * and order notices, ticket (coupon) checks and redemptions, and member recharge, gift and lookup
 * calls. Each is a static method that builds a request, logs it, sends it and maps or parses the
 * reply. The payment-side methods build an XML string, sign it with CommonUtilBll.MD5 over the XML
 * followed by Key, and send both by GET to the host in WxServiceUrl, then turn errorCode into a
 * Message. Most ticket and member methods serialise an object or hand-built JSON, POST it with
 * CommonUtilBll.GetUrlPost and deserialise the reply with Newtonsoft.Json. Every method reads the
 * lazily loaded CustId, and all are tied together only by these cached static settings, so they
 * can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using MiraRen;
using JalnoVo;
using System.Data;
using Quanerel.Core;



using System.Windows.Forms;
using Newtonsoft.Json;


namespace DorraVik
{
    /// <summary>
    /// 微信支付 
    /// </summary>
    public class WXPayBLL
    {
        /// <summary>
        /// 微信支付服务器地址
        /// </summary>
        private static string wxServiceUrl;

        /// <summary>
        /// 微信服务密钥
        /// </summary>
        private static string key;

        /// <summary>
        /// 客户ID
        /// </summary>
        private static string custId;

        /// <summary>
        /// 线上客户ID
        /// </summary>
        private static string onlineCustId;

        /// <summary>
        /// 微信支付服务器地址
        /// </summary>
        public static string WxServiceUrl
        {
            // Loads the two host settings once and joins them as "host:port", e.g. "h" and "9000"
            // give "h:9000". The cached value is reused by every later call for the life of the
            // process, so a changed setting takes effect only after a restart.
            get
            {
                // The cache test is emptiness, so an empty stored value sends the getter back to
                // the settings on every access; when both settings are empty the join still yields
                // ":", which is non-empty and so is cached.
                if (string.IsNullOrEmpty(wxServiceUrl))
                {
                    SysSettingBLL ssBll = new SysSettingBLL();
                    wxServiceUrl = ssBll.Load("kmmicro_ip").Value + ":" + ssBll.Load("kmmicro_port").Value ;
                }
                return wxServiceUrl;
            }
        }

        /// <summary>
        /// 微信服务密钥
        /// </summary>
        public static string Key
        {
            // Same lazy caching as WxServiceUrl. This value is appended to each signed payload
            // before hashing, so every signed request depends on it being loaded; it is kept
            // untrimmed, unlike CustId.
            get
            {
                if (string.IsNullOrEmpty(key))
                {
                    SysSettingBLL ssBll = new SysSettingBLL();
                    key = ssBll.Load("kmmicro_token").Value;
                }
                return key;
            }
        }

        /// <summary>
        /// 客户ID
        /// </summary>
        public static string CustId
        {
            get
            {
                // Converted with BaseUtil.VarToStr and trimmed, so stray spaces in the setting
                // never reach request bodies or signatures. An empty result is reloaded on each
                // access, and that emptiness is what the guards in the later methods test.
                if (string.IsNullOrEmpty(custId))
                {
                    SysSettingBLL ssBll = new SysSettingBLL();
                    custId = BaseUtil.VarToStr(ssBll.Load("kmmicro_custid").Value).Trim();
                } 
                return custId;
            }
        }

        /// <summary>
        /// 线上客户ID
        /// </summary>
        public static string OnlineCustId
        {
            get
            {
                // Loaded and trimmed the same way as CustId, from its own setting, with the same
                // reload-while-empty behaviour.
                if (string.IsNullOrEmpty(onlineCustId))
                {
                    SysSettingBLL ssBll = new SysSettingBLL();
                    onlineCustId = BaseUtil.VarToStr(ssBll.Load("online_custId").Value).Trim();
                }
                return onlineCustId;
            }
        }
        
        /// <summary>
        /// 微信支付[reqtype=0]微信客户端刷卡
        /// </summary> 
        public static WXInterfaceReturnInfo MicropayCall(string Amount, string OfflineTicketNo, string OnLineOrderID,
            string Auth_Code, string BranchId)
        {
          

            // This instance is replaced by whatever GetUrl returns, so the fields the switch reads
            // below come from the reply.
            WXInterfaceReturnInfo wxinfo = new WXInterfaceReturnInfo();

            #region 传入参数格式化

            // The signature covers this exact string, declaration included, so reordering elements
            // or changing any format string changes the text the receiving side must hash to
            // verify it.
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            xml.Append("<OrderPay>");
            xml.AppendFormat("<Amount>{0}</Amount>", Amount);
            // PayStatus is always sent as 0 and PayType as 2. The caller's values are inserted
            // exactly as passed, so Amount must already be in the form the receiver expects.
            xml.AppendFormat("<PayStatus>0</PayStatus>");
            // CreateDate and CurrTime come from separate DateTime.Now reads in two formats, one
            // with separators and one as fourteen digits; across a second boundary the two can
            // differ by a second.
            xml.AppendFormat("<CreateDate>{0}</CreateDate>", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            xml.AppendFormat("<OfflineTicketNo>{0}</OfflineTicketNo>",OfflineTicketNo);
            xml.AppendFormat("<OnLineOrderID>{0}</OnLineOrderID>", OnLineOrderID);
            xml.AppendFormat("<PayType>2</PayType>");
            xml.AppendFormat("<Auth_Code>{0}</Auth_Code>", Auth_Code);
            xml.AppendFormat("<CurrTime>{0}</CurrTime>", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            // BranchId is trimmed here, so a null branch throws before any request is sent; the
            // other arguments are used untrimmed.
            xml.AppendFormat("<FromBranchNo>{0}</FromBranchNo>", BranchId.Trim());

            xml.AppendFormat("<CustID>{0}</CustID>", CustId);

            xml.Append("</OrderPay>");

            // The signature is the hash of the complete XML text immediately followed by Key. Only
            // the hash is sent, never the key itself.
            string sign = CommonUtilBll.MD5(xml + Key);

            // The XML and its signature travel as query parameters of a GET request, with
            // placeholder 2 filled by WxServiceUrl.
            string url = string.Format("http://{2}/microservices/weixinpay_wx/MicropayCall?xml={0}&sign={1}", xml, sign, WxServiceUrl);

            // The full URL is logged before the call, so even a failed exchange leaves a record of
            // what was sent.
            InterfaceLog.AddEventRec("微信支付付款[MicropayCall]", url, true, "微信支付");
            wxinfo = CommonUtilBll.GetUrl(url);

            // Turns the reply code into a user-facing Message: "000" clears it to mean success,
            // "002" keeps whatever text the reply carried, and "005" prefixes resultError with a
            // failure note. Any unlisted code gets a check-connection prompt with the code
            // appended, e.g. "999" yields the prompt followed by "999". Because success leaves
            // Message empty, callers should test errorCode.
            switch (wxinfo.errorCode)
            {
                case "000": wxinfo.Message = ""; break;
                case "001": wxinfo.Message = "签名错误"; break;
                case "003": wxinfo.Message = "请输入支付密码"; break;
                case "005": wxinfo.Message = string.Format("支付失败，{0}", wxinfo.resultError); break;
                case "002": wxinfo.Message = string.Format("{0}", wxinfo.Message); break;
                default: wxinfo.Message = string.Format("请确认通讯助手已开启或网络畅通{0}", wxinfo.errorCode); break;
            }
            
            // The mapped message, not the raw reply, is what goes into the second log entry.
            InterfaceLog.AddEventRec("微信支付付款[MicropayCall]", wxinfo.Message,  false, "微信支付");
            #endregion

            return wxinfo;

        }

        /// <summary>
        /// 微信支付[reqtype=7]订单撤销
        /// </summary> 
        public static WXInterfaceReturnInfo Reverse(string OnLineOrderID)
        {

            // The reversal sends only the order id, a timestamp and CustId, signed the same way as
            // MicropayCall, so the reversal is addressed solely by OnLineOrderID.
            WXInterfaceReturnInfo wxinfo = new WXInterfaceReturnInfo();

            #region 传入参数格式化

            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

            xml.Append("<OrderPay>");
            xml.AppendFormat("<OnLineOrderID>{0}</OnLineOrderID>", OnLineOrderID);
            xml.AppendFormat("<CurrTime>{0}</CurrTime>", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            xml.AppendFormat("<CustID>{0}</CustID>", CustId);
            xml.Append("</OrderPay>");

            string sign = CommonUtilBll.MD5(xml + Key);

            string url = string.Format("http://{2}/microservices/weixinpay_wx/Reverse?xml={0}&sign={1}", xml, sign, WxServiceUrl);

            InterfaceLog.AddEventRec("微信支付撤销[Reverse]", url, true, "微信支付");
            wxinfo = CommonUtilBll.GetUrl(url);

            // Here "000" sets an explicit success text, "002" wraps resultError as a reversal
            // failure, and the literal code "00X" passes resultError through unchanged. Anything
            // else gets the connection prompt plus the code.
            switch (wxinfo.errorCode)
            {
                case "000": wxinfo.Message = "撤销成功"; break;
                case "001": wxinfo.Message = "签名错误"; break;
                case "002": wxinfo.Message = string.Format("撤销失败，{0}", wxinfo.resultError); break;
                case "00X": wxinfo.Message = string.Format("{0}", wxinfo.resultError); break;
                default: wxinfo.Message = string.Format("请确认通讯助手已开启或网络畅通{0}", wxinfo.errorCode); break;
            }

            InterfaceLog.AddEventRec("微信支付撤销[Reverse]", wxinfo.Message, false, "微信支付");
            #endregion

            return wxinfo;

        }

        /// <summary>
        /// 微信支付[reqtype=6]订单查询
        /// </summary> 
        public static WXInterfaceReturnInfo SelectOrderStatus(string OnLineOrderID)
        {

            // The query builds the same three-field payload as Reverse and differs only in its
            // endpoint and in how a successful reply is read.
            WXInterfaceReturnInfo wxinfo = new WXInterfaceReturnInfo();

            #region 传入参数格式化

            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

            xml.Append("<OrderPay>");
            xml.AppendFormat("<OnLineOrderID>{0}</OnLineOrderID>", OnLineOrderID);
            xml.AppendFormat("<CurrTime>{0}</CurrTime>", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            xml.AppendFormat("<CustID>{0}</CustID>", CustId);
            xml.Append("</OrderPay>");

            string sign = CommonUtilBll.MD5(xml + Key);

            string url = string.Format("http://{2}/microservices/weixinpay_wx/SelectOrderStatus?xml={0}&sign={1}", xml, sign, WxServiceUrl);

            InterfaceLog.AddEventRec("微信支付查询[SelectOrderStatus]", url, true, "微信支付");
            wxinfo = CommonUtilBll.GetUrl(url);

            switch (wxinfo.errorCode)
            {
                // On success the reply's Message is read as a status flag: exactly "0" becomes the
                // unpaid text, and any other value, including an empty one, becomes the paid text.
                // The caller therefore sees a label, not the raw flag.
                case "000": wxinfo.Message = (wxinfo.Message == "0" ? "未支付" : "已支付"); break;
                case "001": wxinfo.Message = "签名错误"; break;
                case "00X": wxinfo.Message = string.Format("{0}", wxinfo.resultError); break;
                default: wxinfo.Message = string.Format("请确认通讯助手已开启或网络畅通{0}", wxinfo.errorCode); break;
            }

            InterfaceLog.AddEventRec("微信支付查询[SelectOrderStatus]", wxinfo.Message, false, "微信支付");
            #endregion

            return wxinfo;

        }

        /// <summary>
        /// 微信支付[reqtype=8] 线下撤单退款
        /// </summary> 
        public static WXInterfaceReturnInfo Refund(string OnLineOrderID, string OfflineTicketNo, string Amount)
        {

            // The refund adds a refund number, the offline ticket and the amount to the order id,
            // and is signed like the other XML calls.
            WXInterfaceReturnInfo wxinfo = new WXInterfaceReturnInfo();

            #region 传入参数格式化

            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

            xml.Append("<OrderPay>");
            xml.AppendFormat("<OnLineOrderID>{0}</OnLineOrderID>", OnLineOrderID);
            // The refund number is the current time to the second, so two refunds sent within the
            // same second carry the same value. It has the same format as CurrTime but comes from
            // a separate clock read.
            xml.AppendFormat("<out_refund_no>{0}</out_refund_no>", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            xml.AppendFormat("<OfflineTicketNo>{0}</OfflineTicketNo>", OfflineTicketNo);
            xml.AppendFormat("<Amount>{0}</Amount>", Amount);

            xml.AppendFormat("<CurrTime>{0}</CurrTime>", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            xml.AppendFormat("<CustID>{0}</CustID>", CustId);
        
            xml.Append("</OrderPay>");

            string sign = CommonUtilBll.MD5(xml + Key);

            // The request goes to the Refund_wx path on the same configured host.
            string url = string.Format("http://{2}/microservices/weixinpay_wx/Refund_wx?xml={0}&sign={1}", xml, sign, WxServiceUrl);

            InterfaceLog.AddEventRec("微信支付退款[Refund]", url, true, "微信支付");
            wxinfo = CommonUtilBll.GetUrl(url);

            // Unlike the other payment calls, the default branch shows only resultError, with no
            // connection prompt. An unknown code with an empty resultError therefore yields an
            // empty Message.
            switch (wxinfo.errorCode)
            {
                case "000": wxinfo.Message = "退款成功"; break;
                case "001": wxinfo.Message = "签名错误"; break;
                case "002": wxinfo.Message = string.Format("退款失败，{0}", wxinfo.resultError); break;
                default: wxinfo.Message = string.Format("{0}", wxinfo.resultError); break;
            }

            InterfaceLog.AddEventRec("微信支付退款[Refund]", wxinfo.Message, false, "微信支付");
            #endregion

            return wxinfo;

        }

        /// <summary>
        /// 微商城线上单据通知
        /// </summary>
        /// <param name="OnLineOrderID">平台订单号</param>
        public static WXInterfaceReturnInfo UpdateOrderStatus(string OnLineOrderID, string Status, string ExpressSheetId="")
        {
            // The order notice uses a MallOrder root and puts the order id in SheetNo.
            WXInterfaceReturnInfo wxinfo = new WXInterfaceReturnInfo();

            #region 传入参数格式化

            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

            xml.Append("<MallOrder>");
            xml.AppendFormat("<SheetNo>{0}</SheetNo>", OnLineOrderID);
            xml.AppendFormat("<Status>{0}</Status>", Status);
            xml.AppendFormat("<CustID>{0}</CustID>", CustId);
            // The shipping element is added only for a non-empty express id, so notices with and
            // without it sign different strings; the default argument "" leaves it out.
            if (!string.IsNullOrEmpty(ExpressSheetId))
            {
                xml.AppendFormat("<ShippingOrderId>{0}</ShippingOrderId>", ExpressSheetId);
            }
            xml.Append("</MallOrder>");

            string sign = CommonUtilBll.MD5(xml + Key);

            // This path sits directly under microservices rather than under the payment subpath
            // the other XML calls use.
            string url = string.Format("http://{2}/microservices/UdateOrderToPF?xml={0}&sign={1}", xml, sign, WxServiceUrl);

            InterfaceLog.AddEventRec("微商城线上通知[UpdateOrderStatus]", url, true, "微信支付");
            wxinfo = CommonUtilBll.GetUrl(url);

            // "002" is reported as a network-side failure with resultError, and the default branch
            // appends both the code and resultError to the prompt.
            switch (wxinfo.errorCode)
            {
                case "000": wxinfo.Message = ""; break;
                case "001": wxinfo.Message = "签名错误"; break;
                case "002": wxinfo.Message = string.Format("网络原因{0}", wxinfo.resultError); break;
                default: wxinfo.Message = string.Format("请确认通讯助手已开启或网络畅通{0},{1}", wxinfo.errorCode, wxinfo.resultError); break;
            }

            InterfaceLog.AddEventRec("微商城线上通知[UpdateOrderStatus]", wxinfo.Message, false, "微信支付");
            #endregion

            return wxinfo;

        }

        /// <summary>
        /// 限制检查线上卡券
        /// </summary>
        /// <param name="ticket_no">卡券号码</param> 
        public static JalnoVo.WXOnLineReturnInfo RestrictedCheckTicket(string ticket_no, string branchNo,List<TicketItemInfo> list)
        {

            // The ticket check posts JSON to the configured host instead of sending signed XML;
            // the signature travels inside the body.
            string url = string.Format("http://{0}/microservices/RestrictedCheckTicket", WxServiceUrl);

            JalnoVo.WXOnLineReturnInfo wxinfo = new JalnoVo.WXOnLineReturnInfo();

            #region 传入参数格式化
          
            WXOnLineTicketCheckOrUse useinfo = new WXOnLineTicketCheckOrUse();

            #region 不对外   
            useinfo.custID = CustId;
            // ticket_no and branchNo are trimmed, so a null for either throws before any request
            // is made.
            useinfo.ticket_no = ticket_no.Trim();
            useinfo.useBranchNo = branchNo.Trim();
            // Items defaults to an empty list, so the serialised body carries an array even when
            // no list is passed.
            useinfo.Items = new List<TicketItemInfo>();
            int total = 0;
            if (list!=null && list.Count>0)
            {
                useinfo.Items = list;
                // The cost is the sum of itemTotalAmount over the items, converted by
                // BaseUtil.VarToInt; e.g. items of 300 and 200 give 500. total mirrors it for the
                // signature.
                useinfo.useCost = BaseUtil.VarToInt(list.Sum(x => x.itemTotalAmount));
                total = useinfo.useCost;
            }
            string sign=string.Empty;
            // The signed text depends on whether a cost was found. With total 500, ticket "T1" and
            // branch "B1", the hash covers "T1B1500" followed by Key; with no items, or items
            // summing to 0, it covers only "T1" followed by Key.
            if (total!=0)
            {
                sign = CommonUtilBll.MD5(ticket_no.Trim() + useinfo.useBranchNo + total.ToString() + Key);
            }
            else
            {
                   sign=CommonUtilBll.MD5(ticket_no.Trim()+ Key);
            }
            useinfo.sign = sign;
            
            #endregion

            // Serialisation happens after sign is set, so the signature goes out as part of the
            // body.
            string postData = Newtonsoft.Json.JsonConvert.SerializeObject(useinfo);

             InterfaceLog.AddEventRec("微商城卡券检查[RestrictedCheckTicket]",url + ",参数:" + postData, true, "微信支付");

            string wxdata=string.Empty;

                wxdata=CommonUtilBll.GetUrlPost(url, postData);
          
            // An empty reply yields a fresh result with Success false rather than null, so in that
            // case callers can read Success without a null check.
            if (string.IsNullOrEmpty(wxdata))
            {
                wxinfo.Success = false;
                return wxinfo;
            }
            // Otherwise the reply replaces wxinfo entirely, and Success and the other fields are
            // whatever the service returned.
            wxinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<JalnoVo.WXOnLineReturnInfo>(wxdata);

            #endregion

            return wxinfo;

        }


        /// <summary>
        /// 线上卡劵核销
        /// </summary>
        /// <param name="ticket_no">卡券号码</param> 
        public static WXOnLineReturnInfo RestrictedUseTicket(string ticket_no, string branchNo, List<TicketItemInfo> list)
        {

             // The redemption builds the same body and signature as RestrictedCheckTicket and
             // differs only in endpoint. A check and a later redemption of the same ticket and
             // items therefore sign identical strings.
             string url = string.Format("http://{0}/microservices/RestrictedUseTicket", WxServiceUrl);
          
            WXOnLineReturnInfo wxinfo = new WXOnLineReturnInfo();

            #region 传入参数格式化

            WXOnLineTicketCheckOrUse useinfo = new WXOnLineTicketCheckOrUse();
         
            useinfo.custID = CustId;
            useinfo.ticket_no = ticket_no.Trim();
            useinfo.useBranchNo = branchNo.Trim();

            useinfo.Items = new List<TicketItemInfo>();

            int total = 0;
            if (list != null && list.Count > 0)
            {
                useinfo.Items = list;
                useinfo.useCost = BaseUtil.VarToInt(list.Sum(x => x.itemTotalAmount));
                total = useinfo.useCost;
            }
             string sign=string.Empty;

             // Same two signing forms as the check: ticket, branch, total and Key when total is
             // non-zero, otherwise only ticket and Key.
             if (total != 0)
             {
                 sign = CommonUtilBll.MD5(ticket_no.Trim() + useinfo.useBranchNo +total.ToString()+ Key);           
             }
             else
             {
                  sign=CommonUtilBll.MD5(ticket_no.Trim()+  Key);     
             }
             useinfo.sign = sign;
            #endregion

             string postData = JsonConvert.SerializeObject(useinfo);

                 InterfaceLog.AddEventRec("微商城卡券核销[RestrictedUseTicket]",  url + ",参数:" + postData, true, "微信支付");

            string wxdata=string.Empty;

               wxdata=CommonUtilBll.GetUrlPost(url, postData);
           
            // As in the check, an empty reply returns a new result with Success false instead of
            // null.
            if (string.IsNullOrEmpty(wxdata))
            {
                wxinfo.Success = false;
                return wxinfo;
            }
              wxinfo =Newtonsoft.Json.JsonConvert. DeserializeObject<JalnoVo.WXOnLineReturnInfo>(wxdata);
       

            return wxinfo;

        }


        /// <summary>
        /// 卡预核销券
        /// </summary>
        /// <param name="ticket_no">卡券号码</param>
        /// <param name="branchNo">门店编号</param>
        /// <param name="list">零售项目</param>
        /// <param name="retailId">零售单号</param>
        /// <returns></returns>
        public static WXPreUseReturnInfo PreUseTicket(string ticket_no, string branchNo,List<TicketItemInfo> list, string retailId)
        {

            // The pre-use call posts to a fixed HTTPS address rather than the configured host, and
            // its body carries no signature.
            string url = "https://retail.microshop.example/api/Basic/TicketInfo/PreUseTicket";

            WXPreUseReturnInfo wxinfo = new WXPreUseReturnInfo();

            WXOnLineTicketPreUse useinfo = new WXOnLineTicketPreUse();
            useinfo.custid = CustId;
            useinfo.ticket_no = ticket_no.Trim();
            useinfo.useBranchNo = branchNo.Trim();
            // retailId goes into sheetno, which ties this request to a retail sheet;
            // CancelPreUseTicket sends the same ticket, branch and sheet values.
            useinfo.sheetno = retailId;
            useinfo.Items=new List<TicketItemInfo>();
            int total=0;
            if (list!=null && list.Count>0)
            {
                useinfo.Items=list;
                // useCost is the item total, computed as in the restricted calls.
                useinfo.useCost = BaseUtil.VarToInt(list.Sum(x => x.itemTotalAmount));
                total = useinfo.useCost;
            }
            string postData = Newtonsoft.Json.JsonConvert.SerializeObject(useinfo);
             InterfaceLog.AddEventRec("微商城卡预核销券[PreUseTicket]",url + ",参数:" + postData, true, "微信支付");
          string wxdata=  CommonUtilBll.GetUrlPost(url, postData);
         
            // An empty reply returns a fresh result with data false; otherwise the service's own
            // result is returned.
            if (string.IsNullOrEmpty(wxdata))
            {
                wxinfo.data = false; return wxinfo;
            }
            wxinfo = JsonConvert.DeserializeObject<JalnoVo.WXPreUseReturnInfo>(wxdata);

            return wxinfo;
        }

        /// <summary>
        /// 取消卡预核销券
        /// </summary>
        /// <param name="ticket_no">卡券号码</param>
        /// <param name="branchNo">门店编号</param>
        /// <param name="retailId">零售单号</param>
        /// <returns></returns>
        public static WXPreUseReturnInfo CancelPreUseTicket( string ticket_no, string branchNo, string retailId)
        {

            string url = "https://retail.microshop.example/api/Basic/TicketInfo/CancelPreUseTicket";

            WXPreUseReturnInfo wxinfo = new WXPreUseReturnInfo();

            // The cancel call sends no items or cost, only CustId, the trimmed ticket and branch,
            // and the sheet number, so the receiver can match only on those.
            WXOnLineTicketCancelPreUse useinfo = new WXOnLineTicketCancelPreUse();
            useinfo.custID = CustId;
            useinfo.ticket_no =ticket_no.Trim();
            useinfo.useBranchNo = branchNo.Trim();
            useinfo.sheetno = retailId;

            string postData = Newtonsoft.Json.JsonConvert.SerializeObject(useinfo);
              InterfaceLog.AddEventRec("微商城卡取消预核销券[PreUseTicket]",url + ",参数:" + postData, true, "微信支付");
            string wxdata = CommonUtilBll.GetUrlPost(url, postData);
            if (string.IsNullOrEmpty(wxdata))
            {
                wxinfo.data=false; return wxinfo;
            }
            wxinfo = JsonConvert.DeserializeObject<JalnoVo.WXPreUseReturnInfo>(wxdata);
            return wxinfo;
        }

        /// <summary>
        /// 零售单卡券核销结果
        /// </summary>
        /// <param name="ticket_no">卡券号码</param> 
        public static WXUseTicketReturnInfo UseTicket( string ticket_no, string branchNo, string sheetno,bool isSpecialHandle,double useCost, List<TicketItemInfo> listItem)
        {

            // Without a CustId nothing is sent: the failure is logged and null is returned. The
            // remaining methods all open with this guard.
            if (string.IsNullOrEmpty(WXPayBLL.CustId))
            {
                InterfaceLog.AddEventRec("调用[用券]失败", "CustId为空", false, "微信支付");
                return null;
            }

            WXUseTicketReturnInfo info = new WXUseTicketReturnInfo();
            string wxdata = string.Empty;
            try
            {

                WXUseTicket useinfo = new WXUseTicket();

                #region 传入不对外
                // Unlike the restricted calls, ticket_no and branchNo are passed untrimmed, and
                // listItem is used as given, null included.
                useinfo.ticket_no = ticket_no;
                useinfo.sheetno = sheetno;
                useinfo.custID = CustId;//卡券商户ID
                useinfo.useBranchNo = branchNo;
                // useCost arrives as a currency amount and is sent in hundredths: it is converted
                // to decimal and multiplied by 100, so 12.5 becomes 1250.
                useinfo.useCost = BaseUtil.VarToDecimal(useCost) * 100;

                // FromOnlineOrOffline is always true here, and isSpecialHandle is forwarded
                // unchanged from the caller.
                useinfo.FromOnlineOrOffline = true;
                useinfo.isSpecialHandle = isSpecialHandle;
                useinfo.Items = listItem;
                #endregion
                     
                string postData = Newtonsoft.Json.JsonConvert.SerializeObject(useinfo);


                string url = " https://retail.microshop.example/api/Basic/TicketInfo/UseTicket";


                InterfaceLog.AddEventRec("调用用券[UseTicket]", url + ",参数:" + postData, true, "微信支付");


                wxdata = CommonUtilBll.GetUrlPost(url, postData);

                // An empty reply returns the empty result created above, while a thrown exception
                // returns null, so callers see different values for these two failures.
                if (string.IsNullOrEmpty(wxdata))
                {
                    return info;
                }
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("调用[UseTicket]错误", ex.Message, false, "微信支付");
                return null;
            }

            // Deserialisation runs after the try block, so malformed JSON in the reply is not
            // caught here and reaches the caller as an exception.
            info = JsonConvert.DeserializeObject<WXUseTicketReturnInfo>(wxdata);
            return info;
        }

        /// <summary>
        /// 获取线上充值方案[GetOnLineDeposit]
        /// </summary>
        /// <param name="BranchNo">门店编号</param>
        /// <param name="CardTypeNo">卡类型编号</param>
        /// <returns></returns>
        public static WXOnLineDeposit GetOnLineDeposit(string BranchNo,string CardTypeNo)
        {
            if (string.IsNullOrEmpty(WXPayBLL.CustId))
            {
                InterfaceLog.AddEventRec("获取线上充值方案[GetOnLineDeposit]失败", "CustId为空", false, "微信支付");
                return null;
            }

            try
            { 

                WXOnLineDeposit info = new WXOnLineDeposit();
           
                 string url = "https://retail.microshop.example/api/Mall/vipinfo/GetRechargeSettingForOffLine";

                  // The body is built by concatenation, with each value placed between quotes, and
                  // Version is always "1".
                  string postData = "{\"CustID\":\"" + CustId + "\",\"BranchNo\":\"" + BranchNo + "\",\"CardTypeNo\":\"" + CardTypeNo + "\",\"Version\":\"" + 1.ToString() + "\"}";

                InterfaceLog.AddEventRec("微商城获取线上充值方案[GetOnLineDeposit]", url + ",参数:" + postData, true, "微信支付");


                string wxdata = CommonUtilBll.GetUrlPost(url, postData);
                // An empty reply and any exception both give null, so a null result does not tell
                // the caller which of them happened; only the log does.
                if (string.IsNullOrEmpty(wxdata))
                {
                    return null;
                }
                info = JsonConvert.DeserializeObject<JalnoVo.WXOnLineDeposit>(wxdata);


                return info;
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("获取线上充值方案[GetOnLineDeposit]错误", ex.Message, false, "微信支付");
                return null;
            }
        }

        /// <summary>
        /// 会员充值赠券接口[SetWxOnlineDepositGiftInfo]
        /// KMOpenID参数名改成OpenID   来自原接口参数WXOpenID
        /// </summary>
        /// <returns>code: 0000-处理成功</returns>
        public static WxOnlineDepositOrCostGiftReturnInfo SetWxOnlineDepositGiftInfo(string RechargeSettingId, string vrSheetNo, string BranchNo, string OpenID, string CardTypeNo, double Amount)
        {
            if (string.IsNullOrEmpty(WXPayBLL.CustId))
            {
                InterfaceLog.AddEventRec("会员充值赠券接口[SetWxOnlineDepositGiftInfo]失败", "CustId为空", false, "微信支付");
                return null;
            }
            try
            {
                WxOnlineDepositOrCostGiftReturnInfo info = new WxOnlineDepositOrCostGiftReturnInfo();

                //微信支付版本 跟线上商城版本 所用URL是一样的
                 string url = "https://retail.microshop.example/api/Mall/vipinfo/RechargeForOffLine";

                 // Amount is sent as a quoted string from double.ToString under the current
                 // culture, and ProductionType is always "12". The field names in this text are
                 // the ones the receiver reads.
                 string postData = "{\"CustID\":\"" + CustId + "\",\"RechargeSettingId\":\"" + RechargeSettingId + "\",\"OpenID\":\"" + OpenID + "\",\"CardTypeNo\":\"" + CardTypeNo + "\",\"RechargAmount\":\"" + Amount.ToString() + "\",\"BranchNo\":\"" + BranchNo + "\",\"SheetNo\":\"" + vrSheetNo + "\",\"ProductionType\":\"12\" }";

                InterfaceLog.AddEventRec("会员充值赠券接口[SetWxOnlineDepositGiftInfo]", url + ",参数:" + postData, true, "微信支付");

                string wxdata = CommonUtilBll.GetUrlPost(url, postData);

                if (string.IsNullOrEmpty(wxdata))
                {
                    return null;
                }
                // The reply is returned as deserialised, with no check of its code; callers test
                // for the "0000" success code on the result.
                info = JsonConvert.DeserializeObject<WxOnlineDepositOrCostGiftReturnInfo>(wxdata);

                return info;
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("会员充值赠券接口[SetWxOnlineDepositGiftInfo]错误", ex.Message, false, "微信支付");
                return null;
            }
        }

        /// <summary>
        /// 微商城消费赠券接口[SetWxOnlineCostGiftInfo]
        /// </summary>
        /// <returns>code: 0000-处理成功</returns>
        public static WxOnlineDepositOrCostGiftReturnInfo SetWxOnlineCostGiftInfo(string OpenID, string BranchNo, string CardTypeNo, double Amount)
        {
            try
            {
                // Here the CustId guard sits inside the try, so an exception raised while loading
                // the setting is logged and turned into null instead of reaching the caller.
                if (string.IsNullOrEmpty(WXPayBLL.CustId))
                {
                    InterfaceLog.AddEventRec("微商城消费赠券接口[SetWxOnlineCostGiftInfo]失败", "CustId为空", false, "微信支付");
                    return null;
                }

                WxOnlineDepositOrCostGiftReturnInfo info = new WxOnlineDepositOrCostGiftReturnInfo();


                string url = "https://retail.microshop.example/api/Marketing/GiftMarketing/Consume";

                // Same hand-built body pattern as the recharge call, with ProductionType fixed at
                // "12" and Amount sent as a quoted string.
                string postData = "{\"CustID\":\"" + CustId + "\",\"OpenID\":\"" + OpenID + "\",\"BranchNo\":\"" + BranchNo + "\",\"ProductionType\":\"12\",\"CardTypeNo\":\"" + CardTypeNo + "\",\"Amount\":\"" + Amount.ToString() + "\" }";


                InterfaceLog.AddEventRec("微商城消费赠券接口[SetWxOnlineCostGiftInfo]", url + ",参数:" + postData, true, "微信支付");



                string wxdata = CommonUtilBll.GetUrlPost(url, postData);

                if (string.IsNullOrEmpty(wxdata))
                {
                    return null;
                }
                info = JsonConvert.DeserializeObject<WxOnlineDepositOrCostGiftReturnInfo>(wxdata);


                return info;
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("微商城消费赠券接口赠劵接口[SetWxOnlineCostGiftInfo]错误", ex.Message, false, "微信支付");
                return null;
            }
        }

        /// <summary>
        /// 获取会员已有卡券[GetTicketList]
        /// </summary>
        /// <param name="branchNo">门店编号</param>
        /// <param name="openId">会员OpenId</param>
        /// <returns></returns>
        public static List<WxVipTicket> GetTicketList(string branchNo, string openId)
        {
            if (string.IsNullOrEmpty(WXPayBLL.CustId))
            {
                InterfaceLog.AddEventRec("获取会员已有卡券[GetTicketList]失败", "CustId为空", false, "微信支付");
                return null;
            }

            try
            {
                // TicketTypes is fixed to the three kinds CASH, DISCOUNT and GIFT, so only those
                // are requested.
                string postData = "{\"CustID\":\"" + CustId + "\",\"BranchNo\":\"" + branchNo +
                     "\",\"OpenId\":\"" + openId + "\",\"TicketTypes\":[\"CASH\",\"DISCOUNT\",\"GIFT\"]}";

                string url = "https://retail.microshop.example/api/Basic/OpenId/GetTicketList";

                InterfaceLog.AddEventRec("获取会员已有卡券[GetTicketList]", url + ",参数:" + postData, true, "微信支付");


                string wxdata = CommonUtilBll.GetUrlPost(url, postData);
                if (string.IsNullOrEmpty(wxdata))
                {
                    return null;
                }
                var info = JsonConvert.DeserializeObject<WxVipTicketsReturnInfo>(wxdata);
                // Success requires a reply code of exactly "0000" and at least one ticket; a
                // successful reply with no tickets returns null, the same as a failure.
                if (info != null && "0000".Equals(info.code) && info.data != null && info.data.Count > 0)
                {
                    // The list is sorted ascending by TicketClsType, e.g. CASH before DISCOUNT
                    // before GIFT.
                    return info.data.OrderBy(x => x.TicketClsType).ToList();
                }


                return null;
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("获取会员已有卡券[GetTicketList]错误", ex.Message, false, "微信支付");
                return null;
            }
        }

        /// <summary>
        /// 获取推荐卡券
        /// </summary>
        /// <param name="openId">会员OpenId</param>
        /// <returns></returns>
        public static List<TicketInfo> GetUsableTicketByItem(string openId, string branchNo, List<TicketItemInfo> list)
        {
            if (string.IsNullOrEmpty(WXPayBLL.CustId))
            {
                InterfaceLog.AddEventRec("获取获取推荐卡券[GetUsableTicketByItem]失败", "CustId为空", false, "微信支付");
                return null;
            }

            try
            {
                WXOnLineTicketByItemSend sendinfo = new WXOnLineTicketByItemSend();
                sendinfo.custID = CustId;
                sendinfo.openId = openId;
                sendinfo.useBranchNo = branchNo;
                sendinfo.fromOnlineOrOffline = 1;//来自线下
                // The item list is forwarded as given, so a null list is sent as null.
                sendinfo.Items = list;


                string postData = JsonConvert.SerializeObject(sendinfo);
                string url = " https://retail.microshop.example/api/Basic/TicketInfo/GetUsableTicketByItem";

                InterfaceLog.AddEventRec("获取推荐卡券[GetUsableTicketByItem]", url + ",参数:" + postData, true, "微信支付");

                string wxdata = CommonUtilBll.GetUrlPost(url, postData);

                if (string.IsNullOrEmpty(wxdata))
                {
                    return null;
                }
                WXOnLineTicketByItemResult info = JsonConvert.DeserializeObject<WXOnLineTicketByItemResult>(wxdata);
                // Same success test as GetTicketList: code "0000" and a non-empty data list,
                // otherwise null.
                if (info != null && "0000".Equals(info.code) && info.data != null && info.data.Count > 0)
                {
                    List<TicketInfo> ticketList = new List<TicketInfo>();
                    int index = 0;
                    foreach (var item in info.data)
                    {
                        // Tickets are numbered from 1 in reply order into FlowTicketId, so the
                        // third entry gets 3; the numbering is local to this response.
                        index++;
                        item.Message.FlowTicketId = index;
                        // CostAmount arrives in hundredths, is divided by 100 and is passed
                        // through BaseUtil.VarToFloat with 2, so 1250 becomes 12.5.
                        item.Message.CostAmount = BaseUtil.VarToFloat(item.CostAmount / 100d, 2);
                        // A missing TicketClsType is filled from ExtInfo. Text containing the
                        // discount-ticket word gives DISCOUNT, otherwise text containing the
                        // cash-ticket word gives CASH. The discount test runs first, so text with
                        // both words becomes DISCOUNT, and anything else stays empty.
                        if (string.IsNullOrEmpty(item.Message.TicketClsType))
                        {
                            if (!string.IsNullOrEmpty(item.ExtInfo))
                            {
                                if (item.ExtInfo.IndexOf("折扣券") >= 0)
                                {
                                    item.Message.TicketClsType = "DISCOUNT";
                                }
                                else if (item.ExtInfo.IndexOf("现金券") >= 0)
                                {
                                    item.Message.TicketClsType = "CASH";
                                }
                            }
                        }
                        // The returned list holds the reply's own Message objects, which have been
                        // modified in place.
                        ticketList.Add(item.Message);
                    }
                    return ticketList;
                }
                return null;
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("获取获取推荐卡券[GetUsableTicketByItem]错误", ex.Message, false, "微信支付");
                return null;
            }
        }

        /// <summary>
        /// 获取支付即会员OpenId
        /// </summary>
        /// <param name="unionID">支付用户ID</param>
        /// <returns></returns>
        public static string GetEvtatixPayOpenId(string unionID)
        {
            if (string.IsNullOrEmpty(WXPayBLL.CustId))
            {
                InterfaceLog.AddEventRec("获取支付即会员[GetEvtatixPayIsVip]失败", "CustId为空", false, "微信支付");
                return null;
            }

            try
            {
                // unionID is sent as the openID query parameter, placed into the URL as given.
                string url = string.Format("https://retail.microshop.example/api/Mall/VipInfo/GetUnionId?custID={0}&openID={1}", CustId, unionID);
              

                InterfaceLog.AddEventRec("获取支付即会员[GetEvtatixPayIsVip]", url + ",参数:", true, "微信支付");

                // Unlike the other member calls, this is a GET read as UTF-8 text rather than a
                // JSON POST.
                string wxdata = CommonUtilBll.GetUrlForJson(url, "utf-8");
                // There are three outcomes: null when CustId is empty or an exception occurs, ""
                // for an empty reply or any reply without code "0000" and non-empty data, and the
                // trimmed data otherwise. Callers must therefore handle both null and "".
                if (string.IsNullOrEmpty(wxdata))
                {
                    return "";
                }
                EvtatixPayIsVipResult info = JsonConvert.DeserializeObject<EvtatixPayIsVipResult>(wxdata);
                if (info != null && "0000".Equals(info.code) && !string.IsNullOrEmpty(info.data))
                {
                    return BaseUtil.VarToStr(info.data, "").Trim();
                }
                return "";
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("获取支付即会员[GetEvtatixPayIsVip]错误", ex.Message, false, "微信支付");
                return null;
            }
        }

    }
}
