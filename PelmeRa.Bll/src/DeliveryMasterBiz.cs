/*
 * Holds business logic for delivery sheets. It covers approval, with an optional red reversal, a
 * print counter, lookups delegated to DeliveryMasterDao, and a batch insert. Approve runs in one
 * transaction, so storing a red sheet, marking the original, approving and running ApproveDelivery
 * all commit or roll back together. The lookup methods return the DAO's results converted to
 * DataTables.
 */
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 配送单 业务逻辑
    /// </summary>
    public partial class DeliveryMasterBiz : EntityBiz<DeliveryMasterBiz, DeliveryMaster>
    {
        /// <summary>
        /// 审核配送单; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, DeliveryMaster redSheet = null, DeliveryMaster old = null)
        {
            string sheetId = sheetNo;
            // Both sheets must be given. If only one is passed, the red path is skipped and
            // sheetNo itself is approved.
            if (redSheet != null && old != null)
            {
                // From here the red sheet is the one approved and processed. For example, original
                // D001 with red sheet D002 approves D002, not D001.
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                // RedState "1" marks the original as reversed, and RedSheetId links it to its
                // reversal.
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<DeliveryMaster>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveDelivery proc = new ApproveDelivery();
            proc.SheetId = sheetId;
            // The procedure runs last, after the approval state and stage are in place.
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            // Returns whatever count the DAO reports after incrementing.
            return Get<DeliveryMasterDao>().AddPrintCount(sheetId);
        }

        /// <summary>
        /// 来源要货单上商品的确认数量
        /// </summary>
        public virtual double getOrderQty(string voucherId, string itemId)
        {
            return Get<DeliveryMasterDao>().GetEnquiryQty(voucherId, itemId);
        }

        /// <summary>
        /// 引用此配送单的后续单据(Caption 为说明)
        /// </summary>
        public virtual DataTable IsQuoted(string sheetId)
        {
            return DbUtil.ConvertTable(Get<DeliveryMasterDao>().IsQuoted(sheetId));
        }

        /// <summary>
        /// 线路所经机构的未装车配送单
        /// </summary>
        public virtual DataTable GetDeliveryIdsByWayId(string wayId)
        {
            return DbUtil.ConvertTable(Get<DeliveryMasterDao>().GetDeliveryIdsByWayId(wayId));
        }

        /// <summary>
        /// 配送单明细(引号分隔的单号串)
        /// </summary>
        public virtual DataTable GetDeliveryEntrysIds(string idList)
        {
            return DbUtil.ConvertTable(Get<DeliveryMasterDao>().GetDeliveryEntrysIds(idList));
        }

        /// <summary>
        /// 操作员有配送权限的机构(无记录即不限)
        /// </summary>
        public virtual DataTable GetUserBranch(string operId)
        {
            return DbUtil.ConvertTable(Get<DeliveryMasterDao>().GetUserBranch(operId));
        }

        /// <summary>
        /// 一次存入多张配送单
        /// </summary>
        [Transaction]
        public virtual void ListInsert(List<DeliveryMaster> list)
        {
            // The loop runs in one transaction, so a failure on any sheet rolls back those
            // inserted before it.
            foreach (DeliveryMaster sheet in list)
            {
                Session.Insert(sheet);
            }
        }
    }
}
