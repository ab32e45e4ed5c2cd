using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Quanerel.Core;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Stock;

namespace MireLio.BLL.Shop
{
    /// <summary>BaseInfoServ: sheet saves and approvals (stocktaking, transfers, deliveries and returns, receiving, enquiries, processing, price adjust, sales tickets, stock adjust, settlements).</summary>
    public partial class BaseInfoServ
    {
        /// <summary>
        /// 导入商品信息 for the price-tag tool: ItemList names the items by id or barcode (a JSON array
        /// of them, or separated by commas or lines); their tag data comes back as a JSON table (UTF-8).
        /// </summary>
        public static Stream ImportItemInfo(string ItemList)
        {
            string[] keys = (ItemList ?? "").Split(new char[] { '[', ']', '"', ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(k => k.Trim()).Where(k => k != "").ToArray();
            Db.ClearParameters();
            for (int i = 0; i < keys.Length; i++)
            {
                Db.AddStrP("Key" + i, keys[i]);
            }
            string inList = keys.Length == 0 ? "null" : string.Join(",", keys.Select((k, i) => "@Key" + i));
            DataTable dt = Db.GetTable(@"select a.Id as ItemId,a.Barcode,a.Name as ItemName,a.Size,a.UnitId,u.Name as UnitName,a.ProductPlace,a.RetailPrice,a.VipPrice
                from Item a left join Unit u on u.Id=a.UnitId where a.Id in (" + inList + ") or a.Barcode in (" + inList + ") order by a.Id");
            Db.ClearParameters();
            return JsonStream(dt);
        }

        /// <summary>
        /// 客户结算 of a sales ticket the POS saved, as SalesTicketController.SaveApproveSettle makes one:
        /// a CS sheet (CustSettleId, else a new number) of the ticket's Amount, one line taking the
        /// ticket's open account (CustSheetStatus), the POS's payments under the settle sheet, then
        /// approved with Ac_Pr_Approve_CustSettle; one transaction.
        /// </summary>
        public static bool InsertCustSettle(SalesTicket salesTicket, List<ElleRio.Sheet.RetailPayEntity> listPay, ZFBRetailEntryEntity evtatixInfo)
        {
            Dictionary<string, object> head = SheetRow("Id", salesTicket.CustSettleId, "CustomerId", salesTicket.CustomerId, "BranchId", salesTicket.BranchId,
                "PayWay", salesTicket.PayWay, "SheetAmt", salesTicket.Amount, "SheetPayAmt", salesTicket.Amount, "OperId", salesTicket.OperId,
                "OperBranchId", salesTicket.OperBranchId, "OperDate", DateTime.Now);
            return SaveAndApproveSheet("CustSettle", "CS", head, "Id,Type,CustomerId,BranchId,PayWay,SheetAmt,SheetPayAmt,OperId,OperBranchId,OperDate",
                null, null, "Ac_Pr_Approve_CustSettle", false, id =>
                {
                    Db.ClearParameters();
                    Db.AddStrP("SheetId", id);
                    Db.AddStrP("VoucherId", salesTicket.Id);
                    Db.AddFloatP("PayAmt", salesTicket.Amount);
                    Db.Exec(@"insert into CustSettleEntry(SheetId,Sequence,RPFlag,VoucherId,SheetAmt,PaidAmt,PayAmt,SmallAmt,PayDate,Discount,BranchId)
                        select @SheetId,1,RPFlag,SheetId,SheetAmt,PaidAmt,@PayAmt,0,getdate(),0,BranchId from CustSheetStatus where SheetId=@VoucherId", 30);
                    InsertSheetPays(id, listPay, evtatixInfo);
                }) != null;
        }

        /// <summary>
        /// 报溢验收确认: the items taken in at the POS storage (the branch when none) as an approved
        /// inbound stock adjust (OO, IOFlag 1), one line per item and quantity, posted by
        /// St_Pr_Approve_StockAdjust as StockAdjustBiz.Approve does.
        /// </summary>
        public static bool ItemReceive(string BranchId, string POSStorageId, string OperId, Dictionary<string, double> dic)
        {
            Dictionary<string, object> head = SheetRow("BranchId", string.IsNullOrEmpty(POSStorageId) ? BranchId : POSStorageId, "IOFlag", "1",
                "OperId", OperId, "OperDate", DateTime.Now, "OperBranchId", BranchId, "Memo", "报溢验收确认");
            return SaveAndApproveSheet("StockAdjust", "OO", head, StockAdjustHead, dic.Select(p => SheetRow("ItemId", p.Key, "ActualQty", p.Value)),
                "ItemId,ActualQty", "St_Pr_Approve_StockAdjust") != null;
        }

        /// <summary>
        /// 简易盘点单 (PQ), posted by St_Pr_Approve_BriefStockingBatch as BriefStocktakingBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveBriefStockTaking(BriefStockTaking briefStockTaking, List<SheetDetail> itemAndItemQty)
        {
            return SaveAndApproveSheet("BriefStocktaking", "PQ", SheetFields(briefStockTaking), "Id,Type,BranchId,OperId,OperDate,OperBranchId,Memo,StageId,VoucherId,IsPosCreate",
                itemAndItemQty, "ItemId,ItemName,Barcode,UnitId,UnitFactor,StocktakingQty=ItemQty,ActualQty,PieceQty,Memo", "St_Pr_Approve_BriefStockingBatch") != null;
        }

        /// <summary>
        /// 散装商品盘点单 (SZ) with its Details, posted by St_Pr_Approve_BulkItemStocktaking as BulkItemStocktakingBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveBulkItemStocktaking(BulkItemStocktakingEntity bulkItemSheet)
        {
            return SaveAndApproveSheet("BulkItemStocktaking", "SZ", SheetFields(bulkItemSheet), "Id,Type,BranchId,OperId,OperDate,OperBranchId,Memo,StageId,PrintCount",
                bulkItemSheet.Details, "ItemId,UnitId,UnitFactor,StocktakingQty,ActualQty,LastQty,InQty,InAmt,OutQty,OutAmt,SaleQty,CostPrice,RetailPrice,Memo,TaxRate",
                "St_Pr_Approve_BulkItemStocktaking") != null;
        }

        /// <summary>
        /// 清货盘点单 (CQ), posted by St_Pr_Approve_ClearOutStocktaking as ClearOutStocktakingBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveClearOutStockTaking(ClearOutStockTaking clearOutStockTaking, List<SheetDetail> itemAndItemQty)
        {
            return SaveAndApproveSheet("ClearOutStocktaking", "CQ", SheetFields(clearOutStockTaking), "Id,Type,BranchId,OperId,OperDate,OperBranchId,Memo,StageId,ClearOutZeroFlag",
                itemAndItemQty, "ItemId,UnitId,UnitFactor,StocktakingQty=ItemQty,ActualQty,Memo", "St_Pr_Approve_ClearOutStocktaking") != null;
        }

        /// <summary>
        /// 配送收货单 (DI), posted by Dm_Pr_Approve_DeliveryReceiving as DeliveryReceivingBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveDeliveryReceiving(DeliveryReceiving deliveryReceiving, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            return SaveAndApproveSheet("DeliveryReceiving", "DI", SheetFields(deliveryReceiving), DeliveryReceivingHead, sheetDetailList,
                "ItemId,Barcode,ItemName,UnitId,ReceiveQty=ItemQty,UnitFactor,ActualQty,PieceQty,ActualPrice,RetailPrice,SubAmt,IndustryAmt,Memo",
                "Dm_Pr_Approve_DeliveryReceiving") != null;
        }

        /// <summary>
        /// 配送退货单 (DR), posted by Dm_Pr_Approve_DeliveryReturning as DeliveryReturningBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveDeliveryReturning(DeliveryReturning deliveryReturning, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            return SaveAndApproveSheet("DeliveryReturning", "DR", SheetFields(deliveryReturning),
                "Id,Type,IOFlag,DCBranchId,BranchId,VoucherId,Amount,ReasonId,OperId,OperDate,OperBranchId,Memo,StageId,DeliveryState,IsPosCreate", sheetDetailList,
                "ItemId,Barcode,ItemName,UnitId,ReturnQty=ItemQty,UnitFactor,ActualQty,PieceQty,ActualPrice,SubAmt,IndustryAmt,Memo,RetailPrice,RetailSubAmt",
                "Dm_Pr_Approve_DeliveryReturning") != null;
        }

        /// <summary>
        /// 配送退货申请单 (DQ): approved and in effect (EffectFlag), as DeliveryReturnRequestBiz.Approve; no stock is posted.
        /// </summary>
        public static bool SaveAndApproveDeliveryReturnRequest(DeliveryReturnRequest deliveryReturnRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            return SaveAndApproveSheet("DeliveryReturnRequest", "DQ", SheetFields(deliveryReturnRequest),
                "Id,VoucherId,Type,BranchId,DCBranchId,ValidityDate,ReasonId,Amount,OperId,OperDate,OperBranchId,Memo,StageId,DocumentSummaryId,IsPosCreate", sheetDetailList,
                "ItemId,Barcode,UnitId,ReturnQty=ItemQty,UnitFactor,ActualQty,ActualPrice,SubAmt,Memo,RetailPrice", null, true) != null;
        }

        /// <summary>
        /// 要货单 (YH) with the POS's payments for it (RetailPay, ZFBRetailEntry), approved and in effect,
        /// then Dm_Pr_Approve_EnquiryRequest, as EnquiryRequestBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveEnquiryRequest(EnquiryRequest enquiryRequest, List<SheetDetail> itemAndItemQty, List<RetailPayEntity> listPay, ZFBRetailEntryEntity evtatixInfo)
        {
            return SaveAndApproveSheet("EnquiryRequest", "YH", SheetFields(enquiryRequest),
                "Id,Type,BranchId,DCBranchId,ValidityDate,SalesMan,Amount,OrderAmount,ReceiveStatus,OperId,OperDate,OperBranchId,Memo,StageId,IsPosCreate", itemAndItemQty,
                EnquiryLine, "Dm_Pr_Approve_EnquiryRequest", true, id => InsertSheetPays(id, listPay, evtatixInfo)) != null;
        }

        /// <summary>
        /// 售价调整单 (PA): each item's prices as the new prices of its line; Bi_Pr_Approve_PriceAdjust
        /// applies those the header's PriceType names, as PriceAdjustBiz.Approve does.
        /// </summary>
        public static bool SaveAndApprovePriceAdjust(PriceAdjust priceAdjust, List<ElleRio.BaseInfo.ItemBranchEntity> itemBranchEntityList)
        {
            return SaveAndApproveSheet("PriceAdjust", "PA", SheetFields(priceAdjust),
                "Id,Type,PriceType,PriceFlag,BranchId,SupplierId,EffectiveWay,EffectiveDate,OperId,OperDate,OperBranchId,Memo,StageId,IsPosCreate", itemBranchEntityList,
                "ItemId,Barcode,NewPurchasePrice=PurchasePrice,NewSalesPrice=SalesPrice,NewRetailPrice=RetailPrice,NewVipPrice=VipPrice,NewDeliveryPrice=DeliveryPrice"
                + ",NewVipPrice2=VipPrice2,NewVipPrice3=VipPrice3,NewVipPrice4=VipPrice4,NewVipPrice5=VipPrice5,NewMinRetailPrice=MinRetailPrice",
                "Bi_Pr_Approve_PriceAdjust") != null;
        }

        /// <summary>
        /// 加工单 (JG) with its Details, posted by St_Pr_Approve_Processing as ProcessingBiz.Approve does: the sheet's id ("" when it was approved before).
        /// </summary>
        public static string SaveAndApproveProcessing(ElleRio.Sheet.ProcessingEntity Pro)
        {
            return SaveAndApproveSheet("Processing", "JG", SheetFields(Pro), "Id,Type,BranchId,BOMId,OperId,OperDate,Memo", Pro.Details,
                "ItemId,ProcessingQty,RetailPrice,Flag", "St_Pr_Approve_Processing") ?? "";
        }

        /// <summary>
        /// 销售单 (SI), posted by Sm_Pr_Approve_SalesTicket as SalesTicketBiz.Approve does; the ticket comes back with its id.
        /// </summary>
        public static bool SaveAndApproveSalesTicket(ref SalesTicket salesTicket, List<SheetDetail> sheetDetailList)
        {
            string id = SaveAndApproveSheet("SalesTicket", "SI", SheetFields(salesTicket),
                "Id,Type,PrintCount,BranchId,CustomerId,SalesMan,VoucherId,Amount,DepositAmt,TaxAmt,PayDate,PayWay,OperId,OperDate,OperBranchId,Memo,StageId"
                + ",Address,LogisticsId,RedState,RedSheetId,UnpaidAccount,DocumentSummaryId,IsPosCreate", sheetDetailList,
                "ItemId,Barcode,ItemName,UnitId,UnitFactor,SalesQty=ItemQty,ActualQty,PieceQty,ActualPrice,SubAmt,IndustryAmt,Memo,RetailPrice,CRetailSubAmt=RetailSubAmt",
                "Sm_Pr_Approve_SalesTicket");
            salesTicket.Id = id ?? salesTicket.Id;
            return id != null;
        }

        /// <summary>
        /// 库存调整单 (OO), posted by St_Pr_Approve_StockAdjust as StockAdjustBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveStockAdjust(StockAdjust stockAdjust, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            return SaveAndApproveSheet("StockAdjust", "OO", SheetFields(stockAdjust), StockAdjustHead, sheetDetailList,
                "ItemId,ActualQty,PieceQty,ActualPrice,SubAmt,RetailPrice,RetailAmt=RetailSubAmt,Memo", "St_Pr_Approve_StockAdjust") != null;
        }

        /// <summary>
        /// 盘点录入单 (PD) of a stocktaking batch: approved only, as StocktakingBiz.Approve does; its
        /// differences are posted when the batch is approved.
        /// </summary>
        public static bool SaveAndApproveStockTaking(StockTaking stockTaking, List<SheetDetail> itemAndItemQty)
        {
            return SaveAndApproveSheet("Stocktaking", "PD", SheetFields(stockTaking),
                "Id,Type,BatchId,BranchId,RepetFlag=ReptFlag,OperId,OperDate,OperBranchId,Memo,StageId,VoucherId=PreTackingId,LockTime,IsPosCreate", itemAndItemQty,
                "ItemId,ItemName,Barcode,UnitId,UnitFactor,StocktakingQty=ItemQty,ActualQty,PieceQty,RetailPrice,Memo", null) != null;
        }

        /// <summary>
        /// 供应商验收单 (PI), posted by Pm_Pr_Approve_ReceivingNote as ReceivingNoteBiz.Approve does;
        /// itemIds are the sheet's items (',') whose stock the POS then reads again. The lines carry
        /// their prices as the POS worked them out, so PurchasePriceFlag is not stored.
        /// </summary>
        public static bool SaveAndApproveSupplierDeliveryReceiving(ReceivingNote receivingNote, List<ElleRio.Sheet.SheetDetail> sheetDetailList, string PurchasePriceFlag, out string itemIds)
        {
            bool saved = SaveAndApproveSheet("ReceivingNote", "PI", SheetFields(receivingNote), SupplierSheetHead, sheetDetailList,
                "ItemId,Barcode,ItemName,UnitId,UnitFactor,ReceiveQty=ItemQty,ActualQty,PieceQty,ActualPrice,SubAmt,IndustryAmt,Memo,CRetailPrice=RetailPrice,CRetailSubAmt=RetailSubAmt",
                "Pm_Pr_Approve_ReceivingNote") != null;
            itemIds = SheetItemIds(saved, sheetDetailList);
            return saved;
        }

        /// <summary>
        /// 供应商退货单 (RO), posted by Pm_Pr_Approve_Returning as ReturningBiz.Approve does; itemIds as for receiving.
        /// </summary>
        public static bool SaveAndApproveSupplierDeliveryReturning(Returning returning, List<ElleRio.Sheet.SheetDetail> sheetDetailList, out string itemIds)
        {
            bool saved = SaveAndApproveSheet("Returning", "RO", SheetFields(returning), SupplierSheetHead + ",ReasonId", sheetDetailList,
                "ItemId,Barcode,ItemName,UnitId,UnitFactor,ReturnQty=ItemQty,ActualQty,PieceQty,ActualPrice,SubAmt,IndustryAmt,Memo,CRetailSubAmt=RetailSubAmt",
                "Pm_Pr_Approve_Returning") != null;
            itemIds = SheetItemIds(saved, sheetDetailList);
            return saved;
        }

        /// <summary>
        /// 调入单 (TR), posted by Dm_Pr_Approve_TransferIn as TransferInBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveTransferIn(TransferIn transferIn, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            return SaveAndApproveSheet("TransferIn", "TR", SheetFields(transferIn), TransferHead, sheetDetailList,
                string.Format(TransferLine, "TransferInQty"), "Dm_Pr_Approve_TransferIn") != null;
        }

        /// <summary>
        /// 调出单 (TB), posted by Dm_Pr_Approve_TransferOut as TransferOutBiz.Approve does.
        /// </summary>
        public static bool SaveAndApproveTransferOut(TransferOut transferOut, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            return SaveAndApproveSheet("TransferOut", "TB", SheetFields(transferOut), TransferHead, sheetDetailList,
                string.Format(TransferLine, "TransferOutQty"), "Dm_Pr_Approve_TransferOut") != null;
        }

        /// <summary>
        /// 调拨申请单 (TA): approved and in effect (EffectFlag), as TransferRequestBiz.Approve; no stock is posted.
        /// </summary>
        public static bool SaveAndApproveTransferRequest(TransferRequest transferRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList)
        {
            return SaveAndApproveSheet("TransferRequest", "TA", SheetFields(transferRequest),
                "Id,Type,BranchId,DestBranchId,Amount,ValidityDate,OperId,OperDate,OperBranchId,Memo,StageId,DocumentSummaryId,IsPosCreate", sheetDetailList,
                "ItemId,Barcode,ItemName,UnitId,TransferQty=ItemQty,UnitFactor,ActualQty,ActualPrice,SubAmt,Memo,RetailPrice", null, true) != null;
        }

        /// <summary>
        /// 手机收货: the delivery VoucherId received at its branch as an approved delivery receiving
        /// (DI, Dm_Pr_Approve_DeliveryReceiving); itemList holds "ItemId,Qty" each, a line takes the
        /// delivery line's barcode, unit and prices. False when the delivery is not there or a step
        /// fails (rolled back).
        /// </summary>
        public static bool SaveDeliveryReceiving(List<string> itemList, string operId, string VoucherId)
        {
            try
            {
                Db.ClearParameters();
                Db.AddStrP("VoucherId", VoucherId);
                DataRow delivery = Db.GetRow("select BranchId,DCBranchId from Delivery where Id=@VoucherId");
                if (delivery == null)
                {
                    Db.ClearParameters();
                    return false;
                }
                List<Dictionary<string, object>> lines = MobileSheetLines(itemList,
                    "select top 1 Barcode,UnitId,UnitFactor,ActualPrice,RetailPrice from DeliveryEntry where SheetId=@VoucherId and ItemId=@ItemId order by Sequence");
                string branchId = BaseUtil.VarToStr(delivery["BranchId"]);
                Dictionary<string, object> head = SheetRow("BranchId", branchId, "DCBranchId", delivery["DCBranchId"], "VoucherId", VoucherId,
                    "Amount", lines.Sum(l => (double)l["SubAmt"]), "OperId", operId, "OperDate", DateTime.Now, "OperBranchId", branchId);
                return SaveAndApproveSheet("DeliveryReceiving", "DI", head, DeliveryReceivingHead, lines,
                    "ItemId,Barcode,UnitId,ReceiveQty=ItemQty,UnitFactor,ActualQty,ActualPrice,SubAmt,RetailPrice", "Dm_Pr_Approve_DeliveryReceiving") != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 手机要货: an enquiry request (YH) of the operator's branch to its delivery centre
        /// (Branch.DeliveryBranchId), saved for approval in the back office; itemList holds "ItemId,Qty"
        /// each, a line takes the item's unit and delivery price. key is the new sheet's id, or why it
        /// was not saved (false).
        /// </summary>
        public static bool SaveEnquiryRequest(List<string> itemList, string operId, out string key)
        {
            try
            {
                Db.ClearParameters();
                Db.AddStrP("OperId", operId);
                DataRow branch = Db.GetRow("select o.BranchId,b.DeliveryBranchId from Operator o left join Branch b on b.Id=o.BranchId where o.Id=@OperId");
                Db.ClearParameters();
                List<Dictionary<string, object>> lines = MobileSheetLines(itemList,
                    "select UnitId,1 as UnitFactor,DeliveryPrice as ActualPrice,RetailPrice from Item where Id=@ItemId");
                Dictionary<string, object> head = SheetRow("BranchId", branch?["BranchId"], "DCBranchId", branch?["DeliveryBranchId"],
                    "Amount", lines.Sum(l => (double)l["SubAmt"]), "OperId", operId, "OperDate", DateTime.Now, "OperBranchId", branch?["BranchId"]);
                key = SaveSheet("EnquiryRequest", "YH", head, "Id,Type,BranchId,DCBranchId,Amount,OperId,OperDate,OperBranchId,IsPosCreate", lines, EnquiryLine, null);
                return true;
            }
            catch (Exception ex)
            {
                key = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 新品申请, as NewItemApplyBiz.Insert keeps it: refused (errMsg) when the item id is already an
        /// item; else saved under the next FlowId (NewItemApplyDao.GetFlowId), its barcode the id when
        /// it has none, for approval in the back office.
        /// </summary>
        public static bool SaveNewItemApplyEntity(NewItemApplyEntity newItem, ref string errMsg)
        {
            Db.ClearParameters();
            Db.AddStrP("Id", newItem.Id);
            if (Db.GetRow("select Id from Item where Id=@Id") != null)
            {
                Db.ClearParameters();
                errMsg = "商品编码[" + newItem.Id + "]已经存在,不允许重复。";
                return false;
            }
            Db.ClearParameters();
            newItem.FlowId = BaseUtil.VarToStr(Db.GetScalar("select isnull(max(cast(FlowId as bigint)),0)+1 from NewItemApply where isnumeric(FlowId)=1 and charindex('.',FlowId)=0"));
            newItem.Barcode = BaseUtil.IsEmpty(newItem.Barcode) ? newItem.Id : newItem.Barcode;
            InsertSheetRow("NewItemApply", "FlowId,Id,Barcode,SellWay,Name,MnemonicCode,SubName,Size,ProductPlace,UnitId,PurchaseUnit,PurchaseUnitFactor,SalesUnit"
                + ",SalesUnitFactor,DeliveryUnit,DeliveryUnitFactor,ItemClsId,ItemBrandId,SupplierId,StockFlag,ItemStatus,PurchasePrice,SalesPrice,RetailPrice"
                + ",MinRetailPrice,DeliveryPrice,VipPrice,VipPrice2,VipPrice3,VipPrice4,VipPrice5,PurchaseTaxRate,SalesTaxRate,ShelfLife,DisPreDays"
                + ",BranchPriceAdjustFlag,POSDiscountFlag,POSBargainingFlag,POSPresentFlag,POSSwapFlag,POSSwapDays,PoolRate,IntegralFlag,IntegralScore"
                + ",AssistantCommissionFlag,AssistantCommissionRate,AssistantCommissionAmt,OperId,OperDate,ThirdPartyID,PickUpType,ServesItemFlag"
                + ",ValuationFlag,RetailSetPriceFlag,GradeItemFlag,Memo,DisplayObsoleteFlag", SheetFields(newItem));
            return true;
        }

        private const string StockAdjustHead = "Id,Type,BranchId,IOFlag,Reason,IOReason,Amount,OperId,OperDate,OperBranchId,Memo,StageId,IsPosCreate";
        private const string DeliveryReceivingHead = "Id,Type,BranchId,DCBranchId,VoucherId,Amount,OperId,OperDate,OperBranchId,Memo,StageId,IsPosCreate";
        private const string SupplierSheetHead = "Id,Type,BranchId,VoucherId,SupplierId,Amount,SaleWay,TaxAmt,PayDate,SalesMan,OperId,OperDate,OperBranchId,ReconciliationFlag,Memo,StageId,IsPosCreate";
        private const string TransferHead = "Id,Type,IOFlag,BranchId,DestBranchId,VoucherId,Amount,OperId,OperDate,OperBranchId,Memo,StageId,IsPosCreate";
        private const string TransferLine = "ItemId,Barcode,ItemName,UnitId,{0}=ItemQty,UnitFactor,ActualQty,PieceQty,ActualPrice,SubAmt,IndustryAmt,Memo,RetailPrice";
        private const string EnquiryLine = "ItemId,UnitId,EnquiryQty=ItemQty,UnitFactor,ActualQty,PieceQty,ActualPrice,SubAmt,Memo,RetailPrice";

        /// <summary>
        /// The SaveAndApprove of every sheet: saved (SaveSheet) with what more adds in its transaction,
        /// then approved as the web app's Approve of the sheet: ApproveFlag, ApproveOper (the header's,
        /// else its OperId) and ApproveDate set once (Session.Approve: none set means another approved
        /// it first, which throws), EffectFlag where approval puts the sheet in effect, then the
        /// sheet's procedure with @SheetId. The sheet's id, null when it was approved before.
        /// </summary>
        private static string SaveAndApproveSheet(string table, string type, Dictionary<string, object> head, string headColumns, IEnumerable lines, string lineColumns,
            string proc, bool effect = false, Action<string> more = null)
        {
            string oper = BaseUtil.VarToStr(SheetValue(head, "ApproveOper"));
            oper = oper == "" ? BaseUtil.VarToStr(SheetValue(head, "OperId")) : oper;
            return SaveSheet(table, type, head, headColumns, lines, lineColumns, id =>
            {
                if (more != null)
                {
                    more(id);
                }
                Db.ClearParameters();
                Db.AddStrP("ApproveOper", oper);
                Db.AddStrP("Id", id);
                if (Db.Exec("update " + table + " set ApproveFlag=1,ApproveOper=@ApproveOper,ApproveDate=getDate() where Id=@Id and IsNull(ApproveFlag,0)<>1", 30) == 0)
                {
                    throw new Exception("本单据已经被他人审核,请勿再执行此操作！");
                }
                if (effect)
                {
                    Db.Exec("update " + table + " set EffectFlag=1 where Id=@Id", 30);
                }
                Db.ClearParameters();
                if (proc != null)
                {
                    Db.AddStrP("SheetId", id);
                    Db.ExecByOracle(proc);
                    Db.ClearParameters();
                }
            });
        }

        /// <summary>
        /// Saves a sheet the POS sends: its id (when it has none, a new number of type for its branch),
        /// Type (type when none) and IsPosCreate ("1" when none). One approved before is refused (null);
        /// one saved before but not approved is replaced. Header and lines (numbered from 1 in the
        /// order given) go into table and table + "Entry" in one transaction with what then adds; a
        /// failing step rolls it all back and is thrown. Each column ("Column" or "Column=Field") takes
        /// the header's or line's field of that name.
        /// </summary>
        private static string SaveSheet(string table, string type, Dictionary<string, object> head, string headColumns, IEnumerable lines, string lineColumns, Action<string> then)
        {
            string id = BaseUtil.VarToStr(SheetValue(head, "Id"));
            if (id == "")
            {
                GetSheetNo(type, BaseUtil.VarToStr(SheetValue(head, "BranchId")), out id);
            }
            head["Id"] = id;
            head["Type"] = BaseUtil.IsEmpty(SheetValue(head, "Type")) ? type : head["Type"];
            head["IsPosCreate"] = BaseUtil.IsEmpty(SheetValue(head, "IsPosCreate")) ? "1" : head["IsPosCreate"];
            Db.ClearParameters();
            Db.AddStrP("Id", id);
            DataRow saved = Db.GetRow("select ApproveFlag from " + table + " where Id=@Id");
            Db.ClearParameters();
            if (saved != null && BaseUtil.VarToBool(saved["ApproveFlag"]))
            {
                return null;
            }
            try
            {
                Db.BeginTrans();
                if (saved != null)
                {
                    Db.AddStrP("Id", id);
                    Db.Exec("delete from " + table + "Entry where SheetId=@Id", 30);
                    Db.Exec("delete from " + table + " where Id=@Id", 30);
                }
                InsertSheetRow(table, headColumns, head);
                int sequence = 1;
                foreach (object line in lines ?? new object[0])
                {
                    Dictionary<string, object> row = SheetFields(line);
                    row["SheetId"] = id;
                    row["Sequence"] = sequence++;
                    InsertSheetRow(table + "Entry", "SheetId,Sequence," + lineColumns, row);
                }
                if (then != null)
                {
                    then(id);
                }
                Db.CommitTrans();
            }
            catch (Exception)
            {
                Db.RollBackTrans();
                throw;
            }
            Db.ClearParameters();
            return id;
        }

        /// <summary>
        /// One row into table: each column ("Column" or "Column=Field") takes the row's field as a
        /// parameter named after the column; a number, date or flag goes as such, empty text as null.
        /// </summary>
        private static void InsertSheetRow(string table, string columns, Dictionary<string, object> row)
        {
            Db.ClearParameters();
            List<string> names = new List<string>();
            foreach (string column in columns.Split(','))
            {
                string[] pair = column.Split('=');
                object value = SheetValue(row, pair[pair.Length - 1]);
                names.Add(pair[0]);
                if (value is double)
                    Db.AddFloatP(pair[0], (double)value);
                else if (value is int)
                    Db.AddIntP(pair[0], (int)value);
                else if (value is DateTime && (DateTime)value != DateTime.MinValue)
                    Db.AddDateP(pair[0], (DateTime)value);
                else if (value is bool)
                    Db.AddStrP(pair[0], (bool)value ? "1" : "0");
                else
                    Db.AddStrP(pair[0], BaseUtil.IsEmpty(value) || value is DateTime ? null : value);
            }
            Db.Exec("insert into " + table + "([" + string.Join("],[", names) + "]) values(@" + string.Join(",@", names) + ")", 30);
            Db.ClearParameters();
        }

        /// <summary>
        /// The POS's payments of a sheet (RetailPay, numbered from 1) and its scan payment
        /// (ZFBRetailEntry), under sheetId.
        /// </summary>
        private static void InsertSheetPays(string sheetId, List<RetailPayEntity> listPay, ZFBRetailEntryEntity evtatixInfo)
        {
            int sequence = 1;
            foreach (RetailPayEntity pay in listPay ?? new List<RetailPayEntity>())
            {
                Dictionary<string, object> row = SheetFields(pay);
                row["SheetId"] = sheetId;
                row["Sequence"] = sequence++;
                InsertSheetRow("RetailPay", "SheetId,Sequence,SellWay,PayWay,CardId,CoinId,ExchangeRate,PayAmt,CardBalance,Memo,PayDate,IntegralRate,DutyTime", row);
            }
            if (evtatixInfo != null)
            {
                Dictionary<string, object> row = SheetFields(evtatixInfo);
                row["SheetId"] = sheetId;
                InsertSheetRow("ZFBRetailEntry", "SheetId,OfflineTradeNo,OnlineTradeNo,TradeNo,BuyerLogonID,PayTime,FundBills,PayType,PayAmt,PayCompletedType", row);
            }
        }

        /// <summary>
        /// The mobile's items ("ItemId,Qty" each) as sheet lines: ItemQty the quantity, the rest from
        /// the row sql reads for @ItemId (UnitFactor 1 and no price when none), with ActualQty and SubAmt
        /// worked out from them. Parameters added before go with each read.
        /// </summary>
        private static List<Dictionary<string, object>> MobileSheetLines(List<string> itemList, string sql)
        {
            List<Dictionary<string, object>> lines = new List<Dictionary<string, object>>();
            foreach (string item in itemList)
            {
                string[] parts = item.Split(',');
                if (parts[0].Trim() == "")
                {
                    continue;
                }
                double qty = parts.Length > 1 ? BaseUtil.VarToFloat(parts[1]) : 0;
                Dictionary<string, object> line = SheetRow("ItemId", parts[0].Trim(), "ItemQty", qty, "UnitFactor", 1.0);
                Db.AddStrP("ItemId", parts[0].Trim());
                DataRow read = Db.GetRow(sql);
                foreach (DataColumn column in read == null ? new DataColumn[0] : read.Table.Columns.Cast<DataColumn>().ToArray())
                {
                    line[column.ColumnName] = read[column];
                }
                line["ActualQty"] = qty * BaseUtil.VarToFloat(line["UnitFactor"]);
                line["SubAmt"] = qty * BaseUtil.VarToFloat(SheetValue(line, "ActualPrice"));
                lines.Add(line);
            }
            Db.ClearParameters();
            return lines;
        }

        /// <summary>The items of a saved sheet joined by ',' ("" when it was not saved).</summary>
        private static string SheetItemIds(bool saved, List<SheetDetail> lines)
        {
            return saved ? string.Join(",", (lines ?? new List<SheetDetail>()).Select(d => d.ItemId).Distinct()) : "";
        }

        /// <summary>A row from its field names and values in turn.</summary>
        private static Dictionary<string, object> SheetRow(params object[] pairs)
        {
            Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < pairs.Length; i += 2)
            {
                row[(string)pairs[i]] = pairs[i + 1];
            }
            return row;
        }

        /// <summary>
        /// An entity's properties by name (a row as it is); a POS sheet line (SheetDetail) adds its
        /// ActualQty (ItemQty × UnitFactor, in the stock unit) and SubAmt (ActualPrice × ItemQty).
        /// </summary>
        private static Dictionary<string, object> SheetFields(object entity)
        {
            Dictionary<string, object> row = entity as Dictionary<string, object>;
            if (row != null)
            {
                return row;
            }
            row = SheetRow();
            foreach (PropertyInfo p in entity.GetType().GetProperties())
            {
                row[p.Name] = p.GetValue(entity, null);
            }
            SheetDetail d = entity as SheetDetail;
            if (d != null)
            {
                row["ActualQty"] = d.ItemQty * d.UnitFactor;
                row["SubAmt"] = d.ActualPrice * d.ItemQty;
            }
            return row;
        }

        private static object SheetValue(Dictionary<string, object> row, string field)
        {
            object value;
            return row.TryGetValue(field, out value) ? value : null;
        }
    }
}
