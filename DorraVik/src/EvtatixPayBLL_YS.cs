/*
 * Wraps the payment library's native command interface, YsEvtatixAPI, in static methods. Each
 * method builds a JSON request, sends it under a command name, logs it, and returns the native
 * code, where 0 means success. Commands that produce output go through CommandGetResult. It
 * returns an unmanaged pointer that the caller reads with PtrToStringAnsi where output is used,
 * and then passes to FreeData. Commands without output use Command. After any nonzero code,
 * GetErrorMsg fetches the library's last error text for the log or the caller. HideSecret masks
 * the merchant key in logged JSON.
 */
using System;
using System.Text;
using MiraRen;
using JalnoVo;
using Quanerel.Core;
using VelleVel;
using Newtonsoft.Json;
using Quanerel.Core.Config;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DorraVik
{
    public class EvtatixPayBLL_YS
    {
        public static string GetErrorMsg()
        {
            string result = "";
            // The 512-byte buffer and nSize must agree. Passing ErrorMessage[0] by out lets the
            // native side fill the whole array from its first element.
            Byte[] ErrorMessage = new Byte[512];
            int nSize = 512;
            int res = YsEvtatixAPI.GetLastErrorDesc(out ErrorMessage[0], ref nSize);
            if (res == 0)
            {
                // Encoding.Default is the system ANSI code page. TrimEnd removes the zero bytes
                // left in the unused part of the buffer. When res is nonzero the method returns an
                // empty string.
                string tempString = Encoding.Default.GetString(ErrorMessage);
                result = tempString.TrimEnd('\0');
            }
            return result;
        }

        /// <summary>
        /// 日志中隐藏密钥
        /// </summary>
        private static string HideSecret(string text, string secret)
        {
            // This guard matters for an empty secret, because string.Replace throws
            // ArgumentException when the old value is empty.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(secret))
                return text;
            // Every occurrence is masked. For example, text {"key":"abc"} with secret abc becomes
            // {"key":"***"}. Any other value that contains the same characters is masked as well.
            return text.Replace(secret, "***");
        }

        /// <summary>
        /// 享钱初始化
        /// </summary>
        public static bool Init()
        {
            // Init returns true whatever code the library reports. The code appears only in the
            // event log.
            int result = YsEvtatixAPI.Init();

            InterfaceLog.AddEventRec("有数享钱初始化[Init]", result.ToString(), false, "有数享钱");

            return true;
        }

        /// <summary>
        /// 享钱释放
        /// </summary>
        public static int UnInit()
        {
            int result = YsEvtatixAPI.UnInit();

            InterfaceLog.AddEventRec("有数享钱释放[Shop]", result.ToString(), false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 享钱设置代理
        /// </summary>
        /// <param name="IP">ip</param>
        /// <param name="Port">端口号</param>
        /// <returns></returns>
        public static int setProxy(string IP, int Port)
        {
            InterfaceLog.AddEventRec("有数享钱代理[setProxy]", "Ip:" + IP + "|Port:" + Port.ToString(), true, "有数享钱");

            string errmsg = "";

            // Built by string concatenation. For example, port 8080 yields "port": 8080 as a bare
            // JSON number, while the IP is quoted as given.
            string json = "{\"ip\": \"" + IP + "\",\"port\": " + Port.ToString() + " }";
            int result = YsEvtatixAPI.Command("COMMON_ShowTipWnd",json);
            if (result != 0)
            {
                errmsg = GetErrorMsg();
            }

            InterfaceLog.AddEventRec("有数享钱代理[setProxy]", result.ToString() + ",错误：" + errmsg, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 密钥检测
        /// </summary>
        /// <param name="shopId">商户编码</param>
        /// <param name="shopkey">商户令牌</param>
        /// <returns></returns>
        public static int MidKeyCheck(string shopId, string shopkey, string productType, string erpVersion)
        {
            // The key is written as a literal *** here, because this first log entry is built by
            // hand rather than serialized.
            InterfaceLog.AddEventRec("有数享钱密钥检测[MidKeyCheck]", "商户Id:" + shopId + "商户令牌:***", true, "有数享钱");

            string errmsg = "";

            YsEvtatixCheckModel b = new YsEvtatixCheckModel();
            b.mid = shopId;
            b.key = shopkey;
            b.productType = productType;
            b.erpVersion = erpVersion;
            // The serialized model holds the key in plain text. The log call below masks it with
            // HideSecret, while the native command still receives the unmasked JSON.
            string json = JsonConvert.SerializeObject(b);

            InterfaceLog.AddEventRec("有数享钱密钥检测[MidKeyCheck]:json:", HideSecret(json, shopkey), false, "有数享钱");

            int result = YsEvtatixAPI.Command("COMMON_MidKeyCheck",json);
            if (result != 0)
            {
                errmsg = GetErrorMsg();
            }

            InterfaceLog.AddEventRec("有数享钱密钥检测[MidKeyCheck]:Result:", result.ToString() + ",错误：" + errmsg, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 享钱配置
        /// </summary>
        /// <returns></returns>
        public static int Shop(string shopId, string storeId, string storeName, string storeAddress,
            string storeUser, string storeTelephone, string userId, string userName, string shopkey, string userMobile, string posId, string dogId,string posProductType, string posErpVersion)
        {
            InterfaceLog.AddEventRec("有数享钱登录[Shop]", "商户Id:" + shopId + "|机构Id:" + storeId +
                "|机构名称:" + storeName + "|机构地址:" + storeAddress +
                "|用户:" + storeUser + "|用户电话:" + storeTelephone + "|用户Id:" + userId + "|用户名称:" + userName + "|商户令牌:***" +
                "|用户手机:" + userMobile + "|POS标识:" + posId + "|加密狗标识:" + dogId, true, "有数享钱");

            string errmsg = "";

            // Parameter names differ from the JSON field names. storeId is sent as storeCode,
            // userId as clerkCode, userName as clerkName and userMobile as clerkMobile.
            YsEvtatixShopModel b = new YsEvtatixShopModel();
            b.mid = shopId;
            b.storeCode = storeId;
            b.storeName = storeName;
            b.clerkCode = userId;
            b.clerkName = userName;
            b.shopKey = shopkey;

            b.storeAddress = storeAddress;
            b.storeUser = storeUser;
            b.storeTelephone = storeTelephone;
            b.clerkMobile = userMobile;

            b.posId = posId;
            b.dogId = dogId;

            b.productType = posProductType;
            b.erpVersion = posErpVersion;

            string json = JsonConvert.SerializeObject(b);

            // Only the copy of the JSON that is logged is masked. The command below sends the
            // original string.
            InterfaceLog.AddEventRec("有数享钱登录[Shop_s]:Json:", HideSecret(json, shopkey), false, "有数享钱");

            int result = YsEvtatixAPI.Command("COMMON_StoreSync",json);
            if (result != 0)
            {
                errmsg = GetErrorMsg();
            }

            InterfaceLog.AddEventRec("有数享钱登录[Shop_s]:Result:", result.ToString() + ",错误：" + errmsg, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 控制享钱辅助小浮窗
        /// </summary>
        /// <param name="type">0代表隐藏，1代表显示</param>
        /// <returns></returns>
        public static int ShowYsEvtatix(string type = "0")
        {
            string errmsg = "";

            // type goes in as a JSON string. The log label treats "0" as hide and any other value
            // as show, and the default is "0".
            string json = "{\"show\": \"" + type + "\"}";
            int result = YsEvtatixAPI.Command("COMMON_ShowTipWnd",json);
            if (result != 0)
            {
                errmsg = GetErrorMsg();
            }

            InterfaceLog.AddEventRec("控制享钱辅助小浮窗" + (type == "0" ? "隐藏" : "显示"), result.ToString() + ",错误：" + errmsg, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 获取有效付款方式列表
        /// </summary>
        /// <param name="type">0代表扫码枪，1代表会员卡</param>
        /// <param name="json">列表返回json</param>
        /// <returns></returns>
        public static int getYsEvtatixPayList(string type, ref string json)
        {
            Int32 size = 0;
            IntPtr ptrErrorMessage = System.IntPtr.Zero;
            // Starts at 1, but both branches below overwrite it before it is read.
            int result = 1;
            // Only "0" selects the pay channels. Any other value, including null, asks for the
            // card channels.
            if (type == "0")
            {
                result = YsEvtatixAPI.CommandGetResult("PAY_GetPayChannel","", out ptrErrorMessage, out size);
            }
            else
            {
                result = YsEvtatixAPI.CommandGetResult("PAY_GetCardChannel","", out ptrErrorMessage, out size);
            }
            if (result == 0)
            {
                // The text is read only on success, and json is reset to empty otherwise. The
                // pointer is released afterwards in both cases, so the managed copy must be taken
                // first.
                json = Marshal.PtrToStringAnsi(ptrErrorMessage);
            }
            else
            {
                json = "";
            }
            int res = YsEvtatixAPI.FreeData(ptrErrorMessage);

            // Logs the returned channel list in full, or an empty string after a failure.
            InterfaceLog.AddEventRec("有数享钱付款列表[getPayList]", json, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 创建扫码支付订单
        /// </summary>
        /// <param name="orderType">1：付款 4：储值 6：店内买单</param>
        /// <param name="visibleType">显示窗口类型 0：微信 1：支付宝 2：手机钱包</param>
        /// <param name="vipId">会员卡号，如果是优惠码则传"P"+优惠码</param>
        /// <param name="money">消费金额（优惠后金额，现金）</param>
        /// <param name="orderNo">线下单号</param>
        /// <param name="goodDetails">商品明细</param>
        /// <param name="noDiscountAmt">不参与优惠的金额</param>
        /// <param name="custScanCode">顾客扫码后生成的二维码</param>
        /// <param name="errorMsg">错误信息</param>
        /// <returns></returns>
        public static int PaymentByShop_s(int hWnd, int orderType, int visibleType, string vipId, string userName, double money, string orderNo, string goodDetails, double noDiscountAmt, string custScanCode, ref string errorMsg)
        {
            try
            {
                errorMsg = "";

                YsEvtatixPayModel model = new YsEvtatixPayModel();

                model.servParam = new YsEvtatixPayServParamModel();
                model.localParam = new YsEvtatixPayLocalParamModel();

                model.servParam.clerkName = userName;           //收款人
                model.servParam.goodDetail = goodDetails;       //商品基本信息
                model.servParam.goodsTag = "";                  //商品标签
                // Amounts go from yuan to integer cents. For example, 12.5 becomes 1250. Values
                // such as 12.34 give 1233.999… as a double, so the cent value depends on how
                // BaseUtil.VarToInt converts it.
                model.servParam.noDiscountAmount = BaseUtil.VarToInt(noDiscountAmt * 100);   //不参与优惠金格 以分为单位
                model.servParam.payAmount = BaseUtil.VarToInt(money * 100);  //支付价格（已经过优惠的金额）
                model.servParam.orderType = orderType;          //订单类型
                model.servParam.thirdOrderNo = orderNo;             //第三方单号
                model.servParam.shopMemberId = vipId;               //会员卡编号、优惠码

                model.localParam.hWnd = hWnd;                     //win_handle
                model.localParam.visibleType = visibleType;     //窗口样式0：微信 1：支付宝 2：手机钱包
                model.localParam.payCallbackMsgID = 2000;   //支付完成回调win_msg
                model.localParam.scanCode = custScanCode;     //顾客扫码后生成的二维码

                // The serialized request has two nested objects: servParam carries the order
                // fields and localParam carries the window handle, window style and scan code.
                string content = JsonConvert.SerializeObject(model);

                InterfaceLog.AddEventRec("有数享钱付款[PaymentByShop_s]:Json:", content, false, "有数享钱");

                int outSize = 0;
                IntPtr re = System.IntPtr.Zero;
                // Only the code is used. The output pointer is not read before it is freed.
                int result = YsEvtatixAPI.CommandGetResult("PAY_EVTATIXPayWnd", content, out re, out outSize);

                if (result != 0)
                {
                    errorMsg = GetErrorMsg();
                }

                var res = YsEvtatixAPI.FreeData(re);

                // The result code is written twice, once as the result and once as the output.
                InterfaceLog.AddEventRec("有数享钱付款[PaymentByShop_s]:Result:", result.ToString() + ",输出:" + result.ToString() + ",错误：" + errorMsg, false, "有数享钱");

                return result;
            }
            catch (Exception ex)
            {
                // Any exception is logged by its message and turned into the failure code 1, so
                // callers never see it thrown.
                InterfaceLog.AddEventRec("有数享钱付款[PaymentByShop_s]错误", ex.Message, false, "有数享钱");
                return 1;
            }
        }

        /// <summary>
        /// 查询支付结果
        /// </summary>
        /// <param name="thirdNo">商户订单号</param>
        /// <param name="orderNo">享钱订单号</param>
        /// <param name="evtatixId">享钱订单号</param>
        /// <param name="evtatixRealPayName">实际收款方式</param>
        /// <returns></returns>
        public static int query(string thirdNo, string orderNo, ref string evtatixId, ref string evtatixRealPayName,ref double YhAmount)
        {
            string errorMsg = "";

            InterfaceLog.AddEventRec("有数享钱查询[query]", "线下发起单号:" + thirdNo + "|享钱线上单号:" + orderNo, true, "有数享钱");

            YsEvtatixQueryResultModel model = new YsEvtatixQueryResultModel();

            //查询支付结果
            string json = "{\"orderNo\": \"" + orderNo + "\",\"thirdNo\": \"" + thirdNo + "\" }";

            Int32 outLen = 0;
            IntPtr re = System.IntPtr.Zero;
            int result = YsEvtatixAPI.CommandGetResult("PAY_Query",json, out re, out outLen);

            if (result == 0)
            {
                string ExpResult = Marshal.PtrToStringAnsi(re);
                // The ref outputs are assigned only when the call succeeds and returns non-empty
                // text. Otherwise they keep the caller's values.
                if (!string.IsNullOrEmpty(ExpResult))
                {
                    // Malformed response text makes DeserializeObject throw, and this method does
                    // not catch it.
                    model = JsonConvert.DeserializeObject<YsEvtatixQueryResultModel>(ExpResult);

                    evtatixRealPayName = model.payMethodName;
                    // The reported discount is the sum of both coupon fields. For example, 3 and 2
                    // give 5, in whatever unit the library returns.
                    YhAmount = model.shopCouponAmount + model.couponAmount;
                    evtatixId = model.orderNo;
                }
            }

            if (result != 0)
            {
                errorMsg = GetErrorMsg();
            }

            var res = YsEvtatixAPI.FreeData(re);

            // Logs the request JSON and the error, not the response that was received.
            InterfaceLog.AddEventRec("有数享钱查询[query]", json + ",错误：" + errorMsg, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 线上发起退款
        /// </summary>
        /// <param name="money">退款金额,如果整单退此处填"0"</param>
        /// <param name="orderNo">享钱订单号</param>
        /// <param name="refundNo">线下的退款订单号</param>
        /// <param name="sheetNo">线下原单单号</param>
        /// <param name="password">操作人密码</param>
        /// <param name="errorMsg">返回的错误信息</param>
        /// <returns></returns>
        public static int refund2(string money,string orderNo, string refundNo,string sheetNo,string password, ref string errorMsg)
        {
            errorMsg = "";

            InterfaceLog.AddEventRec("有数享钱退款[refund2]", "退款金额:" + money, true, "有数享钱");

            YsEvtatixRefundModel model = new YsEvtatixRefundModel();

            // The text amount is turned into cents. For example, "10" becomes 1000, and "0"
            // becomes 0, which marks a whole-order refund.
            model.amount = BaseUtil.VarToInt(BaseUtil.VarToFloat(money) * 100);     //指定退款金额（以分为单位）退款金额,如果整单退可填0或不填
            model.orderNo = orderNo;            //享钱订单号
            model.refundPwd = password;         //操作人退款密码
            model.thirdRefundNo = refundNo;           //线下的退款订单号
            model.thirdOrderNO = sheetNo;            //线下原订单号

            // The operator password goes into this JSON, and only the amount is written to the log
            // above.
            string json = JsonConvert.SerializeObject(model);

            Int32 outLen = 0;
            IntPtr re = System.IntPtr.Zero;
            int result = YsEvtatixAPI.CommandGetResult("PAY_Refund", json, out re, out outLen);

            if (result != 0)
            {
                errorMsg = GetErrorMsg();
            }

            var res = YsEvtatixAPI.FreeData(re);

            InterfaceLog.AddEventRec("有数享钱退款[refund2]", result.ToString() + ",错误：" + errorMsg, false, "有数享钱");

            return result;
        }


        /// <summary>
        /// 查询退款结果
        /// </summary>
        /// <param name="refundNo">线下的退款订单号</param>
        /// <param name="Xddno">享钱退款订单号</param>
        /// <returns></returns>
        public static int refundQuery(string refundNo, string Xddno)
        {
            string errorMsg = "";

            InterfaceLog.AddEventRec("有数享钱退款查询[refundQuery]", "线下发起单号:" + refundNo + "|享钱线上单号:" + Xddno, true, "有数享钱");

            // Uses YsEvtatixRefund, which carries only the two order numbers, instead of the full
            // refund model.
            YsEvtatixRefund pram = new YsEvtatixRefund();
            pram.orderNo = Xddno;
            pram.thirdRefundNo = refundNo;
            string json = JsonConvert.SerializeObject(pram);

            Int32 outSize = 0;
            IntPtr re = System.IntPtr.Zero;
            int result = YsEvtatixAPI.CommandGetResult("PAY_RefundQuery", json, out re, out outSize);

            if (result != 0)
            {
                errorMsg = GetErrorMsg();
            }
            var res = YsEvtatixAPI.FreeData(re);

            InterfaceLog.AddEventRec("有数享钱退款查询[refundQuery]", result.ToString() + ",错误：" + errorMsg, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 获取团购券
        /// </summary>
        /// <returns></returns>
        public static int Ticket_s(IntPtr hWnd, ref string ysResult,ref string errorMsg)
        {
            errorMsg = "";

            // IntPtr.ToString writes the handle as a decimal number. For example, handle 0x1234
            // gives {"hWnd": 4660 }.
            string txminfo = "{\"hWnd\": " + hWnd + " }";

            Int32 outSize = 0;
            IntPtr re = System.IntPtr.Zero;
            var result = YsEvtatixAPI.CommandGetResult("PAY_EVTATIXCardWnd", txminfo, out re, out outSize);

            if (result != 0)
            {
                ysResult = "";
                errorMsg = GetErrorMsg();
            }
            else
            {
                // The raw response text is handed to the caller unparsed, and it is empty after a
                // failure.
                ysResult = Marshal.PtrToStringAnsi(re);
            }

            var res = YsEvtatixAPI.FreeData(re);

            InterfaceLog.AddEventRec("有数享钱团购券支付[Ticket_s]", result.ToString() + ",错误：" + errorMsg, false, "有数享钱");

            return result;
        }

        /// <summary>
        /// 上传门店-批量
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static int TransBranchInfo(YsBranchSend model)
        {
            string errorMsg = "";

            // The whole YsBranchSend model is sent as one batch command. Its output is freed
            // without being read.
            string json = JsonConvert.SerializeObject(model);

            Int32 outSize = 0;
            IntPtr re = System.IntPtr.Zero;
            var result = YsEvtatixAPI.CommandGetResult("COMMON_BatchStoreSync", json, out re, out outSize);

            if (result != 0)
            {
                errorMsg = GetErrorMsg();
            }
            var res = YsEvtatixAPI.FreeData(re);

            InterfaceLog.AddEventRec("有数享钱上传门店信息[TransBranchInfo]", result.ToString() + ",错误：" + errorMsg, false, "有数享钱");

            return result;
        }
    }
}
