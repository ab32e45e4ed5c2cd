/*
 * Wraps a native member-service command interface for a point-of-sale client. Each public method
 * fills a request object or builds a small JSON string, serializes it with Newtonsoft.Json and
 * passes it to YsEvtatixAPI under a fixed command name. Calls that expect data use
 * CommandGetResult, read the returned pointer as an ANSI string, deserialize it into a result
 * type, log the outcome through InterfaceLog and hand the pointer to FreeData; a nonzero return
 * code is turned into a message by EvtatixPayBLL_YS.GetErrorMsg. The class holds no fields, so
 * calls share no state on this side. GetYSVipOrder makes no service call: it converts a retail
 * record and its payments into an order object with money in hundredths.
 */
using MiraRen;
using JalnoVo;
using Quanerel.Core;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace DorraVik
{
    public static class VipBll_Ys
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public static bool VipInit(IntPtr hwnd)
        {
            // Stays empty on success, so the log line then shows "错误：" with nothing after it.
            string ReturnStr = "";
            JalnoVo.YsVipInit ysVipInit = new JalnoVo.YsVipInit();
            // The explicit IntPtr-to-int conversion throws OverflowException in a 64-bit process
            // if the handle value does not fit in 32 bits; the other handle-taking methods use the
            // same cast.
            ysVipInit.HWND = (int)hwnd;
            ysVipInit.CallPos = 0;
            // The three message ids are sent as given in the init JSON; YsIntegralExChange later
            // sends a fourth id, 5003, the same way.
            ysVipInit.MSGId_ReadCard = 5000;
            ysVipInit.MSGId_MakeCard = 5001;
            ysVipInit.MSGId_Print = 5002;
            ysVipInit.prefix = "";
            ysVipInit.suffix = "";
            ysVipInit.IsByLengthDelete = 0;
            string stInit = JsonConvert.SerializeObject(ysVipInit);
            int outLenInit = 0;
            IntPtr OutputPtrInit = IntPtr.Zero;

            // The output buffer is never read here; only the return code matters, with 0 meaning
            // success.
            int resultInit = YsEvtatixAPI.CommandGetResult("MEMBER_INIT", stInit, out OutputPtrInit, out outLenInit);
            if (resultInit != 0)
            {
                ReturnStr = EvtatixPayBLL_YS.GetErrorMsg();
            }

            // The pointer is released whether or not the command succeeded, and FreeData's own
            // return code is ignored.
            int resultfree = YsEvtatixAPI.FreeData(OutputPtrInit);
            // Logged on both outcomes with the raw code, so a failure shows the code and message
            // together.
            InterfaceLog.AddEventRec("有数会员初始化[VipInit]", resultInit.ToString() + "," + "错误：" + ReturnStr, false, "有数会员");
            return resultInit == 0;
        }

        /// <summary>
        /// 会员管理
        /// </summary>
        public static bool VipManager(IntPtr hwnd, ref string errorMsg)
        {
            errorMsg = "";
            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;

            // Hand-built JSON; the handle is an integer, so it needs no quoting or escaping, e.g.
            // a handle of 1234 gives {"HWND": 1234}.
            string stInput = "{\"HWND\": " + ((int)hwnd).ToString() + "}";

            // errorMsg is filled only when this returns nonzero; on success the caller gets an
            // empty string back.
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_MANAGE", stInput, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
            }

            int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
            InterfaceLog.AddEventRec("有数会员管理[VipManager]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
            return result == 0;

        }

        /// <summary>
        /// 会员读卡载入会员信息
        /// </summary>
        public static bool VipManagerReadVipInfo(IntPtr wParam, IntPtr lParam, int readCode, string readErrorMsg, string cardId)
        {
            // Forwards a card-read outcome to the service: readCode and readErrorMsg pass through
            // unchanged, lParam becomes the handle and wParam the control point, so callers must
            // pass the two pointers in that order.
            string retStr = "";
            JalnoVo.YsVipReadMaster YsVipReadMaster = new JalnoVo.YsVipReadMaster();
            YsVipReadMaster.code = readCode;
            YsVipReadMaster.msg = readErrorMsg;
            YsVipReadMaster.HWND = (int)lParam;
            YsVipReadMaster.data = new JalnoVo.YsVipReadDetail();
            YsVipReadMaster.data.EntityCard = cardId;
            YsVipReadMaster.data.CtrlPoint = (int)wParam;

            string s = JsonConvert.SerializeObject(YsVipReadMaster);
            // Uses Command rather than CommandGetResult, so there is no output pointer to read or
            // free.
            int result = YsEvtatixAPI.Command("MEMBER_READCARD", s);
            if (result != 0)
            {
                retStr = EvtatixPayBLL_YS.GetErrorMsg();
            }
            InterfaceLog.AddEventRec("有数会员读卡[VipManagerReadVipInfo]", result.ToString() + "," + "错误：" + retStr, false, "有数会员");
            return result == 0;
        }

        /// <summary>
        /// 弹出会员界面查看会员信息
        /// </summary>
        public static bool ShowVipInput(IntPtr hwnd, ref JalnoVo.YsVipInfo ysVipInfo, ref string errorMsg)
        {
            // ysVipInfo is replaced by a fresh object before the call, so on a failed command the
            // caller gets an empty info object, not its previous value.
            ysVipInfo = new JalnoVo.YsVipInfo();
            errorMsg = "";
            string retData = string.Empty;
            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;

            string s = "{\"HWND\": " + ((int)hwnd).ToString() + "}";
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_GETMEMBERINFO", s, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                // The prefix is added before logging, so the log and the caller see the same
                // message.
                errorMsg = "获取有数会员失败:" + errorMsg;
                InterfaceLog.AddEventRec("有数会员管理[ShowVipInput]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
            // PtrToStringAnsi returns null for a zero pointer, so a command that succeeds without
            // a buffer falls into the empty branch below instead of throwing.
            retData = Marshal.PtrToStringAnsi(OutputPtr);

            if (!string.IsNullOrEmpty(retData))
            {
                // A reply that is not valid JSON makes DeserializeObject throw, and this method
                // has no catch.
                ysVipInfo = JsonConvert.DeserializeObject<JalnoVo.YsVipInfo>(retData);
                InterfaceLog.AddEventRec("有数会员管理[ShowVipInput]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);

                return true;
            }
            else
            {
                // Unlike GetVipInfo, this branch leaves errorMsg empty, so callers must rely on
                // the false return alone.
                InterfaceLog.AddEventRec("有数会员管理[ShowVipInput]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
        }

        /// <summary>
        /// Looks up a member by serial number with the NOFRAME variant of the member-info command;
        /// otherwise it follows the same read, parse, log and free sequence as ShowVipInput.
        /// </summary>
        public static bool GetVipInfo(string VipId, ref JalnoVo.YsVipInfo ysVipInfo, ref string errorMsg)
        {
            ysVipInfo = new JalnoVo.YsVipInfo();
            errorMsg = "";
            string retData = string.Empty;
            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;

            // The id goes through JsonConvert so it is quoted and escaped, and a null id becomes
            // an empty string, e.g. null gives {"userSerNumber": ""} and A"1 gives
            // {"userSerNumber": "A\"1"}.
            string s = "{\"userSerNumber\": " + JsonConvert.SerializeObject(VipId ?? "") + "}";
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_GETMEMBERINFO_NOFRAME", s, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                errorMsg = "获取有数会员失败:" + errorMsg;
                InterfaceLog.AddEventRec("有数会员管理[GetVipInfo]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
            retData = Marshal.PtrToStringAnsi(OutputPtr);

            if (!string.IsNullOrEmpty(retData))
            {
                ysVipInfo = JsonConvert.DeserializeObject<JalnoVo.YsVipInfo>(retData);
                InterfaceLog.AddEventRec("有数会员管理[GetVipInfo]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);

                return true;
            }
            else
            {
                InterfaceLog.AddEventRec("有数会员管理[GetVipInfo]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                // A fixed message is set so that a successful code with an empty payload still
                // reports a reason.
                errorMsg = "获取有数会员失败";
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
        }

        /// <summary>
        /// 会员消费扣款或下单支付
        /// </summary>
        public static bool PayVip(int HWND, double orderTotalMoney, double couponMoney, double disCountMoney, string vipId, string vipUserId, string vipIsPwd, string isQuickPayment, double payAmt, double orderPayMoney, ref JalnoVo.YsVipPayResult payResult, ref string errorMsg)
        {
            // payResult starts as an empty object and becomes null only when the command succeeds
            // but returns nothing.
            payResult = new JalnoVo.YsVipPayResult();
            errorMsg = "";

            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;
            JalnoVo.YsVipPay YsVipPay = new JalnoVo.YsVipPay();
            YsVipPay.entityCardNo = vipId;                //新会员卡号  
            YsVipPay.HWND = HWND;                        //界面的句柄
            // The charged amount goes out in hundredths as a double with no rounding applied here,
            // e.g. a payAmt of 12.5 is sent as 1250.
            YsVipPay.PayAmount = payAmt * 100;                   //交易金额
            YsVipPay.IsQuickPayment = isQuickPayment;  //是否下单支付 1、不是，弹框输入支付金额；0:是，微信小程序扫码支付后的回调 
            YsVipPay.userId = vipUserId;                   //会员编码  
            YsVipPay.isPwd = vipIsPwd;                      //是否使用会员密码
            // Face recognition is always switched off for this call.
            YsVipPay.IsPayWithFace = "0";            //是否带脸部识别
            // orderPayMoney is scaled the same way, but orderTotalMoney, couponMoney and
            // disCountMoney below are passed exactly as the caller supplies them, so their unit is
            // up to the caller.
            YsVipPay.orderPayMoney = orderPayMoney * 100;
            YsVipPay.orderTotalMoney = orderTotalMoney;  //代表消费金额(抵扣券+打折金额+支付金额+其他共同抵扣金额之和);
            YsVipPay.couponMoney = couponMoney;     //代表优惠券抵扣金额;
            YsVipPay.disCountMoney = disCountMoney;    //代表打折金额;
            string stInit = JsonConvert.SerializeObject(YsVipPay);
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_PAY", stInit, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                errorMsg = "有数会员付款:" + errorMsg;
                InterfaceLog.AddEventRec("有数会员付款[PayVip]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
            string retData = string.Empty;
            retData = Marshal.PtrToStringAnsi(OutputPtr);

            if (!string.IsNullOrEmpty(retData))
            {
                payResult = JsonConvert.DeserializeObject<JalnoVo.YsVipPayResult>(retData);
                InterfaceLog.AddEventRec("有数会员付款[PayVip]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);

                return true;
            }
            else
            {
                // Null here, unlike the command-failure path, lets a caller tell an empty reply
                // from a rejected payment by checking payResult.
                payResult = null;
                InterfaceLog.AddEventRec("有数会员付款[PayVip]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                errorMsg = "有数会员付款失败";
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
        }

        /// <summary>
        /// 有数个性化会员退货退款
        /// </summary>
        public static bool ReturnVip(string orderId, double returnMoney, string thirdOrderId, ref JalnoVo.YsVipReturnResult orderReturnMoneyResult, ref string errorMsg)
        {
            orderReturnMoneyResult = new JalnoVo.YsVipReturnResult();
            errorMsg = "";

            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;
            JalnoVo.YsVipReturn YsVipReturn = new JalnoVo.YsVipReturn();
            YsVipReturn.orderId = orderId;                   //到时下单送的orderID,退单也要传过去，如果没下order送的就传“”
            // The refund amount goes out in hundredths, e.g. 8.5 becomes 850.
            YsVipReturn.returnMoney = returnMoney * 100;
            YsVipReturn.thirdOrderId = thirdOrderId;
            string stInit = JsonConvert.SerializeObject(YsVipReturn);
            // The log entries for this method use the label YSOrderReturnMoney, so searches of the
            // log need that name.
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_ORDERRETURNMONEY", stInit, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                errorMsg = "有数线下退款:" + errorMsg;
                InterfaceLog.AddEventRec("有数线下退款[YSOrderReturnMoney]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }

            string retData = string.Empty;
            retData = Marshal.PtrToStringAnsi(OutputPtr);

            if (!string.IsNullOrEmpty(retData))
            {
                orderReturnMoneyResult = JsonConvert.DeserializeObject<JalnoVo.YsVipReturnResult>(retData);
                InterfaceLog.AddEventRec("有数线下退款[YSOrderReturnMoney]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return true;
            }
            else
            {
                orderReturnMoneyResult = null;
                InterfaceLog.AddEventRec("有数线下退款[YSOrderReturnMoney]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                errorMsg = "有数线下退款失败";
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
        }

        /// <summary>
        /// 存入电子零钱
        /// </summary>
        public static bool DepositVipSmallChange(double smallChange, string vipUserId, ref JalnoVo.YsVipSmallChangeResult smallResult, ref string errorMsg)
        {
            // smallResult is not reset, so on every failure path it keeps whatever value the
            // caller passed in.
            errorMsg = "";
            JalnoVo.YsVipSmallChange smallChanget = new JalnoVo.YsVipSmallChange();
            // Converted to hundredths through BaseUtil.VarToFloat, e.g. 0.5 becomes 50.
            smallChanget.money = BaseUtil.VarToFloat(smallChange * 100);
            // A new GUID without hyphens (32 hex digits) serves as the order id, so each call,
            // including a retry of the same deposit, sends a different id.
            smallChanget.orderId = System.Guid.NewGuid().ToString().Replace("-", "");
            smallChanget.userId = vipUserId;

            string retData = string.Empty;
            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;
            string stInit = JsonConvert.SerializeObject(smallChanget);
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_ELECTRONRECHARGEBALANCE", stInit, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                errorMsg = "存入电子零钱失败:" + errorMsg;
                InterfaceLog.AddEventRec("存入电子零钱[DepositVipSmallChange]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }

            retData = Marshal.PtrToStringAnsi(OutputPtr);

            if (!string.IsNullOrEmpty(retData))
            {
                smallResult = JsonConvert.DeserializeObject<JalnoVo.YsVipSmallChangeResult>(retData);
                InterfaceLog.AddEventRec("存入电子零钱[DepositVipSmallChange]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return true;
            }
            else
            {
                InterfaceLog.AddEventRec("存入电子零钱[DepositVipSmallChange]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                errorMsg = "存入电子零钱失败";
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
        }

        /// <summary>
        /// 积分兑换商品，用来做发送核销请求
        /// </summary>
        public static bool YsIntegralExChange(IntPtr hwnd, ref string errorMsg)
        {
            errorMsg = "";
            // Hand-built JSON with the handle and message id 5003, e.g. handle 1234 gives {"HWND":
            // 1234,"MSGId_CreditToGoods": 5003}.
            string inStr = "{\"HWND\": " + ((int)hwnd).ToString() + ",\"MSGId_CreditToGoods\": " + 5003.ToString() + "}";
            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;

            // Only the return code is used and the output is freed unread;
            // YsIntegralExChangeStockInfo is the call that later sends the result of this request.
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_COUPON_CREDITTOGOODS", inStr, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
            }
            InterfaceLog.AddEventRec("有数积分兑换商品[YsIntegralExChange]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
            int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
            return result == 0;
        }

        /// <summary>
        /// 发送积分兑换商品实际的核销结果
        /// </summary>
        public static bool YsIntegralExChangeStockInfo(int hwnd, int isSucc, string failedReason)
        {
            // Local only: the error text goes to the log, and the caller sees just the boolean.
            string errorMsg = "";

            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;
            JalnoVo.YsIntegralExChangeInfo ysChangeInfo = new JalnoVo.YsIntegralExChangeInfo();
            ysChangeInfo.HWND = hwnd;
            // isSucc and failedReason pass through unchanged as the outcome reported for the
            // exchange started by YsIntegralExChange.
            ysChangeInfo.IsSucc = isSucc;
            ysChangeInfo.FailedReason = failedReason;
            string stInit = JsonConvert.SerializeObject(ysChangeInfo);
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_CONFIRMCREDITTOGOODS", stInit, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
            }
            InterfaceLog.AddEventRec("发送积分兑换商品结果到有数[YsIntegralExChangeStockInfo]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
            int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
            return result == 0;
        }

        /// <summary>
        /// 商品券和礼品券核销
        /// </summary>
        public static bool YsTicketItem(IntPtr hWnd, IntPtr hMsgWnd, int MsgId, ref JalnoVo.YsEvtatixTicketReault ticketResult)
        {
            // Local, as in YsIntegralExChangeStockInfo: failure text is logged but never returned
            // to the caller.
            string errorMsg = "";
            ticketResult = new JalnoVo.YsEvtatixTicketReault();
            string retData = "";
            JalnoVo.YsItemTicket YsItemTicket = new JalnoVo.YsItemTicket();
            YsItemTicket.hWnd = (int)hWnd;
            YsItemTicket.hMsgWnd = (int)hMsgWnd;
            YsItemTicket.MsgId = MsgId;
            string stInit = JsonConvert.SerializeObject(YsItemTicket);
            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;

            int result = YsEvtatixAPI.CommandGetResult("MEMBER_CARD_CONSUME", stInit, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                errorMsg = "商品券和礼品券核销失败:" + errorMsg;
                InterfaceLog.AddEventRec("商品券和礼品券核销[YsTicketItem]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }

            retData = Marshal.PtrToStringAnsi(OutputPtr);

            if (!string.IsNullOrEmpty(retData))
            {
                // A reply equal to this exact text is not JSON, so it is checked before
                // deserializing and returned as false, leaving ticketResult as the empty object
                // created at the start.
                if (retData == "未开始核销")
                {
                    InterfaceLog.AddEventRec("商品券和礼品券核销[YsTicketItem]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    return false;
                }
                else
                {
                    ticketResult = JsonConvert.DeserializeObject<JalnoVo.YsEvtatixTicketReault>(retData);
                    InterfaceLog.AddEventRec("商品券和礼品券核销[YsTicketItem]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);

                    return true;
                }
            }
            else
            {
                // ticketResult becomes null only for an empty reply; a failed command leaves the
                // empty object in place.
                ticketResult = null;
                InterfaceLog.AddEventRec("商品券和礼品券核销[YsTicketItem]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                errorMsg = "商品券和礼品券核销失败";
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
        }

        /// <summary>
        /// 代金券核销,下单商品扣减的代金券详情
        /// </summary>
        public static bool YsTicketCashCheck(IntPtr hWnd, string vipUserId, List<JalnoVo.YsCashTicketItemDetail> listDetail, ref JalnoVo.YsCashTicketResult ticketResult, ref string errorMsg)
        {
            errorMsg = "";
            // As in PayVip, an empty result object on command failure and null on an empty reply
            // let the caller tell the two apart.
            ticketResult = new JalnoVo.YsCashTicketResult();
            string retData = "";
            JalnoVo.YsCashTicket YsCashTicket = new JalnoVo.YsCashTicket();
            YsCashTicket.hWnd = (int)hWnd;
            YsCashTicket.userId = vipUserId;
            // The caller's list is attached as is, so its items are serialized in list order.
            YsCashTicket.goodsItem = listDetail;

            string stInit = JsonConvert.SerializeObject(YsCashTicket);
            int outLen = 0;
            IntPtr OutputPtr = IntPtr.Zero;

            // This call only parses the service's result; YsTicketCashUse sends the separate
            // MEMBER_COUPON_CONSUME_CONFIRM command for a coupon.
            int result = YsEvtatixAPI.CommandGetResult("MEMBER_COUPON_CONSUME", stInit, out OutputPtr, out outLen);
            if (result != 0)
            {
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                errorMsg = "代金券核销失败:" + errorMsg;
                InterfaceLog.AddEventRec("代金券核销[YsTicketCash]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }

            retData = Marshal.PtrToStringAnsi(OutputPtr);

            if (!string.IsNullOrEmpty(retData))
            {
                ticketResult = JsonConvert.DeserializeObject<JalnoVo.YsCashTicketResult>(retData);
                InterfaceLog.AddEventRec("代金券核销[YsTicketCash]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);

                return true;
            }
            else
            {
                ticketResult = null;
                InterfaceLog.AddEventRec("代金券核销[YsTicketCash]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                errorMsg = "代金券核销失败";
                int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                return false;
            }
        }

        /// <summary>
        /// 确定和取消代金券的使用
        /// </summary>
        public static bool YsTicketCashUse(string thirdOrderId, string vipUserId, string ticketNo, ref string errorMsg, int ticketStatus = 1)
        {
            errorMsg = "";
            // The try block catches failures in building or serializing the request and in the
            // native call; the exception message is logged and false is returned without filling
            // errorMsg.
            try
            {
                JalnoVo.YsTicketCashUse YsCashCheck = new JalnoVo.YsTicketCashUse();
                YsCashCheck.thirdOrderId = thirdOrderId;
                YsCashCheck.userId = vipUserId;
                // ticketStatus defaults to 1 and is sent as status; any other value passes through
                // unchanged.
                YsCashCheck.status = ticketStatus;
                YsCashCheck.coupon = new List<JalnoVo.YsTicketCashUseNos>();
                // Each call carries exactly one coupon number.
                YsCashCheck.coupon.Add(new JalnoVo.YsTicketCashUseNos() { couponId = ticketNo });

                string stInit = JsonConvert.SerializeObject(YsCashCheck);
                int outLen = 0;
                IntPtr OutputPtr = IntPtr.Zero;

                int result = YsEvtatixAPI.CommandGetResult("MEMBER_COUPON_CONSUME_CONFIRM", stInit, out OutputPtr, out outLen);
                if (result != 0)
                {
                    errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                    errorMsg = "代金券核销失败:" + errorMsg;
                    InterfaceLog.AddEventRec("代金券核销[YsTicketCash]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    return false;
                }
                else
                {
                    // On success the reply is not read.
                    return true;
                }
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("代金券核销[YsTicketCash]", ex.Message, false, "有数会员");
                return false;
            }
        }

        /// <summary>
        /// 获取有数线下积分
        /// </summary>
        public static bool YSOrderIntegral(JalnoVo.YsVipOrder ysvipOrder, ref double integral, ref string errorMsg)
        {
            // Exceptions, including a reply that fails to deserialize, are caught, logged and
            // turned into false.
            try
            {
                // integral is written only on the two success branches; on a failed command or an
                // exception it keeps the caller's value.
                JalnoVo.YsVipOrderIntegralResult ysvipOrderIntegral = new JalnoVo.YsVipOrderIntegralResult();
                errorMsg = "";
                int outLen = 0;
                IntPtr OutputPtr = IntPtr.Zero;
                string stInit = JsonConvert.SerializeObject(ysvipOrder);
                int result = YsEvtatixAPI.CommandGetResult("MEMBER_CREDIT", stInit, out OutputPtr, out outLen);
                if (result != 0)
                {
                    errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                    InterfaceLog.AddEventRec("有数积分计算[YSOrderIntegral]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    return false;
                }

                string retData = string.Empty;
                retData = Marshal.PtrToStringAnsi(OutputPtr);

                if (!string.IsNullOrEmpty(retData))
                {
                    ysvipOrderIntegral = JsonConvert.DeserializeObject<JalnoVo.YsVipOrderIntegralResult>(retData);
                    // The points value is taken directly from the reply's integration field.
                    integral = ysvipOrderIntegral.integration;
                    InterfaceLog.AddEventRec("有数积分计算[YSOrderIntegral]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    return true;
                }
                else
                {
                    ysvipOrderIntegral = null;
                    integral = 0;
                    InterfaceLog.AddEventRec("有数积分计算[YSOrderIntegral]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    // An empty reply still counts as success with 0 points, unlike most other
                    // calls here, which return false in that case.
                    return true;
                }
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("有数积分计算[YSOrderIntegral]错误：", ex.Message, false, "有数会员");
                return false;
            }
        }

        /// <summary>
        /// 有数线下退单获取积分
        /// </summary>
        public static bool YSOrderReturn(JalnoVo.YSOrderReturn orderReturn, ref double integral, ref string errorMsg)
        {
            try
            {
                // Same sequence as YSOrderIntegral, but it reads returnIntegration from the reply
                // instead of integration.
                JalnoVo.YSOrderReturnResult ysOrderReturnResult = new JalnoVo.YSOrderReturnResult();
                errorMsg = "";



                int outLen = 0;
                IntPtr OutputPtr = IntPtr.Zero;
                string stInit = JsonConvert.SerializeObject(orderReturn);
                int result = YsEvtatixAPI.CommandGetResult("MEMBER_ORDERRETURN", stInit, out OutputPtr, out outLen);
                if (result != 0)
                {
                    errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
                    InterfaceLog.AddEventRec("有数线下退单业务[YSOrderReturn]", result.ToString() + "," + "错误：" + errorMsg, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    return false;
                }

                string retData = string.Empty;
                retData = Marshal.PtrToStringAnsi(OutputPtr);

                if (!string.IsNullOrEmpty(retData))
                {
                    ysOrderReturnResult = JsonConvert.DeserializeObject<JalnoVo.YSOrderReturnResult>(retData);
                    integral = ysOrderReturnResult.returnIntegration;
                    InterfaceLog.AddEventRec("有数线下退单业务[YSOrderReturn]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    return true;
                }
                else
                {
                    ysOrderReturnResult = null;
                    integral = 0;
                    InterfaceLog.AddEventRec("有数线下退单业务[YSOrderReturn]", result.ToString() + "," + "Result：" + retData, false, "有数会员");
                    int resultfree = YsEvtatixAPI.FreeData(OutputPtr);
                    // An empty reply returns true with 0 points, as in YSOrderIntegral.
                    return true;
                }
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("有数线下退单业务[YSOrderReturn]错误：", ex.Message, false, "有数会员");
                return false;
            }
        }

        /// <summary>
        /// 根据客户端的数据组装会有数会员下单接口数据
        /// </summary>
        public static YsVipOrder GetYSVipOrder(JalnoVo.Retail PosRetail, string posBranchId, JalnoVo.Vip vip, bool isPayMent = false, List<JalnoVo.RetailPay> YsRetailPayList = null)
        {
            // Builds the order in memory, with one item lookup per line; money fields in the
            // result are hundredths of the retail amounts.
            string ysCouponIds = "";
            double couponDeductionMoney = 0;  //优惠总金额
            double vouchersDeductionMoney = 0;    //有数代金券优惠金额
            double totalDisCountMoney = 0; //折扣优惠
            double paymentIntegral = 0; //使用积分支付总金额
            double orderTotalMoney = 0;//总优惠金额

            YsVipOrder ysvipOrder = new YsVipOrder();
            ysvipOrder.createTime = PosRetail.OperDate;
            ysvipOrder.integration = 0;
            // Points are calculated only when a member with a nonempty Id is present, and memberId
            // is then taken from vip.userId, not vip.Id.
            if (vip == null || string.IsNullOrEmpty(vip.Id))
            {
                ysvipOrder.isCalcIntegration = 0;
                ysvipOrder.memberId = "";
            }
            else
            {
                ysvipOrder.isCalcIntegration = 1;
                ysvipOrder.memberId = vip.userId;
            }
            ysvipOrder.redDeductionMoney = 0;
            // The retail's unique string with hyphens removed becomes the order's third-party id,
            // while each pay line below uses PosRetail.Id instead.
            ysvipOrder.thirdOrderId = PosRetail.UniquenessStr.Replace("-", "");

            ysvipOrder.goodsDetails = new List<YsVipOrderGoodsDetail>();
            foreach (JalnoVo.RetailEntry item in PosRetail.RetailEntryList)
            {
                if (!string.IsNullOrEmpty(item.YsCashGiftNo))
                {
                    // Coupon numbers are collected comma-terminated and the last comma is trimmed
                    // after the loop, e.g. A1 and B2 give "A1,B2".
                    ysCouponIds = ysCouponIds + BaseUtil.VarToStr(item.YsCashGiftNo, "").Trim() + ",";

                    if (item.YsDiscountAmt > 0)
                    {
                        // This running voucher total is overwritten later whenever a non-empty
                        // payment list is available.
                        vouchersDeductionMoney = vouchersDeductionMoney + item.YsDiscountAmt * 100;
                    }
                }

                YsVipOrderGoodsDetail ysDetail = new YsVipOrderGoodsDetail();
                // First throws InvalidOperationException if the lookup returns no rows, and
                // nothing in this method catches it.
                JalnoVo.Item ysBllItem = new ItemBLL().SelectItem(posBranchId, item.ItemId, item.BarCode, true).First();
                ysDetail.brandCode = ysBllItem.ItemBrandId;
                ysDetail.couponDeductionMoney = item.YsDiscountAmt * 100;
                // A PromotionFlag of "1", after trimming, marks a special-price item.
                ysDetail.isSpecProduct = (BaseUtil.VarToStr(item.PromotionFlag, "").Trim() == "1") ? 1 : 0;
                // Only lines sold below their original price get a deduction, e.g. original 10,
                // actual 8, quantity 3 gives (10-8)*3*100 = 600. With the flag empty or "0", that
                // 600 is a discount added to the order's discount total; with "1" it is a
                // special-price deduction and is not added; any other flag records neither.
                if (item.OriginalPrice > item.ActualPrice)
                {
                    if (string.IsNullOrEmpty(BaseUtil.VarToStr(item.PromotionFlag, "").Trim()) || (BaseUtil.VarToStr(item.PromotionFlag, "").Trim() == "0"))     //普通折扣（普通促销、整单折、会员折等）
                    {
                        ysDetail.specDeductionMoney = 0;
                        ysDetail.discount = BaseUtil.VarToFloat((item.OriginalPrice - item.ActualPrice) * item.ActualQty * 100, 2);
                        totalDisCountMoney = totalDisCountMoney + ysDetail.discount;
                    }
                    else if (BaseUtil.VarToStr(item.PromotionFlag, "").Trim() == "1")          //特价商品
                    {
                        ysDetail.specDeductionMoney = BaseUtil.VarToFloat((item.OriginalPrice - item.ActualPrice) * item.ActualQty * 100, 2);
                        ysDetail.discount = 0;
                    }
                    else      //积分兑换（兑换赠品）、抹零、四舍五入等
                    {
                        ysDetail.discount=0;
                        ysDetail.specDeductionMoney = 0;
                    }
                }
                else
                {
                    ysDetail.discount = 0;
                    ysDetail.specDeductionMoney = 0;
                }
                ysDetail.goodsId = "0";
                ysDetail.goodsCode = item.ItemId;
                ysDetail.goodsName = item.ItemName;

                // IntegralFlag "0" sends -1. "1" sends 0 when the score is zero to four decimals,
                // and otherwise score times quantity times unit factor, with a zero factor treated
                // as 1, e.g. score 2, quantity 3, factor 0 gives 6. Any other flag leaves
                // integration at its default.
                if (ysBllItem.IntegralFlag == "0")
                {
                    ysDetail.integration = -1;
                }
                if (ysBllItem.IntegralFlag == "1")
                {
                    if (BaseUtil.Dequal(ysBllItem.IntegralScore, 0, 4))
                    {
                        ysDetail.integration = 0;
                    }
                    else
                    {
                        ysDetail.integration = ysBllItem.IntegralScore * item.ActualQty * (BaseUtil.Dequal(ysBllItem.UnitFactor, 0, 4) ? 1 : ysBllItem.UnitFactor);
                    }
                }



                // price is the original unit price in hundredths; quantity is sent unscaled.
                ysDetail.price = item.OriginalPrice * 100;
                ysDetail.quantity = item.ActualQty;
                // A line paid with an online goods coupon is sent with zero pay money and zero
                // sale price.
                if (item.Memo == "线上商品券" && !string.IsNullOrEmpty(item.GiftNo))
                {
                    ysDetail.payMoney = 0;
                    ysDetail.salePrice = 0;
                }
                else if (!string.IsNullOrEmpty(item.YsCashGiftNo))//代金券支付
                {
                    // Voucher lines pay the subtotal minus the voucher discount, e.g. 20 minus 5
                    // gives 1500, and the sale price is that divided by quantity, 1500 / 3 = 500,
                    // rounded to three decimals.
                    ysDetail.payMoney = BaseUtil.VarToFloat((item.SubAmt - item.YsDiscountAmt), 2) * 100;
                    ysDetail.salePrice = BaseUtil.VarToFloat(ysDetail.payMoney / ysDetail.quantity, 3);
                }
                else
                {
                    // Ordinary lines send their subtotal and actual unit price in hundredths.
                    ysDetail.payMoney = item.SubAmt * 100;
                    ysDetail.salePrice = item.ActualPrice * 100;
                }
                ysDetail.upc = item.BarCode;
                ysDetail.goodTypeId = item.ItemClsId;
                ysDetail.isCalScore = 1;


                // Order money is the pre-discount value: original price times quantity in
                // hundredths, summed over every line.
                orderTotalMoney = orderTotalMoney + BaseUtil.VarToFloat(item.OriginalPrice * item.ActualQty * 100, 2);

                ysvipOrder.goodsDetails.Add(ysDetail);
            }
            ysvipOrder.money = orderTotalMoney;
            ysvipOrder.couponIds = ysCouponIds.TrimEnd(',');
            ysvipOrder.discountDeductionMoney = totalDisCountMoney;
            ysvipOrder.payLists = new List<YsVipOrderPay>();
            List<JalnoVo.RetailPay> listRetailPay = null;
            // With isPayMent the caller's list is used even if it is null; otherwise the retail's
            // own payments are used.
            if (isPayMent)
            {
                listRetailPay = YsRetailPayList;
            }
            else
            {
                listRetailPay = PosRetail.RetailPayList;
            }
            double totalOrderPayMoney = 0;
            if (listRetailPay != null && listRetailPay.Count > 0)
            {
                // Pay way N rows flagged as online gift items are summed in hundredths as the
                // voucher deduction, replacing the total built in the item loop.
                vouchersDeductionMoney = BaseUtil.VarToFloat(listRetailPay.Where(y => y.PayWay == "N" && y.IsOnlineGiftItem == "1").Sum(x => x.PayAmt) * 100, 2);

                // Rows named 微信现金券 and online gift rows are dropped. The rest are grouped by pay
                // way, name, order id and memo, with pay way W merged into A and the name 存入电子零钱
                // merged into 现金. Inside a group, rows with sell way A, C or E add and all others
                // subtract, e.g. 30 and 20 at A and 10 at B net 40.
                var ysRetailPayList = listRetailPay.Where(x => BaseUtil.VarToStr(x.PayWayName).Trim() != "微信现金券")
                    .Where(y => !(y.PayWay == "N" && y.IsOnlineGiftItem == "1"))
                    .GroupBy(m => new { PayWay = (m.PayWay == "W") ? "A" : m.PayWay, PayWayName = (m.PayWayName == "存入电子零钱") ? "现金" : m.PayWayName, OrderId = m.OrderId, Memo = m.Memo })
                    .Select(a => new { a.Key.PayWay, a.Key.PayWayName, a.Key.OrderId, a.Key.Memo, PayAmt = BaseUtil.VarToFloat(a.Sum(c => ((c.SellWay == "A") || (c.SellWay == "C")) || (c.SellWay == "E") ? c.PayAmt : -c.PayAmt), 2) }).ToList();

                if (ysRetailPayList != null && ysRetailPayList.Count > 0)
                {
                    foreach (var itemRetailPay in ysRetailPayList)
                    {
                        // Amounts paid with points (pay way L) are also totalled separately in
                        // hundredths for integrationMoney.
                        if (itemRetailPay.PayWay == "L")
                        {
                            paymentIntegral = paymentIntegral + itemRetailPay.PayAmt * 100;      //使用积分支付的总金额
                        }

                        YsVipOrderPay orderPay = new YsVipOrderPay();
                        // The branches are tested in order and the first match wins, matching on
                        // pay way or on a name fragment, e.g. pay way L with a name containing 现金
                        // becomes 5, not 6. Rows that match nothing stay at 5.
                        orderPay.payType = 5;
                        if (itemRetailPay.PayWayName != "微信现金券")
                        {
                            if (itemRetailPay.PayWay == "X2" || (itemRetailPay.PayWayName.IndexOf("微信") >= 0))
                            {
                                orderPay.payType = 1;
                            }
                            else if (itemRetailPay.PayWay == "X1" || (itemRetailPay.PayWayName.IndexOf("支付宝") >= 0))
                            {
                                orderPay.payType = 2;
                            }
                            else if ((itemRetailPay.PayWay == "E") || (itemRetailPay.PayWayName.IndexOf("储值") >= 0) || (itemRetailPay.PayWayName.IndexOf("会员卡") >= 0))
                            {
                                // Stored-value payments with the memo 购物卡 are typed 8; other
                                // stored-value payments are typed 3.
                                if ("购物卡" == itemRetailPay.Memo)
                                {
                                    orderPay.payType = 8;
                                }
                                else
                                {
                                    orderPay.payType = 3;
                                }
                            }
                            else if (itemRetailPay.PayWay == "XN" || (itemRetailPay.PayWayName.IndexOf("银联") >= 0))
                            {
                                orderPay.payType = 4;
                            }
                            else if (itemRetailPay.PayWay == "A" || (itemRetailPay.PayWayName.IndexOf("现金") >= 0))
                            {
                                orderPay.payType = 5;
                            }
                            else if (itemRetailPay.PayWay == "L" || (itemRetailPay.PayWayName.IndexOf("积分") >= 0))
                            {
                                orderPay.payType = 6;
                            }
                            else if (itemRetailPay.PayWay == "V" || (itemRetailPay.PayWayName.IndexOf("电子零钱支付") >= 0))
                            {
                                orderPay.payType = 7;
                            }
                            else if (itemRetailPay.PayWay == "N" || (itemRetailPay.PayWayName.IndexOf("礼券") >= 0))
                            {
                                orderPay.payType = 9;
                            }
                        }

                        // The net group amount in hundredths; a group whose refunds outweigh its
                        // sales gives a negative pay line.
                        orderPay.payMoney = itemRetailPay.PayAmt * 100;
                        totalOrderPayMoney += orderPay.payMoney;
                        orderPay.erpPayTypeCode = itemRetailPay.PayWay;
                        orderPay.orderId = itemRetailPay.OrderId;
                        // Pay lines carry PosRetail.Id, not the hyphen-free unique string used for
                        // the order id.
                        orderPay.thirdOrderId = PosRetail.Id;
                        ysvipOrder.payLists.Add(orderPay);
                    }

                }
            }
            // The local couponDeductionMoney is never added to in this method, so this equals the
            // voucher total.
            ysvipOrder.couponDeductionMoney = couponDeductionMoney + vouchersDeductionMoney;
            ysvipOrder.payMoney = totalOrderPayMoney;
            ysvipOrder.integrationMoney = paymentIntegral;
            // memberInfo is always present; grade and birthday are filled whenever vip is
            // non-null, even if its Id is empty.
            ysvipOrder.memberInfo = new YsVipOrderMember();
            if (vip != null)
            {
                ysvipOrder.memberInfo.gradeId = vip.VipClsId;
                ysvipOrder.memberInfo.birth = vip.Birthday;
            }
            return ysvipOrder;

        }
    }
}
