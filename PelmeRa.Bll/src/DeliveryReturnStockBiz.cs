/*
 * Approval of delivery return stock sheets and their creation from a retail return. InsertByRetail
 * splits the retail entries by pick-up type into at most two sheets. Approve later runs the stock
 * procedure only for sheets whose branch differs from their distribution branch.
 */
using System;
using PelmeRa.Model;

using ZalvoRa.Core;
using LanteTec.Dal;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 配退出库单Biz类
    /// </summary>	
    public class DeliveryReturnStockBiz : EntityBiz<DeliveryReturnStockBiz, DeliveryReturnStock>
    {
        [Transaction]
        public virtual void Approve(String sheetNo, bool isApprove, String userNo)
        {
            Session.Approve<DeliveryReturnStock>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);

            DeliveryReturnStock RtkSheet = Session.Load<DeliveryReturnStock>(sheetNo);

            // A sheet whose BranchId equals its DCBranchId, such as the pick-up type 3 sheet built
            // by InsertByRetail, is approved without running the procedure.
            if (RtkSheet.BranchId != RtkSheet.DCBranchId)
            {

                DmPrDeliveryReturnStock proc = new DmPrDeliveryReturnStock();
                proc.SheetId = sheetNo;
                proc.ApproveOper = userNo;
                Session.GetProcDataTable(proc);
            }
        }

        /// <summary>
        /// 根据零售退货单创建配退出库单
        /// </summary>
        /// <param name="rm"></param>
        [Transaction]
        public virtual void InsertByRetail(RetailM rm)
        {
            DeliveryReturnStock tb = null;
            DeliveryReturnStock tm = null;
            // Entries of type 2 go to tb, entries of type 3 go to tm, and all other entries are
            // ignored. Each sheet is created on its first matching entry and gets its own DB sheet
            // number.
            foreach (RetailEntry item in rm.Details)
            {
                 
                if (item.PickUpType == "2"){
                    if (tb == null){
                        tb = new DeliveryReturnStock();
                        tb.Id = MiscBiz.Proxy.GetSheetNo("DB", rm.BranchId);
                        tb.Amount = 0;
                        tb.BranchId = rm.BranchId;
                        // Type 2 sheets take the branch's delivery branch as DCBranchId, while
                        // type 3 sheets use the retail branch itself.
                        tb.DCBranchId = BranchBiz.Proxy.Load(rm.BranchId).DeliveryBranchId;
                        tb.OperBranchId = rm.OperBranchId;
                        // Formatting and then parsing the current time drops the seconds, so the
                        // date is kept to the minute.
                        tb.OperDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                        tb.OperId = rm.OperId;
                        tb.Type = "DB";
                        tb.VoucherId = rm.Id;
                    }
                    DeliveryReturnStockEntry e = new DeliveryReturnStockEntry();
                    e.ActualPrice = item.ActualPrice;
                    e.ItemId = item.ItemId;
                    e.RetailPrice = item.OriginalPrice;
                    // Retail return quantities and amounts are taken as absolute values, so
                    // entries with SubAmt -30 and -20 give a sheet Amount of 50.
                    e.ReturnQty = Math.Abs(item.ActualQty);
                    e.SheetId =  tb.Id;
                    e.SubAmt = Math.Abs(item.SubAmt);
                    e.TaxRate = item.TaxRate;
                    e.UnitId = ItemBiz.Proxy.Load(item.ItemId).UnitId;
                    // Sequence is the entry count before the add, so lines are numbered from 0.
                    e.Sequence = tb.Details.Count;
                    e.PickUpType = item.PickUpType;
                    tb.Details.Add(e);
                    tb.Amount += e.SubAmt;
                }
                if (item.PickUpType == "3")
                {
                    if (tm == null)
                    {
                        tm = new DeliveryReturnStock();
                        tm.Id = MiscBiz.Proxy.GetSheetNo("DB", rm.BranchId);
                        tm.Amount = 0;
                        tm.BranchId = rm.BranchId;
                        tm.DCBranchId = rm.BranchId;
                        tm.OperBranchId = rm.OperBranchId;
                        tm.OperDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                        tm.OperId = rm.OperId;
                        tm.Type = "DB";
                        tm.VoucherId = rm.Id;
                    }
                    DeliveryReturnStockEntry e = new DeliveryReturnStockEntry();
                    e.ActualPrice = item.ActualPrice;
                    e.ItemId = item.ItemId;
                    e.RetailPrice = item.OriginalPrice;
                    e.ReturnQty = Math.Abs(item.ActualQty);
                    e.SheetId = tm.Id;
                    e.SubAmt = Math.Abs(item.SubAmt);
                    e.TaxRate = item.TaxRate;
                    e.UnitId = ItemBiz.Proxy.Load(item.ItemId).UnitId;
                    e.Sequence = tm.Details.Count;
                    e.PickUpType = item.PickUpType;
                    tm.Details.Add(e);
                    tm.Amount += e.SubAmt;
                }
            }
            // A sheet is inserted only if at least one entry built it, so a return with no type 2
            // or type 3 entries inserts nothing.
            if (tb != null)
            {
                DeliveryReturnStockBiz.Proxy.Insert(tb);
            }
            if (tm != null)
            {
                DeliveryReturnStockBiz.Proxy.Insert(tm);
            }
        }
    }
}
