/*
 * Wraps a native payment control library behind static methods that log each call's input and
 * result before passing values or JSON to the native functions. Requests with sensitive content
 * are serialized to JSON, encrypted with GetEncString3 and passed as strings. Encrypted replies
 * come back as native pointers: they are copied with PtrToStringAnsi, released with the library's
 * FreeString and decrypted with GetDecString2 before being deserialized. A separate network
 * library has its own init and release wrappers. Two HTTP lookups fetch a plugin signature verdict
 * and a download address, and two static tables map numeric result codes to message text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Quanerel.Core;
using MiraRen;
using VelleVel;
using JalnoVo;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace DorraVik
{
    /// <summary>
    /// Stateless static facade: every member either builds a value, calls a native export or makes
    /// an HTTP request, and nothing is cached between calls.
    /// </summary>
    public class EvtatixPayBLL
    {
        /// <summary>
        /// Message table for result codes returned by the main native calls; a caller looks up a
        /// code by matching Id.
        /// </summary>
        public static List<ErrorInfo> ErrorInfos
        {
            get
            {
                // A fresh list is built on every read, so callers may modify the result without
                // affecting later reads. Codes 1008 and 994003 carry the same text, so a reverse
                // lookup by text is not unique.
                return new List<ErrorInfo>()
                {   
                    new ErrorInfo(){Id=1,Info="支付取消"},
                    new ErrorInfo(){Id=2,Info="商户号不正确"},
                    new ErrorInfo(){Id=3,Info="签名失败"},
                    new ErrorInfo(){Id=4,Info="签名参数无效"},
                    new ErrorInfo(){Id=0,Info="成功"},
                    new ErrorInfo(){Id=-1,Info="其它平台错误"},
                    new ErrorInfo(){Id=501,Info="控件未登录"},
                    new ErrorInfo(){Id=10000,Info="未知错误"},
                    new ErrorInfo(){Id=10001,Info="模块未找到或未支持"},
                    new ErrorInfo(){Id=10002,Info="配置参数错误"},
                    new ErrorInfo(){Id=10003,Info="不支持此功能"},
                    new ErrorInfo(){Id=10004,Info="参数错误或为空"},
                    new ErrorInfo(){Id=10005,Info="数据不能找到"},
                    new ErrorInfo(){Id=10006,Info="商户编码不能为空"},
                    new ErrorInfo(){Id=10007,Info="初始化微信刷脸失败"},
                    new ErrorInfo(){Id=200,Info="订单不能找到"},
                    new ErrorInfo(){Id=1001,Info="支付余额不足"},
                    new ErrorInfo(){Id=1002,Info="支付密码错误"},
                    new ErrorInfo(){Id=1003,Info="未开通此支付权限"},
                    new ErrorInfo(){Id=1004,Info="获取支付通道错误"},
                    new ErrorInfo(){Id=1005,Info="缓存与入库失败"},
                    new ErrorInfo(){Id=1006,Info="金额错误"},
                    new ErrorInfo(){Id=1007,Info="没有找到相应支付订单"},
                    new ErrorInfo(){Id=1008,Info="退款密码错误"},
                    new ErrorInfo(){Id=1009,Info="没有找到退款单号"},
                    new ErrorInfo(){Id=1010,Info="多次退款不能超过总金额"},
                    new ErrorInfo(){Id=1011,Info="订单已取消"},
                    new ErrorInfo(){Id=1012,Info="订单已超时"},
                    new ErrorInfo(){Id=1013,Info="订单未支付"},
                    new ErrorInfo(){Id=1014,Info="订单已退款"},
                    new ErrorInfo(){Id=1015,Info="没有找到相应付款单"},
                    new ErrorInfo(){Id=1016,Info="付款单已存在"},
                    new ErrorInfo(){Id=1017,Info="订单不支持退款"},
                    new ErrorInfo(){Id=1018,Info="订单不支持部分退款"},
                    new ErrorInfo(){Id=1019,Info="订单已关闭"},
                    new ErrorInfo(){Id=1020,Info="订单已撤销"},
                    new ErrorInfo(){Id=1021,Info="订单支付失败"},
                    new ErrorInfo(){Id=1022,Info="等待用户付款"},
                    new ErrorInfo(){Id=1023,Info="订单退款失败"},
                    new ErrorInfo(){Id=1024,Info="订单已部分退款"},
                    new ErrorInfo(){Id=1025,Info="订单已冲正"},
                    new ErrorInfo(){Id=1026,Info="订单未退款"},
                    new ErrorInfo(){Id=2001,Info="外卖订单已被其它用户处理"},
                    new ErrorInfo(){Id=2002,Info="外卖订单已取消"},
                    new ErrorInfo(){Id=2003,Info="订单线上平台已处理"},      
                    new ErrorInfo(){Id=2004,Info="订单线上平台已取消或退款"},
                    new ErrorInfo(){Id=2005,Info="订单超时取消"},
                    new ErrorInfo(){Id=994003,Info="退款密码错误"}       

                };
            }
        }

        /// <summary>
        /// Separate message table for a second result-code set. Code 1013 also appears in
        /// ErrorInfos with different text, so a caller must choose the table that matches the call
        /// that produced the code.
        /// </summary>
        public static List<ErrorInfo> YsErrorInfos
        {
            get
            {
                return new List<ErrorInfo>()
                {   
                    new ErrorInfo(){Id=-10038,Info="网络通信超时"},
                    new ErrorInfo(){Id=-10041,Info="未开始支付的初始状态"},
                    new ErrorInfo(){Id=1013,Info="订单未支付，查询中"},
                    new ErrorInfo(){Id=1000,Info="未知错误"}
                };
            }
        }

        /// <summary>
        /// 开启自动退单功能
        /// </summary>
        public static long food_auto_sync(string szParamJson) 
        {
            // szParamJson.ToString() throws NullReferenceException on a null argument before the
            // native call is reached.
            InterfaceLog.AddEventRec("开启自动退单功能", "设置参数：" + szParamJson.ToString(), true, "享钱支付");
            // The native long result is returned unchanged and also logged, so 0 or non-zero
            // meaning is decided by the native side.
            long result = LibEvtatixAPI.food_auto_sync(szParamJson);
            InterfaceLog.AddEventRec("开启自动退单功能", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 置滿
        /// </summary>
        /// <param name="foodcode">商品编码</param>
        /// <param name="lMaxSize">缓存区的总长度（包括'\0'结束符）</param>
        /// <param name="szJsOut">输出数据缓存区</param>
        public static long food_full_s(string foodcode, int lMaxSize, out byte szJsOut)
        {
            // Sets an item back to available; the raw native return value is passed through.
            InterfaceLog.AddEventRec("置滿", "设置参数：" + foodcode, true, "享钱支付");
            StringBuilder sb = new StringBuilder(2048);
            // Math.Max keeps the buffer at least one byte long so buf[0] exists even when lMaxSize
            // is zero or negative; lMaxSize itself is still passed to the native call unchanged.
            byte[] buf = new byte[Math.Max(lMaxSize, 1)];
            long result = LibEvtatixAPI.food_full_s(foodcode, lMaxSize, out buf[0]);
            // Only the first byte of the buffer reaches the caller through szJsOut; the full
            // buffer is used just for the log line below.
            szJsOut = buf[0];
            InterfaceLog.AddEventRec("置滿", result.ToString(), false, "享钱支付");
            // The buffer is decoded with the system ANSI code page, and trailing NUL padding is
            // trimmed so the log shows only the text part.
            InterfaceLog.AddEventRec("置滿", Encoding.Default.GetString(buf).TrimEnd('\0'), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 沽清
        /// </summary>
        /// <param name="foodcode">商品编码</param>
        /// <param name="lMaxSize">缓存区的总长度（包括'\0'结束符）</param>
        /// <param name="szJsOut">输出数据缓存区</param>
        public static long food_sold_out_s(string foodcode, int lMaxSize, out byte szJsOut)
        {
            InterfaceLog.AddEventRec("沽清", "设置参数：" + foodcode, true, "享钱支付");
            // Same buffer handling as food_full_s: at least one byte so buf[0] is valid, the first
            // byte goes to szJsOut and the whole buffer is decoded for logging.
            byte[] buf = new byte[Math.Max(lMaxSize, 1)];
            long result = LibEvtatixAPI.food_sold_out_s(foodcode, lMaxSize, out buf[0]);
            szJsOut = buf[0];
            InterfaceLog.AddEventRec("沽清", result.ToString(), false, "享钱支付");
            InterfaceLog.AddEventRec("沽清", Encoding.Default.GetString(buf).TrimEnd('\0'), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 初始化享钱
        /// </summary>
        /// <param name="wnd">本程序窗口句柄（IntPtr）</param>
        /// <returns></returns>
        public static bool Init(IntPtr wnd)
        {
            int result;
            InterfaceLog.AddEventRec("初始化[Init]", "窗口句柄：" + wnd.ToString(), true, "享钱支付");
            // The second argument is fixed at 0. The native result is only logged.
            result = LibEvtatixAPI.init(wnd,0);
            InterfaceLog.AddEventRec("初始化[Init]", result.ToString(), false, "享钱支付");
            // Returns true whatever the native init returned, so a caller that needs the actual
            // code must read the log.
            return true;
        }

        /// <summary>
        /// 标准版无界面支付入口
        /// </summary>
        /// <param name="shopId">享钱商户号</param>
        /// <param name="storeId">机构编码</param>
        /// <param name="storeName">机构名称</param>
        /// <param name="storeAddress">机构地址</param>
        /// <param name="storeUser">起机人</param>
        /// <param name="storeTelephone">机构电话</param>
        /// <param name="userId">卡台员工编码【必填】</param>
        /// <param name="userName">卡台员工姓名</param>
        /// <param name="userMobile">员工电话</param>
        /// <param name="posId">机器编号【必填】</param>
        /// <param name="dogId">加密狗编号</param>
        /// <param name="money">金额【必填】</param>
        /// <param name="orderNo">原始订单号【必填】</param>
        /// <param name="shopKey">商家密钥</param>
        /// <param name="EvtatixDefaultType">支付类型[支付界面展示] （0：默认支付-支付界面，1:广告界面，4引导界面）</param>
        /// <param name="evtatixPayResult">享钱上次交易结果</param>
        /// <returns></returns>
        public static int PaymentByShop_s(string shopId, string storeId, string storeName, string storeAddress,
            string storeUser, string storeTelephone, string userId, string userName, string userMobile, string posId,
            string dogId, double money, string orderNo, string shopKey, string EvtatixDefaultType, string scanCode, string posProductType, string posErpVersion, ref EvtatixLastPayResult evtatixPayResult)
        {
            // Every exception in the payment path, including parse, JSON and native marshalling
            // failures, is turned into result 1 by the catch below.
            try
            {
                int result = 0;
                // shopKey is left out of this log line. The key only reaches the log through the
                // masked JSON further down.
                InterfaceLog.AddEventRec("付款[PaymentByShop_s]", shopId + "|" + storeId + "|" + storeName + "|" + storeAddress + "|" + storeUser
                    + "|" + storeTelephone + "|" + userId + "|" + userName + "|" + userMobile + "|" + posId + "|" + dogId + "|" + money.ToString() + "|" + EvtatixDefaultType + "|" + orderNo, true, "享钱支付");
                // An empty or whitespace view type defaults to "0", which keeps int.Parse below
                // from failing on blank input. A non-numeric value such as "A" still throws
                // FormatException and ends in the catch with result 1.
                if (string.IsNullOrWhiteSpace(EvtatixDefaultType))
                {
                    EvtatixDefaultType = "0";
                }
                EvtatixPayModel model = new EvtatixPayModel()
                {
                    mid = shopId,            
                    store_id = storeId,      
                    store_name = storeName,    
                    user_id = userId,         
                    user_name = userName,      
                    money = money,       
                    shop_key = shopKey,        
                    store_address=storeAddress,
                    store_user=storeUser,
                    store_telephone=storeTelephone,
                    user_mobile=userMobile,
                    pos_id = posId,         
                    dog_id = dogId,
                    view_type = int.Parse(EvtatixDefaultType),
                    third_order_no = orderNo,
                    productType = posProductType,
                    erpVersion = posErpVersion
                };
                // A non-empty scan code switches the request to pay_type "1" and carries the code.
                // Without it both fields keep their model defaults.
                if (!string.IsNullOrEmpty(scanCode))
                {
                    model.pay_type = "1";
                    model.scan_code = scanCode;
                }
                // View type "4" additionally sets screen_index to "2". The comparison is done on
                // the string after defaulting, so "04" would parse to 4 for view_type but would
                // not set screen_index.
                if (EvtatixDefaultType == "4")
                {
                    model.screen_index = "2";
                }

                string paymentStr = JsonConvert.SerializeObject(model);
                // The JSON contains shop_key in clear text, so it is passed through MaskSecret
                // before logging. Every occurrence of the key is replaced with ***.
                InterfaceLog.AddEventRec("付款[PaymentByShop_e]:Json:", MaskSecret(paymentStr, shopKey), false, "享钱支付");
                // The native entry point takes the encrypted form of the JSON, not the JSON
                // itself.
                string evtatixEncStr = GetEncString3(paymentStr);
                IntPtr evtatixPaymentResult = IntPtr.Zero;
                long pSize = 0;
                // The native side allocates the reply and hands back its pointer and a size
                // through the two ref arguments.
                result = LibEvtatixAPI.PaymentByShop_e(evtatixEncStr, ref evtatixPaymentResult, ref pSize);
                // The reply is copied into a managed string first and the native buffer released
                // right after, so the pointer must not be used past this point.
                string jsonResult = Marshal.PtrToStringAnsi(evtatixPaymentResult);
                LibEvtatixAPI.FreeString(evtatixPaymentResult);
                InterfaceLog.AddEventRec("付款[PaymentByShop_e]:Result:", result.ToString() + "输出OutBuf加密字符串:" + jsonResult + ",输出plSize:" + pSize.ToString()
                    , false, "享钱支付");
                // The reply is decrypted and parsed only on success. On a non-zero result
                // evtatixPayResult keeps whatever the caller passed in.
                if (result == 0)
                {
                    //解密加密字符串
                    string decStr = GetDecString2(jsonResult);
                    InterfaceLog.AddEventRec("付款[PaymentByShop_e]:Result:", result.ToString() + "解密加密字符串:" + decStr , false, "享钱支付");
                    if (!string.IsNullOrEmpty(decStr))
                    {
                        // An empty decryption result, such as from a null reply, leaves
                        // evtatixPayResult untouched rather than setting it to null.
                        evtatixPayResult = JsonConvert.DeserializeObject<EvtatixLastPayResult>(decStr);
                    }
                }
                return result;
            }
            catch (System.Exception ex)
            {
                InterfaceLog.AddEventRec("付款[PaymentByShop_s]错误", ex.Message, false, "享钱支付");
                return 1;
            }
        }

        /// <summary>
        /// 商户登录
        /// </summary>
        /// <param name="shopId">享钱商户号</param>
        /// <param name="storeId">机构编码</param>
        /// <param name="storeName">机构名称</param>
        /// <param name="storeAddress">机构地址</param>
        /// <param name="storeUser">起机人</param>
        /// <param name="storeTelephone">机构电话</param>
        /// <param name="userId">卡台员工编码【必填】</param>
        /// <param name="userName">卡台员工姓名</param>
        /// <param name="userMobile">员工电话</param>
        /// <param name="posId">机器编号【必填】</param>
        /// <param name="dogId">加密狗编号</param>
        /// <returns></returns>
        public static int Shop(string shopId, string storeId, string storeName, string storeAddress, 
            string storeUser, string storeTelephone, string userId, string userName, 
            string shopkey, string userMobile, string posId, string dogId,string posProductType, string posErpVersion)
        {
            // The key is shown only as *** when present, or as an empty string when absent, so the
            // log never contains it.
            InterfaceLog.AddEventRec("登录[Shop]", "商户Id:" + shopId + "|机构Id:" + storeId + "|机构名称:" + storeName + "|机构地址:" + storeAddress + "|用户:" + storeUser
                + "|用户电话:" + storeTelephone + "|用户Id:" + userId + "|用户名称:" + userName + "|商户令牌:" + (string.IsNullOrEmpty(shopkey) ? "" : "***") + "|用户手机:" + userMobile + "|POS标识:" + posId + "|加密狗标识:" + dogId, true, "享钱支付");
            // Without a shop key the plain native login is used with separate string arguments.
            // posProductType and posErpVersion are not passed on that path.
            if (string.IsNullOrEmpty(shopkey))
            {
                int result = LibEvtatixAPI.shop(shopId, storeId, storeName, storeAddress, storeUser, storeTelephone, userId, userName, userMobile, posId, dogId);
                InterfaceLog.AddEventRec("登录[Shop]Result:", result.ToString(), false, "享钱支付");
                return result;
            }
            else
            {
                // With a key, login goes through the encrypted JSON entry point, which also
                // carries the product type and ERP version.
                EvtatixShopModel model = new EvtatixShopModel()
                { 
                    mid = shopId,    
                    store_id = storeId,     
                    store_name = storeName,  
                    user_id = userId,           
                    user_name = userName,   
                    shop_key = shopkey,
                    store_address = storeAddress,
                    store_user = storeUser,
                    store_telephone=storeTelephone,
                    user_mobile = userMobile,
                    pos_id = posId,          
                    dog_id = dogId,
                    productType=posProductType,
                    erpVersion=posErpVersion
                };
                string shopStr = JsonConvert.SerializeObject(model);
                // shop_key inside the serialized JSON is masked for the log, as in the payment
                // path.
                InterfaceLog.AddEventRec("登录[Shop_s]:Json:", MaskSecret(shopStr, shopkey), false, "享钱支付");
                string evtatixEncStr = GetEncString3(shopStr);
                int result = LibEvtatixAPI.Shop_e(evtatixEncStr);
                InterfaceLog.AddEventRec("登录[Shop_s]:Result:", result.ToString(), false, "享钱支付");
                return result;
            }
        }

        /// <summary>
        /// 获取上次支付金额
        /// </summary>
        /// <param name="plSize">缓存区的总长-包括'\0'结束符</param>
        /// <returns></returns>
        public static int GetLastPayResult_s(long plSize, ref string evtatixId, ref string evtatixRealPayName, ref Double yhAmount, ref string payer)
        {
            string returnJsonStr = string.Empty;
            try
            {
                // The buffer size comes from the caller. A plSize of 0 makes szJsOut[0] throw
                // IndexOutOfRangeException and a negative value throws OverflowException; the
                // catch maps both to result 1.
                Byte[] szJsOut = new Byte[plSize];
                // The buffer's first element is passed by reference as the start of the output
                // area, and plSize is passed by reference so the native side can change it.
                int result= LibEvtatixAPI.GetLastPayResult_s(ref szJsOut[0], ref plSize);
                // The whole buffer is decoded, trailing NUL bytes included, so the logged and
                // parsed text carries that padding.
                returnJsonStr = Encoding.Default.GetString(szJsOut);
                InterfaceLog.AddEventRec("获取上次支付金额[GetLastPayResult_s]:返回Json:", returnJsonStr, false, "享钱支付");
                // A non-zero native code is returned before any parsing, and the ref outputs keep
                // their incoming values.
                if (result != 0)
                {
                    return result;
                }
                EvtatixLastPayResult payResult = new EvtatixLastPayResult();
                payResult = JsonConvert.DeserializeObject<EvtatixLastPayResult>(returnJsonStr);
                // Outputs are filled only when both order_no and pay_name are present. A reply
                // missing either one yields 1 even though the native call returned 0.
                if (payResult != null && !string.IsNullOrEmpty(payResult.order_no) && !string.IsNullOrEmpty(payResult.pay_name))
                {
                    evtatixId = payResult.order_no;
                    evtatixRealPayName = payResult.pay_name;
                    // The discount is the sum of the platform and shop coupon amounts, each
                    // converted by BaseUtil.VarToFloat. For example, converted values 2.5 and 1
                    // give 3.5.
                    yhAmount = (Double)BaseUtil.VarToFloat(payResult.coupon_amount) + (Double)BaseUtil.VarToFloat(payResult.shop_coupon_amount);
                    // payer is cleared to an empty string on every successful read.
                    payer = "";
                    return result;
                }
                else
                {
                    return 1;
                }
            }
            catch (System.Exception ex)
            {
                InterfaceLog.AddEventRec("获取上次支付金额[GetLastPayResult_s]错误", ex.Message, false, "享钱支付");
                return 1;
            }
        }

        /// <summary>
        /// 享钱密钥验证
        /// </summary>
        /// <param name="shopId">享钱商户号</param>
        /// <param name="shopkey">商户令牌</param>
        /// <returns></returns>
        public static int MidKeyCheck(string shopId, string shopkey)
        {
            InterfaceLog.AddEventRec("享钱密钥检测[MidKeyCheck]", "商户Id:" + shopId + "商户令牌:" + (string.IsNullOrEmpty(shopkey) ? "" : "***"), true, "享钱支付");
            // Only the merchant id and key are sent. This JSON goes to the native check
            // unencrypted, unlike the payment and login requests.
            EvtatixCheckModel model = new EvtatixCheckModel()
            {
                mid = shopId,
                shop_key = shopkey
            };
            string json = JsonConvert.SerializeObject(model);
            InterfaceLog.AddEventRec("享钱密钥检测[MidKeyCheck]:json:", MaskSecret(json, shopkey), false, "享钱支付");
            int result = LibEvtatixAPI.MidKeyCheck(json);
            InterfaceLog.AddEventRec("享钱密钥检测[MidKeyCheck]:Result:", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// Replaces every occurrence of secret in text with ***. For example, {"shop_key":"k1"}
        /// with secret k1 becomes {"shop_key":"***"}.
        /// </summary>
        private static string MaskSecret(string text, string secret)
        {
            // An empty secret returns the text unchanged. This guard is needed because
            // String.Replace throws ArgumentException when the old value is empty.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(secret))
            {
                return text;
            }
            return text.Replace(secret, "***");
        }


        /// <summary>
        /// 释放
        /// </summary>
        /// <returns></returns>
        public static int UnInit()
        {
            int result;
            // Releases the native session. The log label reads Shop, so log searches for this step
            // must use that label.
            result = LibEvtatixAPI.UnInit();
            InterfaceLog.AddEventRec("释放[Shop]", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 设置代理
        /// </summary>
        /// <returns></returns>
        public static int setProxy(string IP, int Port)
        {
            int result;
            InterfaceLog.AddEventRec("代理[setProxy]", "Ip:" + IP + "|Port:" + Port.ToString(), true,"享钱支付");
            // Username and password for the proxy are passed as empty strings, so only IP and port
            // are configured here.
            result = LibEvtatixAPI.setProxy(IP, Port, "", "");
            InterfaceLog.AddEventRec("代理[setProxy]", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 享钱退款
        /// </summary>
        /// <param name="money">退款金额</param>
        /// <param name="orderNo">原始订单号</param>
        /// <param name="refundNo">线下退款单号（唯一标示）</param>
        /// <param name="password">退款密码</param>
        /// <returns></returns>
        public static int refund2(string money, string orderNo, string refundNo, string password)
        {
            // Only the amount is logged; the refund password is kept out of the log.
            InterfaceLog.AddEventRec("退款[refund2]", "退款金额:" + money, true, "享钱支付");
            // float.Parse uses the current culture and is not guarded, so an empty or non-numeric
            // amount throws to the caller before the native refund runs.
            int result = LibEvtatixAPI.refund2(float.Parse(money), orderNo, refundNo, password);
            InterfaceLog.AddEventRec("退款[refund2]", result.ToString(), false, "享钱支付");
            return result;
        }


        /// <summary>
        /// 商户支付方式查询接口
        /// </summary>
        /// <param name="json">输出数据缓存区</param>
        /// <returns></returns>
        public static int getPayList(ref string json)
        {
            IntPtr jsOut = IntPtr.Zero;
            // The request input is an empty string, passed as is without encryption.
            string jsIn = "";
            long szSize = 0;
            int result = LibEvtatixAPI.GetPayList_e(jsIn, ref jsOut, ref szSize);
            // The reply pointer is read and freed only on success, and json stays at its incoming
            // value otherwise.
            if (result == 0)
            {
                string encStr = Marshal.PtrToStringAnsi(jsOut);
                LibEvtatixAPI.FreeString(jsOut);
                json = GetDecString2(encStr);
                InterfaceLog.AddEventRec("同步[GetPayList_e]", json.ToString(), false, "享钱支付");
            }

            return result;
        }

        /// <summary>
        /// 参数配置
        /// </summary>
        /// <param name="Key">参数名</param>
        /// <param name="Value">参数值</param>
        /// <returns></returns>
        public static int payment_param(string Key, string Value)
        {
            // Passes the key/value pair straight to the native configuration call with no logging.
            return LibEvtatixAPI.payment_param(Key, Value);
        }

        /// <summary>
        /// 享钱支付结果查询接口
        /// </summary>
        /// <param name="orderNo">线下发起单号</param>
        /// <param name="Xddno">享钱线上单号</param>
        /// <param name="evtatixPayResult">返回查询结果</param>
        /// <returns></returns>
        public static int query(string orderNo, string Xddno, ref EvtatixQuerryResultReturnInfo evtatixPayResult)
        {
            InterfaceLog.AddEventRec("查询[QueryThird_e]", "线下发起单号:" + orderNo + "|享钱线上单号:" + Xddno, true, "享钱支付");
            IntPtr evtatixQuereyResult = IntPtr.Zero;
            long pSize = 0;
            // The request carries only the offline order number as third_no. Xddno is used just in
            // the log line.
            string reqJson = "{\"third_no\":\"" + orderNo + "\"}";
            string outReqJson = GetEncString3(reqJson);
            // The query request is encrypted like the payment request, and the reply pointer is
            // copied, freed and decrypted below.
            int result = LibEvtatixAPI.QueryThird_e(outReqJson, ref evtatixQuereyResult, ref pSize);
            string encStr = Marshal.PtrToStringAnsi(evtatixQuereyResult);
            LibEvtatixAPI.FreeString(evtatixQuereyResult);
            // Unlike the payment path, the reply is decrypted whatever result was returned. The
            // ref argument is overwritten only when decryption yields non-empty text.
            string json = GetDecString2(encStr);
            if (!string.IsNullOrEmpty(json))
            {
                evtatixPayResult = JsonConvert.DeserializeObject<EvtatixQuerryResultReturnInfo>(json);
            }

            InterfaceLog.AddEventRec("查询[QueryThird_e]", "返回参数" + json + "，返回值：" + result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 享钱退款查询接口
        /// </summary>
        /// <param name="refundNo">线下退款单号</param>
        /// <param name="Xddno">享钱线上单号</param>
        /// <returns></returns>
        public static int refundQuery(string refundNo, string Xddno)
        {
            InterfaceLog.AddEventRec("退款查询[refundQuery]", "线下发起单号:" + refundNo + "|享钱线上单号:" + Xddno, true, "享钱支付");
            // Only the offline refund number reaches the native call. Xddno is used just for
            // logging.
            int result = LibEvtatixAPI.refund_query(refundNo);
            InterfaceLog.AddEventRec("退款查询[refundQuery]", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 挂起功能的一个独立显示界面
        /// </summary>
        /// <returns></returns>
        public static int assistant(IntPtr wnd)
        {
            InterfaceLog.AddEventRec("初始化[assistant]", "窗口句柄：" + wnd.ToString(), true, "享钱支付");
            // result starts at 1 so an exception thrown by the native call, which is swallowed
            // below, is reported as 1.
            int result=1;
            try
            {
                result = LibEvtatixAPI.assistant(wnd);
            }
            catch (System.Exception)
            {
            }
            InterfaceLog.AddEventRec("初始化[assistant]", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 卸载小助手浮窗口
        /// </summary>
        /// <returns></returns>
        public static int unassistant()
        {
            InterfaceLog.AddEventRec("初始化[unassistant]", "卸载浮窗", true, "享钱支付");
            // Same pattern as assistant: a failing native call is swallowed and reported as 1.
            int result=1;
            try
            {
                result = LibEvtatixAPI.unassistant();
            }
            catch (System.Exception)
            {
            }
            InterfaceLog.AddEventRec("初始化[unassistant]", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 确认发货
        /// </summary>
        /// <param name="orderId">线下订单编码</param>
        /// <returns></returns>
        public static int food_comfirm(int orderId)
        {
            InterfaceLog.AddEventRec("初始化[food_comfirm]", "orderId:" + orderId.ToString(), true, "享钱支付");
            // The initial 1 is what the caller gets if the native confirm call throws.
            int result = 1;
            try
            {
                result = LibEvtatixAPI.food_confirm(orderId);
            }
            catch (System.Exception)
            {
            }
            InterfaceLog.AddEventRec("初始化[food_comfirm]", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 商品信息批量同步
        /// </summary>
        /// <param name="szJsIn">输入json</param>
        /// <param name="lQueryTimeOut">超时时间</param>
        /// <param name="szJsOut">返回json</param>
        /// <returns></returns>
        public static int SynFoodUpload(string szJsIn, int lQueryTimeOut, out IntPtr szJsOut)
        {
            InterfaceLog.AddEventRec("初始化[SynFoodUpload]", "szJsIn:" + szJsIn + "|lQueryTimeOut:" + lQueryTimeOut.ToString(), true, "享钱支付");
            // The native reply pointer is passed back through szJsOut without being freed here, so
            // releasing it is left to the caller, for example through FreeString.
            int result = LibEvtatixAPI.SynFoodUpload(szJsIn, lQueryTimeOut, out szJsOut);
            // The reply is copied only for the log line below. The caller still holds the same
            // pointer.
            string returnJson = Marshal.PtrToStringAnsi(szJsOut);
            InterfaceLog.AddEventRec("初始化[SynFoodUpload]", "szJsOut:" + szJsOut.ToString() + "|returnJson:" + returnJson, false, "享钱支付");
            return result;
        }

        public static int food_his_query_file(string json, string fileName)
        {
            InterfaceLog.AddEventRec("查询外卖数据[food_his_query_file]", "json:" + json, true, "享钱支付");
             // result defaults to 1, so an exception from the native export ends up as 1 instead
             // of propagating.
             int result = 1;
             try
             {
                 result = LibEvtatixAPI.food_his_query_file(json, fileName);
             }
             catch (System.Exception)
             {
             }
             InterfaceLog.AddEventRec("查询外卖数据[food_his_query_file]", result.ToString(), false, "享钱支付");
             return result;
        }

        /// <summary>
        /// Releases a string that a native call allocated. Logging the pointer value first keeps a
        /// record of which address was released.
        /// </summary>
        public static int FreeString(IntPtr sz)
        {
            InterfaceLog.AddEventRec("初始化[FreeString]", "sz:"+ sz.ToString(), true, "享钱支付");
            int result = LibEvtatixAPI.FreeString(sz);
            InterfaceLog.AddEventRec("初始化[FreeString]", result.ToString(), false, "享钱支付");
            return result;
        }

        #region 团购支付接口

        /// <summary>
        /// Forwards to the native call. plSize is passed by reference so the native side can report
        /// a length for the caller to use.
        /// </summary>
        public static int GetTicketSupportList_s(ref int plSize)
        {
            return LibEvtatixAPI.GetTicketSupportList_s(ref plSize);
        }

        public static int GetLastTicketSupportListResult(ref string json, int lMaxSize)
        {
            // The buffer has exactly lMaxSize bytes, and a negative size throws OverflowException
            // here to the caller.
            Byte[] szJsOut = new Byte[lMaxSize];
            int result = LibEvtatixAPI.GetLastTicketSupportListResult(szJsOut, lMaxSize);
            // The whole buffer is decoded with the system ANSI code page without trimming, so json
            // keeps any trailing NUL characters.
            json = Encoding.Default.GetString(szJsOut);
            InterfaceLog.AddEventRec("团购券付款方式列表[tgqPayList]", json, false, "享钱支付");
            return result;
        }

        /// <summary>
        /// Same shape as GetTicketSupportList_s: a direct forward with plSize passed by reference.
        /// </summary>
        public static int Ticket_s(ref int plSize)
        {
            return LibEvtatixAPI.Ticket_s(ref plSize);
        }

        public static int GetLastTicketResult(ref string json, int lMaxSize)
        {
            // Same buffer handling as GetLastTicketSupportListResult: a fixed-size buffer, decoded
            // in full with trailing NULs kept.
            Byte[] szJsOut = new Byte[lMaxSize];
            int result = LibEvtatixAPI.GetLastTicketResult(szJsOut, lMaxSize);
            json = Encoding.Default.GetString(szJsOut);
            InterfaceLog.AddEventRec("团购券付款信息[GetLastTicketResult]", json, false, "享钱支付");
            return result;
        }

        #endregion

        /// <summary>
        /// 验证享钱控件合法性
        /// </summary>
        /// <param name="Retail_OpenYs">是否开启銀盈</param>
        /// <param name="file">文件地址</param>
        /// <param name="errorMsg">错误信息</param>
        /// <returns></returns>
        public static bool CheckSignValid(bool Retail_OpenYs,string file, ref string errorMsg)
        {
            try
            {
                EvtatixInterfaceReturnInfo result = new EvtatixInterfaceReturnInfo();
                // The file's MD5 hash is the identifier sent to the server, and the MD5 of that
                // hash joined with signKey is sent beside it as the verification value.
                string code = CommonUtilBll.GetMD5HashFromFile(file);
                string signKey = "YOUR_SIGN_KEY";
                string veri = CommonUtilBll.MD5(code + signKey);
                string reqUrl = string.Empty;
                // Retail_OpenYs only chooses which of two check endpoints is called. The path
                // segments are the file hash and the verification value.
                if (!Retail_OpenYs)
                {
                     reqUrl = string.Format("https://plugin.example/api/Sundry/Process/CheckSignValid/{0}/{1}", code, veri);
                }
                else
                {
                    reqUrl = string.Format("https://plugin.example/api/Sundry/Process/CheckXqtSignValid/{0}/{1}", code, veri);
                }
                
                InterfaceLog.AddEventRec("验证享钱控件合法性[CheckSignValid]", reqUrl, false, "享钱支付");
                string resultUrl = CommonUtilBll.GetUrlForJson(reqUrl, "utf-8");
                InterfaceLog.AddEventRec("验证享钱控件合法性[CheckSignValid]结果", resultUrl, false, "享钱支付");
                // Decision table: an empty reply returns true. Code "0000" returns true only when
                // Data is "1". Any other code returns true when Retail_OpenYs is false and false
                // when it is true.
                if (!string.IsNullOrEmpty(resultUrl))
                {
                    result = JsonConvert.DeserializeObject<EvtatixInterfaceReturnInfo>(resultUrl);
                    if ("0000".Equals(result.Code))
                    {
                        if ("1".Equals(result.Data))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                        
                    }
                    else
                    {
                        if (!Retail_OpenYs)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                // Reached when the HTTP reply is empty, and that case counts as valid.
                return true;
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("验证享钱控件合法性[CheckSignValid]错误", ex.Message, false, "享钱支付");
                // Any exception, including an HTTP or JSON failure, also returns true after
                // logging the message.
                return true;
            }
        }

        /// <summary>
        /// Only a native state of exactly 1 counts as in use. If the native call throws, the method
        /// answers true.
        /// </summary>
        public static bool IsUsing()
        {
            try
            {
                int state = 0;
                state = LibEvtatixAPI.IsUsing();
                return state == 1;
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("IsUsing错误", ex.Message, false, "享钱支付");
                return true;
            }
        }

        /// <summary>
        /// 获取享钱动态库下载地址
        /// </summary>
        /// <param name="Retail_OpenYs">是否开启銀盈</param>
        /// <returns></returns>
        public static string GetEvtatixDownLoadAddress(bool Retail_OpenYs)
        {
            try
            {
                EvtatixDownLoadResult result = new EvtatixDownLoadResult();
                string reqUrl = string.Empty;
                // Each mode uses its own endpoint. In the second mode the path carries a version
                // string and the MD5 of that string joined with the sign key.
                if (!Retail_OpenYs)
                {
                    reqUrl = "https://plugin.example/api/Sundry/Process/GetDownLoadUrl/2.0.2.37/YOUR_DOWNLOAD_SIGN";
                }
                else
                {
                    string resion = "1.2.1.7";
                    string yhsign = CommonUtilBll.MD5(resion + "YOUR_SIGN_KEY");
                    reqUrl = "https://plugin.example/api/Sundry/Process/GetXQTDownLoadUrl/" + resion + "/" + yhsign;
                }
                
                InterfaceLog.AddEventRec("获取享钱动态库下载地址[GetEvtatixDoenLoadAddress]开始", "", false, "享钱支付");
                string resultUrl = CommonUtilBll.GetUrlForJson(reqUrl, "utf-8");
                InterfaceLog.AddEventRec("获取享钱动态库下载地址[GetEvtatixDoenLoadAddress]结果", resultUrl, false, "享钱支付");
                // A reply that is empty or not JSON can make deserialization return null or throw.
                // Both cases end in an empty string through the null check or the catch.
                result = JsonConvert.DeserializeObject<EvtatixDownLoadResult>(resultUrl);
                if (result != null)
                {
                    // A non-empty Data with code "0000" is returned as the download address. Every
                    // other outcome returns "".
                    if ("0000".Equals(result.Code) && !string.IsNullOrEmpty(result.Data))
                    {
                        return result.Data;
                    }
                    else
                    {
                        return "";
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        #region 新增享钱http请求接口
        /// <summary>
        /// 初始化网络库,网络库需要单独初始化,初始化完成之后,就能进行网络相关的操作了
        /// </summary>
        public static long EvtatixHttpInit()
        {
            // Initializes the separate network library. Its result is logged and returned, and
            // nothing here checks it.
            long result = LibEvtatixHttpHelpApi.Init();
            InterfaceLog.AddEventRec("EvtatixHttpInit", result.ToString(), false, "享钱支付");
            return result;
        }
        
        /// <summary>
        /// 释放网络库
        /// </summary>
        public static long EvtatixHttpUnInit()
        {
            long result = LibEvtatixHttpHelpApi.UnInit();
            InterfaceLog.AddEventRec("EvtatixHttpUnInit", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 单程序中设置窗口
        /// </summary>
        public static long EvtatixHttpSetWindowCap(IntPtr hWnd, int dwType)
        {
            // Passes the window handle and type straight to the network library's SetWindowCap and
            // returns its result.
            long result = LibEvtatixHttpHelpApi.SetWindowCap(hWnd, dwType);
            InterfaceLog.AddEventRec("SetWindowCap", result.ToString(), false, "享钱支付");
            return result;
        }

        /// <summary>
        /// 获取订单状态
        /// </summary>
        /// <param name="erpInfo">订单信息</param>
        /// <returns>订单状态</returns>
        public static string GetOrderStatus(EvtatixGetPaymentInfo erpInfo)
        {
            try
            {
                int result = 0;
                IntPtr evtatixStatusResult = IntPtr.Zero;
                UInt64 plSize = 0;
                // The order info is serialized and passed unencrypted, unlike most requests in
                // this class.
                string json = JsonConvert.SerializeObject(erpInfo);
                result = LibEvtatixAPI.GetOrderStatus(json, ref evtatixStatusResult, ref plSize);
                InterfaceLog.AddEventRec("GetOrderStatus", result.ToString(), false, "享钱支付");
                string status = string.Empty;
                // The pointer is read and freed only when the native side reports a non-zero size,
                // so a zero size yields an empty status.
                if (plSize != 0)
                {
                    status = Marshal.PtrToStringAnsi(evtatixStatusResult);
                    LibEvtatixAPI.FreeString(evtatixStatusResult);
                }
                return status;
            }
            catch (System.Exception ex)
            {
                InterfaceLog.AddEventRec("GetOrderStatus错误", ex.Message, false, "享钱支付");
                return string.Empty;
            }
        }

        /// <summary>
        /// 初始化erp信息
        /// </summary>
        /// <param name="erpInfo"></param>
        /// <returns></returns>
        public static bool InitErpInfoEx_e(EvtatixGetErpInfo erpInfo)
        {
            try
            {
                int result = 0;
                string json = JsonConvert.SerializeObject(erpInfo);
                // The JSON round trip copies every property whose name matches from
                // EvtatixGetErpInfo into the extended type.
                EvtatixGetErpInfoEX ex = (EvtatixGetErpInfoEX)JsonConvert.DeserializeObject(json, typeof(EvtatixGetErpInfoEX));
                // Overrides the copied values: the address becomes this machine's first IPv4
                // address, the client type is fixed to "1" and all remaining database fields are
                // blanked before sending.
                ex.dbAddr = GetLocalIp();
                ex.erpClientType = "1";
                ex.dbPort = "";
                ex.dbUserId = "";
                ex.dbPassword = "";
                ex.dbInitialCatalog = "";
                ex.dbInstanceName = "";
                string json1 = JsonConvert.SerializeObject(ex);
                // The extended info is encrypted before being handed to the native init. Only a
                // native result of 0 counts as success.
                string inBuff = GetEncString3(json1);
                result = LibEvtatixAPI.InitErpInfo_e(inBuff);
                InterfaceLog.AddEventRec("InitErpInfoEx_e", result.ToString(), false, "享钱支付");
                return (result == 0);
            }
            catch (System.Exception ex)
            {
                InterfaceLog.AddEventRec("InitErpInfoEx_e", ex.Message, false, "享钱支付");
                return false;
            }
        }

        /// <summary>
        /// Returns the first IPv4 address of this host's resolved addresses, in the order DNS
        /// resolution lists them. If there is no IPv4 address or resolution fails, it returns the
        /// loopback 127.0.0.1.
        /// </summary>
        private static string GetLocalIp()
        {
            string Ipstr = "127.0.0.1";
            try
            {
                string hostName = Dns.GetHostName();//本机名
                IPAddress[] addressList = Dns.GetHostAddresses(hostName);//会返回所有地址，包括IPv4和Ipv6
                foreach (IPAddress ip in addressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        Ipstr = ip.ToString();
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                InterfaceLog.AddEventRec("GetLocalIp错误", ex.Message, false, "享钱支付");
            }
            return Ipstr;
        }

        /// <summary>
        /// 注册享钱专用的传输通道【注意返回指针需调用内部提供的FreeString方法释放空间】
        /// </summary>
        /// <param name="szCmd">请求数据所需的方法名</param>
        /// <param name="szIn">请求数据的JSON格式字符串</param>
        /// <param name="returnJson">返回的JSON格式字符串</param>
        public static int RegApiTrans(string szCmd, string szIn, out string returnJson)
        {
            try
            {
                IntPtr szOut = new IntPtr();
                InterfaceLog.AddEventRec("RegApiTrans", "设置参数：", true, "享钱支付");
                int szOutSize;
                // The command name and the input JSON are encrypted separately, and each is passed
                // as its own argument.
                string szCmdJson = GetEncString3(szCmd);
                string szInJson = GetEncString3(szIn);
                // The native call is given a fixed 10000 as its timeout-like argument. The reply
                // pointer and size come back through the out parameters.
                int result = LibEvtatixAPI.RegApiTrans_e(szCmdJson,szInJson, 10000,out szOut, out szOutSize);
                string encStr = Marshal.PtrToStringAnsi(szOut);
                LibEvtatixAPI.FreeString(szOut);
                // The reply is decrypted whatever result was returned, so returnJson can hold
                // error text or be empty on failure.
                returnJson = GetDecString2(encStr);
                InterfaceLog.AddEventRec("RegApiTrans_e", "returnJson:" + returnJson, false, "享钱支付");
                InterfaceLog.AddEventRec("RegApiTrans_e", result.ToString(), false, "享钱支付"); 
                return result;
            }
            catch (System.Exception ex)
            {
                InterfaceLog.AddEventRec("获取[RegApiTrans]数据错误", ex.Message, false, "享钱支付");
                // The exception path has to assign the out parameter; returnJson is empty and the
                // result is 1.
                returnJson = "";
                return 1;
            }
        }

        /// <summary>
        /// 获取享钱ERP后台配置的支付方式
        /// </summary>
        /// <param name="paymentList"></param>
        /// <returns></returns>
        public static List<Payment> GetERPPayWay(List<Payment> paymentList, ref ERPSwitchDtoData erpSwitchdto)
        {
            // Filters the caller's payment list by the payment-way configuration returned by the
            // native side, falling back to the full list whenever that configuration cannot be
            // used.
            ERPPayWayData erpdata = new ERPPayWayData();
            List<Payment> erpUserPayment = new List<Payment>();
            try
            {
                IntPtr evtatixStatusResult = IntPtr.Zero;
                UInt64 plSize = 0;
                long result = LibEvtatixAPI.GetERPPayWayEx(ref evtatixStatusResult, ref plSize);
                InterfaceLog.AddEventRec("GetERPPayWayEx", result.ToString(), false, "享钱支付");
                string status = string.Empty;
                // With no reply text (a size of 0), no filtering is done and every payment in the
                // list is allowed.
                if (plSize != 0)
                {
                    status = Marshal.PtrToStringAnsi(evtatixStatusResult);
                    LibEvtatixAPI.FreeString(evtatixStatusResult);
                    InterfaceLog.AddEventRec("GetERPPayWay", "返回信息：" + status, false, "享钱支付");
                    string encStr = GetDecString2(status);
                    // Payments with these Ids are appended whenever filtering is active, whatever
                    // the server's controls list.
                    List<string> paylist = new List<string>()
                    {
                        "V","W","X","YY"
                    };
                    ERPPayWayResult resultg = JsonConvert.DeserializeObject<ERPPayWayResult>(encStr);
                    // Only code 0 with payModelLimit equal to 1 turns filtering on. Any other
                    // code, or a null or differently valued switch, keeps the full list.
                    if (resultg.code == 0)
                    {
                        erpdata = resultg.data;
                        erpSwitchdto = erpdata.erpSwitchDTO;
                        if (erpSwitchdto != null && erpSwitchdto.payModelLimit == 1)
                        {
                            // Only controls whose illegalVisual is 1 add payments to the result.
                            List<PaymentModeControlsDTOList> controlList = erpdata.paymentModeControlsDTOList.Where(x => x.illegalVisual == 1).ToList();
                            controlList.ForEach(t =>
                            {
                                // Control code "1" selects every payment whose Name contains the
                                // given text. For example, a control list of "1" and "3" adds
                                // those name matches plus the payments whose trimmed Id is "3".
                                if (t.erpPaymentCode == "1")
                                {
                                    erpUserPayment.AddRange(paymentList.Where(x => x.Name.Contains("享钱")));
                                }
                                else if (t.erpPaymentCode == "E")
                                {
                                    // "E".Contains on the trimmed Id matches Ids equal to "E", and
                                    // also Ids that are empty after trimming.
                                    erpUserPayment.AddRange(paymentList.Where(x => "E".Contains(x.Id.Trim())));
                                }
                                else
                                {
                                    erpUserPayment.AddRange(paymentList.Where(x => x.Id.Trim().Equals(t.erpPaymentCode.Trim())));
                                }
                            });
                            erpUserPayment.AddRange(paymentList.Where(x => paylist.Contains(x.Id.Trim())));
                        }
                        else
                        {
                            erpUserPayment.AddRange(paymentList);
                        }
                    }
                    else
                    {
                        erpUserPayment.AddRange(paymentList);
                    }

                }
                else
                {
                    erpUserPayment.AddRange(paymentList);
                }
            }
            catch (System.Exception ex)
            {
                // On any exception the caller's own list is used unfiltered. The Distinct below
                // still returns it as a new list.
                erpUserPayment.Clear();
                erpUserPayment = paymentList;
                InterfaceLog.AddEventRec("GetERPPayWay", ex.Message, false, "享钱支付");
            }
            // Distinct drops duplicates that the rules above may add twice, using Payment's
            // default equality. The returned list is always a new list.
            erpUserPayment = erpUserPayment.Distinct().ToList();
            return erpUserPayment;
        }

        /// <summary>
        /// 字符串算法加密 模式1、2、3加密模式3：DES加密
        /// </summary>
        /// <param name="encString">需加密字符串</param>
        /// <returns></returns>
        public static string GetEncString3(string encString)
        {
            string encDecString = "";
            try
            {
                IntPtr outEncString = IntPtr.Zero;
                uint pOutBufLen = 0;
                // The native encryptor allocates the output, which is copied to a managed string
                // and then released with the helper's FreeMemory.
                long encResult = kmEncHelpApi.EncString3(encString, out outEncString, out pOutBufLen);
                encDecString = Marshal.PtrToStringAnsi(outEncString);
                // The encrypted text is logged, not the plain input.
                InterfaceLog.AddEventRec("GetEncString3", "加密返回信息：" + encDecString, false, "享钱支付");
                kmEncHelpApi.FreeMemory(outEncString);
            }
            catch (System.Exception ex)
            {
                InterfaceLog.AddEventRec("GetDecString2", "加密错误：" + ex.Message + "返回信息：" + encDecString, false, "享钱支付");
                // On an exception the method returns whatever was copied before the failure, or ""
                // if nothing was.
                return encDecString;
            }
            return encDecString;
           
        }

        /// <summary>
        /// 字符串算法解密 模式1、2、3：解密模式3：由字符串长度与加密算法的秘钥决定
        /// </summary>
        /// <param name="decString">需解密字符串</param>
        /// <returns></returns>
        public static string GetDecString2(string decString)
        {
            string encDecString = "";
            // A null input skips the native call and returns "", which callers treat as nothing to
            // deserialize.
            if(decString==null)
            {
                InterfaceLog.AddEventRec("GetDecString2", "请求参数decString：为null", false, "");
                return encDecString;
            }
            try
            {
                IntPtr outEncString = IntPtr.Zero;
                uint pOutBufLen = 0;
                // The output is allocated natively, copied and released the same way as in
                // GetEncString3.
                long encResult = kmEncHelpApi.DecString2(decString, out outEncString, out pOutBufLen);
                encDecString = Marshal.PtrToStringAnsi(outEncString);
                InterfaceLog.AddEventRec("DecString2", "加密返回信息：" + encDecString, false, "享钱支付");
                kmEncHelpApi.FreeMemory(outEncString);
            }
            catch (System.Exception)
            {
                // On an exception the encrypted input is logged and the partial or empty result
                // returned.
                InterfaceLog.AddEventRec("GetDecString2", "请求参数：" + decString + "返回信息：" + encDecString, false, "享钱支付");
                return encDecString;
            }
            return encDecString;
        }
        #endregion

        /// <summary>
        /// A single code-and-message entry in the ErrorInfos and YsErrorInfos tables.
        /// </summary>
        public class ErrorInfo
        {
            public int Id { get; set; }

            public string Info { get; set; }
        }
    }

}
