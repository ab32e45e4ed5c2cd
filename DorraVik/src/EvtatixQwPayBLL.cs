/*
 * Drives a customer-facing display over a serial port through LibKmQwAPI. The port is opened, a
 * window is registered for notifications, and then screen changes are sent as small JSON messages.
 * Each message has a tag that names the screen action and a random field, which is the current
 * time in most messages. Display updates use QW_AsynWriteData and wait for no reply, while the
 * test helpers write and read a response. Most methods catch and discard every exception and
 * return a fixed 1. Only OpenForeFaceCom, CloseForeFaceCom and OpenComFaceTest report an outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiraRen;
using JalnoVo;
using Quanerel.Core;
using Newtonsoft.Json;
using System.Runtime.InteropServices;


namespace DorraVik
{
    /// <summary>
    /// 享钱清网线控制类
    /// </summary>
    public class EvtatixQwPayBLL
    {
       #region 前台显示连接
       /// <summary>
       /// 打开串口
       /// </summary>
       /// <param name="ComStr">串口名称格式"COM1"</param>
       public static bool OpenForeFaceCom(string ComStr)
        {
            try
            {
                // A return of 0 means the port opened. Any other code, or an exception, gives
                // false.
                int ret = LibKmQwAPI.QW_OpenCom(ComStr);
                if (ret == 0)
                    return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

       /// <summary>
       /// 关闭清网
       /// </summary>
       /// <returns></returns>
       public static int CloseForeFaceCom()
        {
            // Stays 1 only if QW_CloseCom throws. Otherwise the native code is returned.
            int ret = 1;
            try
            {
                ret=LibKmQwAPI.QW_CloseCom();
            }
            catch(Exception ex)
            {
              
            }
            return ret;
        }

       /// <summary>
       /// 连接清网
       /// </summary>
       /// <param name="HWND"></param>
       /// <returns></returns>
       public static int ForeFaceRegisterNotify(IntPtr HWND)
        {
            int ret = 1;
            try
            {
                //注册会员扫码延时处理完成消息通知
                LibKmQwAPI.RegisterNotify("hyjg", HWND, 4888);

                //注册消息通知
                LibKmQwAPI.RegisterNotify("qwxz", HWND, 4888);
            }
            catch(Exception ex)
            {
              
            }
            return ret;
        }

       /// <summary>
       /// 退出消息接收
       /// </summary>
       /// <returns></returns>
       public static int ForeFaceUnRegisterNotify()
        {
            int ret = 1;
            try
            {
                // Unregisters by the same two tag names used in ForeFaceRegisterNotify.
                LibKmQwAPI.UnRegisterNotify("hyjg");
                LibKmQwAPI.UnRegisterNotify("qwxz");
            }
            catch(Exception ex)
            {
               
            }
            return ret;
        }

       /// <summary>
       /// 用于设置商品销售信息，包括小票的商品和惠
       /// </summary>
       /// <param name="vip">会员信息</param>
       /// <param name="itemList">商品列表</param>
       /// <param name="DiscountAmt">优惠总额</param>
       /// <param name="RetailSumAmt">消费总额</param>
       /// <returns></returns>
       public static int ForeFaceItem(FroeVip vip, List<FroeItem> itemList, string DiscountAmt, string RetailSumAmt)
        {
            int ret = 1;
            try
            {   FroeResultItem result=new FroeResultItem();
                result.status="0";
                result.tag= "spxx";
                // "hh" is the 12-hour clock. For example, 14:05:09.123 gives "020509123", so the
                // same value comes back twice a day.
                result.random= DateTime.Now.ToString("hhmmssfff");
                result.message="商品销售信息成功";
                
                FroeResultVip rvip=new FroeResultVip();
                // Both totals are passed through as the caller's text, with no formatting.
                rvip.preamt=DiscountAmt;
                rvip.payamt= RetailSumAmt;  
                rvip.vipno= vip.vipcardno;
                rvip.viptel= vip.mobile;
                rvip.itemList=itemList;

                result.result=rvip;

                string write = JsonConvert.SerializeObject(result);
                // Asynchronous write. The result is not checked, and ret stays 1.
                LibKmQwAPI.QW_AsynWriteData(write);
            }
            catch(Exception ex)
            {
                
            }
            return ret;
        }

       /// <summary>
       /// 设置显示屏收银流水
       /// </summary>
       /// <param name="vip">会员信息</param>
       /// <param name="list">商品信息</param>
       /// <param name="PayAmt">支付金额</param>
       /// <returns></returns>
       public static int ForeFaceItemPayment(Vip vip, List<RetailEntry> list,double PayAmt)
       {
            int ret = 1;
            try
            {
                FroeResultItem model = new FroeResultItem();
                model.status = "0";
                model.tag = "zfzt";
                model.random = DateTime.Now.ToString("hhmmssfff");
                model.message = "商品销售信息成功";

                // The discount is worked out per line as (original − actual) × quantity. For
                // example, original 10, actual 8 and quantity 3 give 6, and a price above the
                // original subtracts. A null list throws, the exception is swallowed, and nothing
                // is sent.
                double discount = list.Sum(x => (x.OriginalPrice - x.ActualPrice) * x.ActualQty);
               
                FroeResultVip rvip = new FroeResultVip();
                rvip.preamt = discount.ToString();//优惠总金额
                rvip.payamt = PayAmt.ToString();//支付金额
                // A null vip throws at this point, and the catch below drops the whole message.
                rvip.vipno = vip.Id;
                rvip.viptel = vip.Mobile;

                List<FroeItem> FroeList = new List<FroeItem>();
                foreach (var item in list)
                {
                    FroeItem steel = new FroeItem();
                    steel.itemname = item.ItemName;
                    steel.qnty = BaseUtil.VarToStr(item.ActualQty);
                    steel.unit = string.IsNullOrEmpty(item.UnitName) ? "" : item.UnitName;
                    steel.salemoney = BaseUtil.VarToStr(item.SubAmt);
                    // A line is marked 惠 only when its actual price is below its original price.
                    // Equal or higher prices give 无.
                    steel.benefit = item.ActualPrice < item.OriginalPrice ? "惠" : "无";
                    FroeList.Add(steel);
                }
                rvip.itemList = FroeList;
                model.result = rvip;
                string result = JsonConvert.SerializeObject(model);
                LibKmQwAPI.QW_AsynWriteData(result);
            }
            catch(Exception ex)
            {
                
            }
            return ret;
        }

       /// <summary>
       /// 显示屏支付结果
       /// </summary>
       /// <param name="State">状态</param>
       /// <param name="PayList">支付类容</param>
       /// <returns></returns>
       public static int ForeFacePayment(bool State, List<RetailPay> PayList)
        {
            int ret = 1;
            try
            {
                // Success sends a zfcg message with the payment list, which is empty when PayList
                // is null or has no items. Failure sends only a zfsb tag with no amounts.
                if (State)
                {
                    List<FroePayment> list = new List<FroePayment>();
                    if (PayList != null && PayList.Count > 0)
                    {
                        foreach (RetailPay model in PayList)
                        {
                            FroePayment froePayment = new FroePayment();
                            froePayment.payname = model.PayWayName;
                            // The default double ToString uses the current culture's number
                            // format.
                            froePayment.payamount = model.PayAmt.ToString();
                            list.Add(froePayment);
                        }
                    }
                   ForeReturnPayment retureState=new ForeReturnPayment();
                   retureState.tag = "zfcg";
                   retureState.random = DateTime.Now.ToString("hhmmssfff");
                   retureState.list = list;
                   string ret111 = JsonConvert.SerializeObject(retureState);
                   LibKmQwAPI.QW_AsynWriteData(ret111);
                }
                else
                {
                    //支付状态
                    string payStateJson = "{\"tag\":\"zfsb\",\"random\":\"" + DateTime.Now.ToString("hhmmssfff") + "\"}";
                    LibKmQwAPI.QW_AsynWriteData(payStateJson);
                }

            }
            catch(Exception ex)
            {
              
            }
            return ret;
        }

       /// <summary>
       /// 重置整个显示屏的显示
       /// </summary>
       /// <returns></returns>
       public static int ForeFaceReset()
        {
            int ret = 1;
            try
            {
                  //重置屏
                  string resetjson = "{\"tag\":\"reset\",\"random\":\"" + System.DateTime.Now.ToString("hhmmssfff") + "\"}";
                  LibKmQwAPI.QW_AsynWriteData(resetjson);
            }
            catch(Exception ex)
            {
               
            }
            return ret;
        }

       /// <summary>
       /// 用于设置商品销售信息，但不设置商品具体内容，用于进入压单状态时，取消屏上显示的，没有提交的商品内容
       /// </summary>
       /// <param name="vip"></param>
       /// <returns></returns>
       public static int ClearFaceItem(FroeVip vip)
        {
            int ret = 1;
            try
            {
                 // Clears the screen by reusing ForeFaceItem with no items and both amounts set to
                 // "0". A null vip makes ForeFaceItem throw internally, so nothing is sent.
                 List<FroeItem> froeItems = new List<FroeItem>();
                 //收银流水
                 ForeFaceItem(vip, froeItems, "0", "0");
            }
            catch
            {

            }
            return ret;
        }
       #endregion

        /// <summary>
        /// 会员扫码页面被刷新，
        /// </summary>
        /// <param name="ComName"></param>
        /// <returns>true 代表事先页面被刷新，IsRefresh = false代表页面没有刷新</returns>
        public static bool OpenComFaceTest(string ComName)
        {
            bool state = false;
            long OutBuffInt = 0;
            Int32 OutSize = 0;
           //命令字符串采用UTF-8编码，一次最大256字节，
            string json = "{\"tag\":\"shyk\",\"random\":\"2\"}";
            try
            {
                // On a return of 0 the port is closed again and true is returned. On any other
                // code the port is left as is and false is returned. Exceptions go back to the
                // caller.
                int ret = LibKmQwAPI.QW_TestCom(ComName, json, ref OutBuffInt, ref OutSize);
                //0 显示屏上会员扫码页面被刷新
                if (ret == 0)
                {
                    LibKmQwAPI.QW_CloseCom();
                    state = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return state;
        }

        public static void OpenVipFaceSwiping()
        {

            //重置屏shyk
            string resetjson = "{\"tag\":\"shyk\",\"random\":\"" + System.DateTime.Now.ToString("hhmmssfff") + "\"}";
            // This method has no try/catch, so a failure in the native write reaches the caller.
            LibKmQwAPI.QW_AsynWriteData(resetjson);
        }

        /// <summary>
        /// 使用会员支付提示
        /// </summary>
        public static int UseVipPaymentTip()
        {
            int ret = 1;
            try {
                //顾客是否使用会员支付
                string json = "{\"tag\":\"hyts\",\"random\":\"" + System.DateTime.Now.ToString("hhmmssfff") + "\"}";
                LibKmQwAPI.QW_AsynWriteData(json);
            }
            catch(Exception ex)
            {
                
            }
            return ret;
        }

        /// <summary>
        /// 关闭会员支付提示
        /// </summary>
        /// <param name="IsUse">0代表会员不使用 1代表会员使用</param>
        /// <returns></returns>
        public static int CloseVipPaymentTip(string IsUse)
        {
            int ret = 1;
            try {
                // isUse is sent as the caller's text, with no check of its value.
                VipPayResult vipResult = new VipPayResult();
                vipResult.tag = "psxz";
                vipResult.random = DateTime.Now.ToString("hhmmssfff");
                vipResult.isUse = IsUse;
                string  jsonResult = JsonConvert.SerializeObject(vipResult);
                LibKmQwAPI.QW_AsynWriteData(jsonResult);
            }
            catch(Exception ex)
            {
              
            }
            return ret;
        }


        #region 留着以后方便测试

        public static string SendText(string Text)
        {
            Int32 OutBuffAddr = 0;
            Int32 OutSize = 0;
          
            //命令字符串采用UTF-8编码，一次最大256字节，
            string json = "{\"tag\":\"shyk\",\"random\":\"" + System.DateTime.Now.ToString("hhmmssfff") + "\"}";

            IntPtr OutBuffInt = System.IntPtr.Zero;

            // Always opens COM5, and ignores the result of the open.
            var res2 = LibKmQwAPI.QW_OpenCom("COM5");
            try
            {
                // Writes the message and waits for a reply, with 2 as the wait argument. The reply
                // comes back as an unmanaged pointer plus a size.
                int Res = LibKmQwAPI.QW_WriteDataAndWaitRes(json, ref OutBuffInt, ref OutSize, 2);

                string reString = Marshal.PtrToStringAnsi(OutBuffInt);

                int strLen = reString.Length;

                // The destination is sized from the character count of the ANSI string read from
                // the same pointer.
                byte[] dest = new byte[strLen];

                LibKmQwAPI.QW_StringCopy(ref dest[0], ref strLen, OutBuffInt, OutSize);
                string Text2 = System.Text.Encoding.Default.GetString(dest);

                // The native reply is released before the port is closed. The port is then closed
                // again after the try block.
                LibKmQwAPI.QW_FreeData(OutBuffInt);
                LibKmQwAPI.QW_CloseCom();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            LibKmQwAPI.QW_CloseCom();
            // JsonConvert.ToString("") produces the two-character JSON literal "", which is what
            // every call returns.
            return Newtonsoft.Json.JsonConvert.ToString("");
        }
        #endregion
    }
}
