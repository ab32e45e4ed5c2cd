/*
 * Adds approval, with an optional red reversal, a print counter, a reference check and
 * source-quantity lookups for delivery return sheets. Everything except approval goes through
 * DeliverySheetDao, with the table name passed in to pick which sheet type is touched. Approve
 * runs in one transaction, so storing the red sheet, marking the original, approving and running
 * ApproveDeliveryReturning succeed or fail together.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class DeliveryReturningBiz
    {
        /// <summary>
        /// 审核; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, DeliveryReturning redSheet = null, DeliveryReturning old = null)
        {
            string sheetId = sheetNo;
            // Both sheets must be given, or the red path is skipped and sheetNo is approved as
            // passed.
            if (redSheet != null && old != null)
            {
                // The red sheet replaces sheetNo as the sheet approved and processed below.
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                // RedState "1" marks the original as reversed, and RedSheetId links it to the red
                // sheet.
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<DeliveryReturning>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveDeliveryReturning proc = new ApproveDeliveryReturning();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            // The table name selects which sheet type's print counter is raised.
            return Get<DeliverySheetDao>().AddPrintCount("DeliveryReturning", sheetId);
        }

        /// <summary>
        /// 是否已有配退验收单引用此配退单
        /// </summary>
        public virtual bool IsQuoted(string sheetId)
        {
            // Checks the receiving table for any use of this return sheet as a source voucher.
            return Get<DeliverySheetDao>().IsVoucherUsed("DeliveryReturnReceiving", sheetId);
        }

        /// <summary>
        /// 配退完成后, 来源退货申请单不再生效
        /// </summary>
        public virtual void UpEffectFlag(string requestId)
        {
            // Sets EffectFlag to false on the request named by requestId.
            Get<DeliverySheetDao>().SetEffectFlag("DeliveryReturnRequest", requestId, false);
        }

        /// <summary>
        /// 来源配送验收单上商品的实收数量
        /// </summary>
        public virtual double getOrderQty_DeliveryReceiving(string voucherId, string itemId)
        {
            // Same summing as the other lookup, but over receiving entries.
            return Get<DeliverySheetDao>().SumEntryQty("DeliveryReceivingEntry", voucherId, itemId);
        }

        /// <summary>
        /// 来源退货申请单上商品的申请数量
        /// </summary>
        public virtual double getOrderQty_DeliveryReturnRequest(string voucherId, string itemId)
        {
            // Sums requested quantity over matching return request entries.
            return Get<DeliverySheetDao>().SumEntryQty("DeliveryReturnRequestEntry", voucherId, itemId);
        }
    }
}
