/*
 * Lets POS clients download online delivery notes, online orders, refund orders and online
 * transfer indents, update their status, and run checks and counts. Each list endpoint calls a
 * service that returns a DataSet. Table 0 holds header rows and the later tables hold detail and
 * payment rows. The controller maps each table to entities and attaches child rows to their header
 * by comparing ids after BaseUtil.VarToStr. The status, check and count endpoints pass their
 * arguments to BaseInfoServ and return, wrap or invert its answer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Http;
using ElleRio.Api;
using Quanerel.Core;
using MireLio.BLL.Shop;
using ElleRio.Sheet;
using MireLio.Common;
using ElleRio.BaseInfo;


namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// 联机相关API控制器
    /// </summary>
    public class OnlineController : BaseApiController
    {
        #region 联机配货单（联机配送）

        [HttpGet]
        /// <summary>
        /// 获取门店联机配货（联机配送）列表
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public List<OnLineDeliveryNote> GetOnLineDeliveryLst(string BranchId, string O2oOrderno, bool isNew)
        {
            // The lists start empty, so the caller gets an empty list rather than null when the
            // service returns nothing or fails before table 0 is mapped.
            List<OnLineDeliveryNote> LstRet = new List<OnLineDeliveryNote>();
            List<OnLineDeliveryNoteEntry> lstEntry = new List<OnLineDeliveryNoteEntry>();
            List<OnLinePay> lstPay = new List<OnLinePay>(); 

            try
            {
                // Table 0 holds note headers, table 1 their line entries and table 2 payments. The
                // later tables are optional, and the code checks the table count before reading
                // each one.
                DataSet ds = ShopSheetServ.GetOnLineDelivery(BranchId, O2oOrderno, isNew);
                if (ds != null && ds.Tables != null)
                {
                    LstRet = XmlSendResult.ToEntityList<OnLineDeliveryNote>(ds.Tables[0]);
                    if (ds.Tables.Count > 1)
                    {
                        lstEntry = XmlSendResult.ToEntityList<OnLineDeliveryNoteEntry>(ds.Tables[1]);
                        foreach (OnLineDeliveryNote entity in LstRet)
                        {
                            // An entry goes to a header when VarToStr of the header Id equals
                            // VarToStr of the entry's SheetId. For example, with headers 15 and 16
                            // and entries for 15, 15, 16 and 17, header 15 gets two entries and
                            // header 16 gets one, while the entry for 17 is attached to no header.
                            entity.OnLDeliveryNoteList = lstEntry.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                        }
                    }
                    if (ds.Tables.Count > 2)
                    {
                        lstPay = XmlSendResult.ToEntityList<OnLinePay>(ds.Tables[2]);
                        // When the payment table has no rows, OnLinePayList is not assigned on any
                        // note, so it keeps whatever value the entity starts with.
                        if (lstPay != null && lstPay.Count > 0)
                        {
                            foreach (OnLineDeliveryNote entity in LstRet)
                            {
                                // Payments are matched on their own Id, not on a SheetId, so a
                                // payment row is attached only when its Id equals the note's Id.
                                entity.OnLinePayList = lstPay.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.Id));
                            }
                        }
                    }
                }
            }
            catch { }
            // An exception anywhere above is caught, and LstRet is returned as it stood at that
            // moment. A failure after table 0 can therefore return headers whose child lists were
            // never set.
            return LstRet;
        }

        #endregion

        #region 联机订单（联机提单）

        [HttpGet]
        /// <summary>
        /// 获取门店联机订单（联机提单）列表
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public List<OnLineOrder> GetOnLineOrderLst(string BranchId)
        {
            List<OnLineOrder> LstRet = new List<OnLineOrder>();
            List<OnLineOrderEntry> lstEntry = new List<OnLineOrderEntry>();

            try
            {
                // This follows the delivery list pattern with headers and entries only; no payment
                // table is read.
                DataSet ds = ShopSheetServ.GetOnLineOrder(BranchId);
                if (ds != null && ds.Tables != null)
                {
                    LstRet = XmlSendResult.ToEntityList<OnLineOrder>(ds.Tables[0]);
                    if (ds.Tables.Count > 1)
                    {
                        lstEntry = XmlSendResult.ToEntityList<OnLineOrderEntry>(ds.Tables[1]);
                        foreach (OnLineOrder entity in LstRet)
                        {
                            entity.OnLOrderList = lstEntry.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                        }
                    }
                }
            }
            catch { }
            return LstRet;
        }

        [HttpPost]
        /// <summary>
        /// 修改联机订单状态
        /// </summary>
        /// <param name="req">请求对象</param>
        /// <returns></returns>
        public UpdateOnLineStatusResponse UpdateOnLineStatus(UpdateOnlineStatusRequest req)
        {
            string RetailId = string.Empty;

            // A null or empty Memo or PosId is replaced with an empty string before the service
            // call, so the service never receives null for these two values.
            if (string.IsNullOrEmpty(req.Memo))
            {
                req.Memo = "";
            }
            if (string.IsNullOrEmpty(req.PosId))
            {
                req.PosId = "";
            }

            // RetailId starts empty and is filled by the service through ref. The response returns
            // it whatever Result is.
            bool result = BaseInfoServ.updateOnLineStatus(req.Ids, req.Flag, req.BranchMo, req.IsNew, ref RetailId,req.Memo,req.PosId);

            UpdateOnLineStatusResponse response = new UpdateOnLineStatusResponse();
            response.Result = result;
            response.RetailId = RetailId;

            return response;
        }


        /// <summary>
        /// 校验零售联机提单是否可册除
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool CheckOnReceiving(string o2oId)
        {
            // A null, empty or whitespace-only id returns false at once without reaching the
            // service. Any other id is passed on trimmed.
            if (string.IsNullOrWhiteSpace(o2oId))
            {
                return false;
            }
            return BaseInfoServ.CheckOnReceiving(o2oId.Trim());
        }
        #endregion

        /// <summary>
        /// 获取门店退货联机订单（联机订单）列表
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        [HttpGet]
        public List<OnLineOrder> GetOnLineRefundOrderLst(string BranchId)
        {
            List<OnLineOrder> LstRet = new List<OnLineOrder>();
            List<OnLineOrderEntry> lstEntry = new List<OnLineOrderEntry>();

            try
            {
                // Refund orders use the same header-and-entry mapping as GetOnLineOrderLst, taken
                // from a different service query.
                DataSet ds = ShopSheetServ.GetRefundOnLineOrder(BranchId);
                if (ds != null && ds.Tables != null)
                {
                    LstRet = XmlSendResult.ToEntityList<OnLineOrder>(ds.Tables[0]);
                    if (ds.Tables.Count > 1)
                    {
                        lstEntry = XmlSendResult.ToEntityList<OnLineOrderEntry>(ds.Tables[1]);
                        foreach (OnLineOrder entity in LstRet)
                        {
                            entity.OnLOrderList = lstEntry.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                        }
                    }
                }
            }
            catch { }
            return LstRet;
        }

        /// <summary>
        /// 修改退货联机订单（联机提单）状态
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool updateRefundOnLineStatus(string Ids, string Flag, string BranchMo)
        {
            // The three strings go straight to the service, and its result is returned unchanged.
            return BaseInfoServ.updateRefundOnLineStatus(Ids, Flag, BranchMo);
        }

        #region 联机调货单

        [HttpGet]
        /// <summary>
        /// 获取门店联机调货单列表
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public List<OnLineRetailIndent> GetOnLineRetailIndentLst(string BranchId)
        {
            List<OnLineRetailIndent> LstRet = new List<OnLineRetailIndent>();
            List<OnLineRetailIndentEntry> lstEntry = new List<OnLineRetailIndentEntry>();
            List<OnLinePay> lstPay = new List<OnLinePay>(); 

            try
            {
                // This mirrors GetOnLineDeliveryLst. Table 0 holds indent headers, table 1 entries
                // matched by SheetId, and table 2 payments matched by Id; every table after the
                // first is optional.
                DataSet ds = ShopSheetServ.GetOnLineRetailIndent(BranchId);
                if (ds != null && ds.Tables != null)
                {
                    LstRet = XmlSendResult.ToEntityList<OnLineRetailIndent>(ds.Tables[0]);
                    if (ds.Tables.Count > 1)
                    {
                        lstEntry = XmlSendResult.ToEntityList<OnLineRetailIndentEntry>(ds.Tables[1]);
                        foreach (OnLineRetailIndent entity in LstRet)
                        {
                            entity.OnLRetailIndentList = lstEntry.FindAll(p => (BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId)));
                        }
                    }
                    if (ds.Tables.Count > 2)
                    {
                        lstPay = XmlSendResult.ToEntityList<OnLinePay>(ds.Tables[2]);
                        if (lstPay != null && lstPay.Count > 0)
                        {
                            foreach (OnLineRetailIndent entity in LstRet)
                            {
                                entity.OnLinePayList = lstPay.FindAll(p => BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.Id));
                            }
                        }
                    }
                }
            }
            catch { }
            return LstRet;
        }

         /// <summary>
        /// 上门自提联机配送单受订是否讹误 true：正确 false：出错
        /// </summary>
        /// <param name="O2oOrderno">O2O单号</param>
        /// <returns></returns>
        [HttpGet]
        public bool CheckO2OInfoByPick(string O2oOrderno)
        {
            // The service's answer is inverted: a positive count from checkOnDelivery gives false,
            // and zero or a negative value gives true. For example, 2 yields false and 0 yields
            // true.
            if (BaseInfoServ.checkOnDelivery(O2oOrderno) > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        #endregion

        /// <summary>
        /// 联机订单和联机退货订单下载个数
        /// </summary>
        /// <param name="BranchId">门店ID</param>
        /// <param name="OperDate">营业日期</param>
        /// <returns></returns>
        [HttpGet]
        public GetOnLineCountResponse GetOnLineCount(string BranchId, string OperDate)
        {
            int OrderCount = 0;
            int ReturnOrderCount = 0;

            GetOnLineCountResponse reps = new GetOnLineCountResponse();
            // Both counts start at 0 and are overwritten by the service through ref. If the
            // service leaves them unchanged, the response reports 0 and 0.
            BaseInfoServ.GetOnLineCount(BranchId, OperDate, ref OrderCount, ref ReturnOrderCount);

            reps.OrderCount = OrderCount;
            reps.ReturnOrderCount = ReturnOrderCount;
            return reps;
        }


        [HttpGet]
        public string GetErrorOnlineStatus(string sheet_no)
        {
            // The service's string for the given sheet number is returned unchanged.
            return BaseInfoServ.GetErrorOnlineStatus(sheet_no);
        }
    }
}
