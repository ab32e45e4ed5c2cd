/*
 * Holds business logic for enquiry sheets, the requests that drive delivery and replenishment. It
 * covers approval and stopping, a print counter, stock and credit lookups, collecting enquiry
 * lines for a delivery run, timed replenishment settings, and automatic replenishment. Most reads
 * go through EnquiryRequestDao and are converted to DataTables. Approval and stopping use stored
 * procedures. GetEnquiryRequestByBranchId returns both the detail rows and the distinct sheet
 * numbers they come from. Those numbers can then be passed to GetDeliveryVouchers or
 * GetDeliveryEnquiryItems.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 要货单 业务逻辑
    /// </summary>
    public partial class EnquiryRequestBiz : EntityBiz<EnquiryRequestBiz, EnquiryRequest>
    {
        /// <summary>
        /// 审核要货单: 置审核标志与审批阶段, 单据生效, 再执行要货审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo, bool isEvtatixApprove)
        {
            // Steps run in a fixed order: approve, stage, mark effective, then run
            // ApproveEnquiryRequest. All of it is in one transaction, so any failure rolls back
            // the rest.
            Session.Approve<EnquiryRequest>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            EnquiryRequest sheet = Session.Load<EnquiryRequest>(sheetNo);
            sheet.EffectFlag = true;
            Session.Update(sheet);
            ApproveEnquiryRequest proc = new ApproveEnquiryRequest();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 终止生效中的要货单; message 为空表示成功
        /// </summary>
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string cancelReason, out string message)
        {
            StopEnquiryRequest proc = new StopEnquiryRequest();
            proc.SheetId = sheetNo;
            proc.CancelOper = userNo;
            // The cancel date is sent as text in year-month-day hour:minute form.
            proc.CancelDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            proc.CancelReason = cancelReason;
            Session.ExecProc(proc);
            // The procedure's message is returned, and empty means the stop succeeded.
            message = BaseUtil.VarToStr(proc.Message);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            // The table name selects the enquiry sheet's print counter.
            return Get<DeliverySheetDao>().AddPrintCount("EnquiryRequest", sheetId);
        }

        /// <summary>
        /// 机构库存是否已达库存指标上限
        /// </summary>
        public virtual bool CheckIsOverStockMaxQty(string branchId, string itemId)
        {
            return Get<EnquiryRequestDao>().IsOverStockMaxQty(branchId, itemId);
        }

        /// <summary>
        /// 机构已审核、未配送的要货金额(占用的信用额度)
        /// </summary>
        public virtual double GetSumVARAmtInfo(string branchId)
        {
            return Get<EnquiryRequestDao>().GetSumOpenAmount(branchId);
        }

        /// <summary>
        /// 机构商品库存(文本)
        /// </summary>
        public virtual string GetStockQtyByBranchIdAndItemId(string branchId, string itemId)
        {
            return Get<EnquiryRequestDao>().GetStockQty(branchId, itemId);
        }

        /// <summary>
        /// 按机构重算调拨在途
        /// </summary>
        public virtual void UpdateInTransferQtyAuto(string branchId)
        {
            // Runs the in-transit recalculation procedure for the given branch only.
            St_Pr_UpdateInTransferQty_Auto proc = new St_Pr_UpdateInTransferQty_Auto();
            proc.BranchId = branchId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 由配送中心配送的机构
        /// </summary>
        public virtual DataTable GetBranchByDCBranchId(string dcBranchId)
        {
            return DbUtil.ConvertTable(Get<EnquiryRequestDao>().GetBranchByDCBranchId(dcBranchId));
        }

        /// <summary>
        /// 配送汇总的要货明细; sheetIds 返回所含要货单号(';' 连接)。UnfinishedSheet 为 "1" 时含已部分配送的单据。
        /// </summary>
        public virtual DataTable GetEnquiryRequestByBranchId(string branchIds, string dcBranchId, string beginDate, string endDate,
            string deliveryDate, string isDeliveryDate, string itemClsIds, string unfinishedSheet, string operId, ref string sheetIds)
        {
            // The "1" strings become bools, and any other value means false.
            DataTable dt = DbUtil.ConvertTable(Get<EnquiryRequestDao>().GetEnquiryItems(branchIds, dcBranchId, beginDate, endDate,
                deliveryDate, isDeliveryDate == "1", itemClsIds, unfinishedSheet == "1", operId));
            List<string> ids = new List<string>();
            // Collects distinct sheet numbers in first-seen order. For example, rows with Id E1,
            // E1, E2 give "E1;E2".
            foreach (DataRow row in dt.Rows)
            {
                string id = BaseUtil.VarToStr(row["Id"]).Trim();
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                }
            }
            // With no rows, sheetIds becomes an empty string.
            sheetIds = string.Join(";", ids);
            return dt;
        }

        /// <summary>
        /// 已由这些要货单生成的配送单
        /// </summary>
        public virtual DataTable GetDeliveryVouchers(string sheetIds)
        {
            return DbUtil.ConvertTable(Get<EnquiryRequestDao>().GetDeliveryVouchers(sheetIds));
        }

        /// <summary>
        /// 要货单明细(生成配送单与采购单用)
        /// </summary>
        public virtual DataTable GetDeliveryEnquiryItems(string sheetIds)
        {
            return DbUtil.ConvertTable(Get<EnquiryRequestDao>().GetDeliveryEnquiryItems(sheetIds));
        }

        /// <summary>
        /// 机构的定时补货设置, 无则 null
        /// </summary>
        public virtual TimingReplacement LoadTimingReplacement(string branchId)
        {
            // The branch id is trimmed before lookup. Find returns null when no setting exists.
            return Session.Find<TimingReplacement>(BaseUtil.VarToStr(branchId).Trim());
        }

        /// <summary>
        /// 保存各机构的定时补货设置(有则改, 无则增)
        /// </summary>
        [Transaction]
        public virtual void SaveTimingReplacement(List<TimingReplacement> list)
        {
            // Each setting is updated if its branch already has one and inserted otherwise. All of
            // this runs in one transaction.
            foreach (TimingReplacement t in list)
            {
                if (Session.Exists<TimingReplacement>(t.BranchId))
                {
                    Session.Update(t);
                }
                else
                {
                    Session.Insert(t);
                }
            }
        }

        /// <summary>
        /// 智能补货: 按模式与日期范围为机构生成要货单, 返回单号(';' 连接), 无则空串
        /// </summary>
        [Transaction]
        public virtual string Create_AutoReplement(string mode, DateTime beginDate, DateTime endDate, string branchIds, string operId, string dcBranchId)
        {
            // The mode, date range, branches, operator and distribution center go to
            // PAutoReplement unchanged.
            PAutoReplement proc = new PAutoReplement();
            proc.Mode = mode;
            proc.Begin_Date = beginDate;
            proc.End_Date = endDate;
            proc.BranchIds = branchIds;
            proc.OperId = operId;
            proc.DCBranchId = dcBranchId;
            Session.ExecProc(proc);
            // The procedure's output sheet numbers are returned as text.
            return BaseUtil.VarToStr(proc.SheetId);
        }
    }
}
