using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
        /// <summary>PrintPriceTag/PrintPriceTagService.cs:125 in ImportItemInfo</summary>
        public static Stream ImportItemInfo(string ItemList) { throw NotInBuild("ImportItemInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:390 in InsertCustSettle</summary>
        public static bool InsertCustSettle(SalesTicket salesTicket, List<ElleRio.Sheet.RetailPayEntity> listPay, ZFBRetailEntryEntity evtatixInfo) { throw NotInBuild("InsertCustSettle"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1074 in ItemReceive</summary>
        public static bool ItemReceive(string BranchId, string POSStorageId, string OperId, Dictionary<string, double> dic) { throw NotInBuild("ItemReceive"); }

        /// <summary>ShopService/ShopWCFService.4.cs:956 in SaveAndApproveBriefStockTaking</summary>
        public static bool SaveAndApproveBriefStockTaking(BriefStockTaking briefStockTaking, List<SheetDetail> itemAndItemQty) { throw NotInBuild("SaveAndApproveBriefStockTaking"); }

        /// <summary>ShopService/ShopWCFService.6.cs:255 in SaveAndApproveBulkItemStocktaking</summary>
        public static bool SaveAndApproveBulkItemStocktaking(BulkItemStocktakingEntity bulkItemSheet) { throw NotInBuild("SaveAndApproveBulkItemStocktaking"); }

        /// <summary>ShopService/ShopWCFService.4.cs:976 in SaveAndApproveClearOutStockTaking</summary>
        public static bool SaveAndApproveClearOutStockTaking(ClearOutStockTaking clearOutStockTaking, List<SheetDetail> itemAndItemQty) { throw NotInBuild("SaveAndApproveClearOutStockTaking"); }

        /// <summary>ShopService/ShopWCFService.5.cs:246 in SaveAndApproveDeliveryReceiving</summary>
        public static bool SaveAndApproveDeliveryReceiving(DeliveryReceiving deliveryReceiving, List<ElleRio.Sheet.SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveDeliveryReceiving"); }

        /// <summary>ShopService/ShopWCFService.5.cs:308 in SaveAndApproveDeliveryReturning</summary>
        public static bool SaveAndApproveDeliveryReturning(DeliveryReturning deliveryReturning, List<ElleRio.Sheet.SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveDeliveryReturning"); }

        /// <summary>ShopService/ShopWCFService.5.cs:350 in SaveAndApproveDeliveryReturnRequest</summary>
        public static bool SaveAndApproveDeliveryReturnRequest(DeliveryReturnRequest deliveryReturnRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveDeliveryReturnRequest"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1095 in SaveAndApproveEnquiryRequest</summary>
        public static bool SaveAndApproveEnquiryRequest(EnquiryRequest enquiryRequest, List<SheetDetail> itemAndItemQty, List<RetailPayEntity> listPay, ZFBRetailEntryEntity evtatixInfo) { throw NotInBuild("SaveAndApproveEnquiryRequest"); }

        /// <summary>ShopService/ShopWCFService.5.cs:662 in SaveAndApprovePriceAdjust</summary>
        public static bool SaveAndApprovePriceAdjust(PriceAdjust priceAdjust, List<ElleRio.BaseInfo.ItemBranchEntity> itemBranchEntityList) { throw NotInBuild("SaveAndApprovePriceAdjust"); }

        /// <summary>ShopService/ShopWCFService.5.cs:203 in SaveAndApproveProcessing</summary>
        public static string SaveAndApproveProcessing(ElleRio.Sheet.ProcessingEntity Pro) { throw NotInBuild("SaveAndApproveProcessing"); }

        /// <summary>ShopService/ShopWCFService.5.cs:373 in SaveAndApproveSalesTicket</summary>
        public static bool SaveAndApproveSalesTicket(ref SalesTicket salesTicket, List<SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveSalesTicket"); }

        /// <summary>ShopService/ShopWCFService.5.cs:598 in SaveAndApproveStockAdjust</summary>
        public static bool SaveAndApproveStockAdjust(StockAdjust stockAdjust, List<ElleRio.Sheet.SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveStockAdjust"); }

        /// <summary>ShopService/ShopWCFService.4.cs:936 in SaveAndApproveStockTaking</summary>
        public static bool SaveAndApproveStockTaking(StockTaking stockTaking, List<SheetDetail> itemAndItemQty) { throw NotInBuild("SaveAndApproveStockTaking"); }

        /// <summary>ShopService/ShopWCFService.5.cs:267 in SaveAndApproveSupplierDeliveryReceiving</summary>
        public static bool SaveAndApproveSupplierDeliveryReceiving(ReceivingNote receivingNote, List<ElleRio.Sheet.SheetDetail> sheetDetailList, string PurchasePriceFlag, out string itemIds) { throw NotInBuild("SaveAndApproveSupplierDeliveryReceiving"); }

        /// <summary>ShopService/ShopWCFService.5.cs:286 in SaveAndApproveSupplierDeliveryReturning</summary>
        public static bool SaveAndApproveSupplierDeliveryReturning(Returning returning, List<ElleRio.Sheet.SheetDetail> sheetDetailList, out string itemIds) { throw NotInBuild("SaveAndApproveSupplierDeliveryReturning"); }

        /// <summary>ShopService/ShopWCFService.5.cs:565 in SaveAndApproveTransferIn</summary>
        public static bool SaveAndApproveTransferIn(TransferIn transferIn, List<ElleRio.Sheet.SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveTransferIn"); }

        /// <summary>ShopService/ShopWCFService.5.cs:504 in SaveAndApproveTransferOut</summary>
        public static bool SaveAndApproveTransferOut(TransferOut transferOut, List<ElleRio.Sheet.SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveTransferOut"); }

        /// <summary>ShopService/ShopWCFService.5.cs:331 in SaveAndApproveTransferRequest</summary>
        public static bool SaveAndApproveTransferRequest(TransferRequest transferRequest, List<ElleRio.Sheet.SheetDetail> sheetDetailList) { throw NotInBuild("SaveAndApproveTransferRequest"); }

        /// <summary>OnMobine/MobileService.cs:345 in SaveDeliveryReceiving</summary>
        public static bool SaveDeliveryReceiving(List<string> itemList, string operId, string VoucherId) { throw NotInBuild("SaveDeliveryReceiving"); }

        /// <summary>OnMobine/MobileService.cs:306 in SaveEnquiryRequest</summary>
        public static bool SaveEnquiryRequest(List<string> itemList, string operId, out string key) { throw NotInBuild("SaveEnquiryRequest"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1256 in SaveNewItemApplyEntity</summary>
        public static bool SaveNewItemApplyEntity(NewItemApplyEntity newItem, ref string errMsg) { throw NotInBuild("SaveNewItemApplyEntity"); }
    }
}
