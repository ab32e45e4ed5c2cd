/*
 * Wraps the takeaway SDK's start, stop and status-sync commands as static methods, and forwards
 * order and refund-order storage calls to a new EvtatixRetailDao_YS each time. Each SDK method
 * serializes a request model to JSON and sends it by command name. A nonzero return is turned into
 * a message by EvtatixPayBLL_YS.GetErrorMsg, the outcome is logged, and success is reported only
 * when the code equals YsSDKResult.Ok. WMInit uninitializes first, so it can be called again
 * without a separate shutdown.
 */
using System;
using System.Collections.Generic;
using JalnoVo;
using MiraRen;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace DorraVik
{
    /// <summary>
    /// Static wrapper over the takeaway SDK commands plus pass-through calls to EvtatixRetailDao_YS.
    /// </summary>
    public class EvtatixRetailBLL_YS
    {
        /// <summary>
        /// 初始化外卖SDK
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public static bool WMInit(IntPtr handle)
        {
            //先关闭
            WMUnInit();
            // msg stays empty on success, so the log entry then ends with an empty error part.
            string msg = "";
            WMInitModel initEntity = new WMInitModel();
            // The window handle goes into the init request as HWND so the SDK has a window to
            // notify, and it is cast to int before serialization.
            initEntity.MSGNotify = new MSGNotifyModel() { HWND = (int)handle };
            string strJson = JsonConvert.SerializeObject(initEntity);
            int size = 0;
            IntPtr strResult = IntPtr.Zero;
            // Only the return code decides the result; the output buffer and size are not read
            // here.
            int nRet = YsEvtatixAPI.CommandGetResult("WM_Init", strJson, out strResult, out size);
            if (nRet != (int)YsSDKResult.Ok)
            {
                msg = EvtatixPayBLL_YS.GetErrorMsg();
            }
            // Logged on both success and failure, as the return code followed by the SDK's error
            // text.
            InterfaceLog.AddEventRec("有数外卖初始化[WMInit]", nRet.ToString() + "," + "错误：" + msg, false, "有数外卖");
            return nRet == (int)YsSDKResult.Ok;
        }
        /// <summary>
        /// 关闭外卖SDK
        /// </summary>
        /// <returns></returns>
        public static int WMUnInit()
        {
            string msg = "";
            // WM_Uninit needs no JSON and returns no data, so the plain Command call is used
            // instead of CommandGetResult.
            int ret = YsEvtatixAPI.Command("WM_Uninit");
            if (ret != (int)YsSDKResult.Ok)
            {
                msg = EvtatixPayBLL_YS.GetErrorMsg();
            }
            InterfaceLog.AddEventRec("关闭外卖功能[WMUnInit]", ret.ToString() + "," + "错误：" + msg, false, "有数外卖");
            // Returns the raw SDK code rather than a bool; WMInit ignores it.
            return ret;
        }
        public static bool WMOrderStatus(string order_no, ref string ysResult, ref string errorMsg)
        {
            // errorMsg is cleared first so that on success a caller reusing the variable never
            // sees an earlier call's message.
            errorMsg = "";
            // One entry is written before the SDK call and another after it, so the order number
            // is in the log even if the call does not return.
            InterfaceLog.AddEventRec("有数ERP同步外卖订单下发状态[WMOrderStatus]", "单号:" + order_no, true, "有数外卖");
            WMSyncErpStatusModel tEntity = new WMSyncErpStatusModel();
            tEntity.notifyParams = new List<string>();
            // The SDK takes a list of parameters, and exactly one order number is sent per call.
            tEntity.notifyParams.Add(order_no);
            string strJson = JsonConvert.SerializeObject(tEntity);
            int size = 0;
            IntPtr ret = IntPtr.Zero;
            int nRet = YsEvtatixAPI.CommandGetResult("WM_SYNC_ERP_STATUS", strJson, out ret, out size);
            if (nRet == (int)YsSDKResult.Ok)
            {
                // PtrToStringAnsi copies the SDK buffer into a managed string, so ysResult stays
                // valid after the buffer is released below.
                ysResult = Marshal.PtrToStringAnsi(ret);
            }
            else
            {
                // On failure ysResult is set to empty rather than left unchanged.
                ysResult = "";
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
            }
            // The buffer is released on both branches after any copy is taken; the release code is
            // not checked.
            int freeRet = YsEvtatixAPI.FreeData(ret);
            InterfaceLog.AddEventRec("有数ERP同步外卖订单下发状态[WMOrderStatus]", nRet.ToString() + "," + "错误：" + errorMsg, false, "有数外卖");
            return nRet == (int)YsSDKResult.Ok;
        }
        /// <summary>
        /// Same flow as WMOrderStatus, differing only in the refund number, the
        /// WM_SYNC_ORDER_REFUND_STATUS command and the log labels.
        /// </summary>
        public static bool WMReturnOrderStatus(string return_order_no, ref string ysResult, ref string errorMsg)
        {
            errorMsg = "";
            InterfaceLog.AddEventRec("有数ERP同步外卖退款订单状态[WMReturnOrderStatus]", "退款单号:" + return_order_no, true, "有数外卖");
            WMSyncErpStatusModel tEntity = new WMSyncErpStatusModel();
            tEntity.notifyParams = new List<string>();
            tEntity.notifyParams.Add(return_order_no);
            string strJson = JsonConvert.SerializeObject(tEntity);
            int size = 0;
            IntPtr ret = IntPtr.Zero;
            int nRet = YsEvtatixAPI.CommandGetResult("WM_SYNC_ORDER_REFUND_STATUS", strJson, out ret, out size);
            if (nRet == (int)YsSDKResult.Ok)
            {
                ysResult = Marshal.PtrToStringAnsi(ret);
            }
            else
            {
                ysResult = "";
                errorMsg = EvtatixPayBLL_YS.GetErrorMsg();
            }
            int freeRet = YsEvtatixAPI.FreeData(ret);
            InterfaceLog.AddEventRec("有数ERP同步外卖退款订单状态[WMReturnOrderStatus]", nRet.ToString() + "," + "错误：" + errorMsg, false, "有数外卖");
            return nRet == (int)YsSDKResult.Ok;
        }
        /// <summary>
        /// 插入有数外卖数据
        /// </summary>
        /// <param name="ysorder"></param>
        /// <returns></returns>
        public static bool InsertYSOrder(YSOrder ysorder)
        {
            // Each storage method builds a new DAO, so no DAO state is held between calls.
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            return xddretaildao.InsertYSOrder(ysorder);
        }
        /// <summary>
        /// 更新有数外卖数据[账期信息]
        /// </summary>
        /// <param name="ysorder"></param>
        public static void UpdateYSOrder(YSOrder ysorder)
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            // Returns nothing, so a caller cannot tell from here whether the update took effect.
            xddretaildao.UpdateYSOrder(ysorder);
        }
        /// <summary>
        /// 删除有数外卖退款数据[异常情况可以删除原因单状态]
        /// </summary>
        /// <param name="returnorderId"></param>
        public static void DeleteYSReturnOrder(string returnorderId)
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            xddretaildao.DeleteYSReturnOrder(returnorderId);
        }
        /// <summary>
        /// 插入有数外卖退款数据
        /// </summary>
        /// <param name="ysreturnorder"></param>
        /// <returns></returns>
        public static bool InsertYSReturnOrder(YSReturnOrder ysreturnorder)
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            return xddretaildao.InsertYSReturnOrder(ysreturnorder);
        }
        /// <summary>
        /// 更新有数外卖订单状态
        /// </summary>
        /// <returns></returns>
        public static int UpdateYSOrderStatus(string orderId, string Status)
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            // The DAO's int result is passed through unchanged.
            return xddretaildao.UpdateYSOrderStatus(orderId, Status);
        }
        /// <summary>
        /// 更新有数外卖退款订单状态
        /// </summary>
        /// <returns></returns>
        public static int UpdateYSReturnOrderStatus(string refundNo, string Status)
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            return xddretaildao.UpdateYSReturnOrderStatus(refundNo, Status);
        }
        /// <summary>
        /// 得到有数外卖订单列表
        /// </summary>
        /// <param name="Sheet_status"></param>
        /// <returns></returns>
        public static List<YSOrder> GetYSOrderList(string Sheet_status, string orderId = "")
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            // orderId defaults to empty and is passed as is; the DAO decides how an empty value
            // affects the query.
            return xddretaildao.GetYSOrderList(Sheet_status, orderId);
        }

        /// <summary>
        /// 得到有数外卖订单列表明细
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public static List<YSOrderEntry> GetYSOrderEntryList(string orderId)
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            return xddretaildao.GetYSOrderEntryList(orderId);
        }
        /// <summary>
        /// 得到有数外卖订单明细
        /// </summary>
        /// <param name="retailId"></param>
        /// <returns></returns>
        public static YSOrder GetYSOrder(string retailId)
        {
            return new EvtatixRetailDao_YS().GetYSOrder(retailId);
        }
        /// <summary>
        /// 得到有数外卖退款订单列表
        /// </summary>
        /// <param name="Sheet_status"></param>
        /// <param name="refundNo"></param>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public static List<YSReturnOrder> GetYSReturnOrderList(string Sheet_status, string refundNo = "", string orderId = "")
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            // Both optional filters default to empty and reach the DAO unchanged along with the
            // status.
            return xddretaildao.GetYSReturnOrderList(Sheet_status, refundNo, orderId);
        }
        /// <summary>
        /// 得到有数外卖退款订单列表明细
        /// </summary>
        /// <param name="refundNo"></param>
        /// <returns></returns>
        public static List<YSReturnOrderEntry> GetYSReturnOrderEntryList(string refundNo)
        {
            EvtatixRetailDao_YS xddretaildao = new EvtatixRetailDao_YS();
            // Entries are looked up by refund number, the same key UpdateYSReturnOrderStatus
            // takes.
            return xddretaildao.GetYSReturnOrderEntryList(refundNo);

        }
    }
}
