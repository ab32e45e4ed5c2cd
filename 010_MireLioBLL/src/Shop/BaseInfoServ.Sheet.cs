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
    /// <summary>BaseInfoServ: sheet, delivery, receiving, enquiry, batch and settlement look-ups and checks.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>ShopService/ShopWCFService.4.cs:634 in updateOnDeliveryStatus</summary>
        public static int checkOnDelivery(string VoucherId) { throw NotInBuild("checkOnDelivery"); }

        /// <summary>ShopService/ShopWCFService.4.cs:646 in updateOnDeliveryStatus</summary>
        public static int checkOnDeliveryOrderStatus(string Id, string type, bool isNew) { throw NotInBuild("checkOnDeliveryOrderStatus"); }

        /// <summary>PosApi/Controllers/OnlineController.cs:140 in CheckOnReceiving</summary>
        public static bool CheckOnReceiving(string o2oId) { throw NotInBuild("CheckOnReceiving"); }

        /// <summary>ShopService/ShopWCFService.5.cs:685 in DeletePosSheetInfo</summary>
        public static bool DeletePosSheetInfo(string sheetType, string SheetId) { throw NotInBuild("DeletePosSheetInfo"); }

        /// <summary>OnMobine/MobileService.cs:253 in DelSaveItemList</summary>
        public static int DelSaveItemList(string operId, string ItemId) { throw NotInBuild("DelSaveItemList"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1087 in ExistsApproveReceiving</summary>
        public static bool ExistsApproveReceiving(string deliveryId) { throw NotInBuild("ExistsApproveReceiving"); }

        /// <summary>ShopService/ShopWCFService.4.cs:273 in GetCheckAccountFlag</summary>
        public static bool GetAccountFlag(string BranchId, string OperId, string Datetime) { throw NotInBuild("GetAccountFlag"); }

        /// <summary>ShopService/ShopWCFService.5.cs:952 in GetAlliedShopSheetNeedPayAmt</summary>
        public static double GetAlliedShopSheetNeedPayAmt(string banchId, string operId) { throw NotInBuild("GetAlliedShopSheetNeedPayAmt"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1017 in GetAutoReplementList</summary>
        public static DataTable GetAutoReplementList(string BranchId, string Mode, string BeginDate, string EndDate) { throw NotInBuild("GetAutoReplementList"); }

        /// <summary>ShopService/ShopWCFService.4.cs:899 in GetBatchListByParam</summary>
        public static DataTable GetBatchListByParam(string operId, string beginDate, string endDate, string branchId, string sheetType) { throw NotInBuild("GetBatchListByParam"); }

        /// <summary>ShopService/ShopWCFService.4.cs:910 in GetBatchListItemId</summary>
        public static DataTable GetBatchListItemId(string sheetId) { throw NotInBuild("GetBatchListItemId"); }

        /// <summary>ShopService/ShopWCFService.5.cs:149 in GetBOM</summary>
        public static DataTable GetBOM(string Id, string BranchId) { throw NotInBuild("GetBOM"); }

        /// <summary>ShopService/ShopWCFService.5.cs:186 in GetBOMEntry</summary>
        public static DataTable GetBOMEntry(string Id) { throw NotInBuild("GetBOMEntry"); }

        /// <summary>OnMobine/MobileService.cs:323 in GetDelivery</summary>
        public static DataTable GetDelivery(string operId, string Id) { throw NotInBuild("GetDelivery"); }

        /// <summary>ShopService/ShopWCFService.5.cs:964 in GetDeliveryAmtByList</summary>
        public static double GetDeliveryAmtByList(string BranchId, string DestBranchId, List<SheetDetail> sheetDetailList, string SheetType) { throw NotInBuild("GetDeliveryAmtByList"); }

        /// <summary>OnMobine/MobileService.cs:334 in GetDeliveryEntry</summary>
        public static DataTable GetDeliveryEntry(string operId, string Id) { throw NotInBuild("GetDeliveryEntry"); }

        /// <summary>OnMobine/MobileService.cs:80 in LoginIn</summary>
        public static string GetDeliverySetting() { throw NotInBuild("GetDeliverySetting"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1172 in GetEnquiryRequestRecord</summary>
        public static bool GetEnquiryRequestRecord(Dictionary<string, string> searchParam) { throw NotInBuild("GetEnquiryRequestRecord"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1075 in GetEnquiryTemplate</summary>
        public static DataTable GetEnquiryTemplate(string TemplateId, string TemplateName) { throw NotInBuild("GetEnquiryTemplate"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:141 in GetFreshItemInfoByType</summary>
        public static DataTable GetFreshItemInfoBySheet(string BarCode, string BranchId) { throw NotInBuild("GetFreshItemInfoBySheet"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:283 in GetllBalanceDate</summary>
        public static Stream GetllBalanceDate(string ls_now, string ls_LastBalanceDatetime, string BranchNo) { throw NotInBuild("GetllBalanceDate"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:274 in GetOverAlllimitFlag</summary>
        public static bool GetOverAlllimitFlag(string LastDateTime) { throw NotInBuild("GetOverAlllimitFlag"); }

        /// <summary>ShopService/ShopWCFService.3.cs:248 in GetPosBranchAndDeliveryStock</summary>
        public static double GetPosBranchAndDeliveryStock(String ItemId, String BranchId, ref double DeliveryQty) { throw NotInBuild("GetPosBranchAndDeliveryStock"); }

        /// <summary>ShopService/ShopWCFService.5.cs:127 in GetPurchaseOrderStatus</summary>
        public static string GetPurchaseOrderStatus(string Id) { throw NotInBuild("GetPurchaseOrderStatus"); }

        /// <summary>OnMobine/MobileService.cs:293 in GetRequestItemList</summary>
        public static DataTable GetRequestItemList(string ItemId, string Page, string operId) { throw NotInBuild("GetRequestItemList"); }

        /// <summary>ShopService/ShopWCFService.6.cs:214 in GetRetailSheetNo</summary>
        public static DataSet GetRetailSheetNo(string leftsheetNo, DateTime operDate) { throw NotInBuild("GetRetailSheetNo"); }

        /// <summary>OnMobine/MobileService.cs:242 in GetSaveItemList</summary>
        public static DataTable GetSaveItemList(string operId) { throw NotInBuild("GetSaveItemList"); }

        /// <summary>ShopService/ShopWCFService.5.cs:974 in GetSumAliedShopAdvReceiptAmt</summary>
        public static double GetSumAliedShopAdvReceiptAmt(string BranchId, string DCBranchId) { throw NotInBuild("GetSumAliedShopAdvReceiptAmt"); }

        /// <summary>ShopService/ShopWCFService.6.cs:366 in HasMuApproveOneLever</summary>
        public static bool HasMuApproveOneLever(string branchId, string sheetType, string approveOper, ref string errorMsg) { throw NotInBuild("HasMuApproveOneLever"); }

        /// <summary>ShopService/ShopWCFService.5.cs:890 in IsCredit</summary>
        public static bool IsCredit(string vipId, string operId) { throw NotInBuild("IsCredit"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1133 in IsEffectiveBatch</summary>
        public static bool IsEffectiveBatch(string batchId) { throw NotInBuild("IsEffectiveBatch"); }

        /// <summary>ShopService/ShopWCFService.5.cs:849 in IsExistRetailId</summary>
        public static string IsExistRetailId(string sheetId, double Amount, string VipId) { throw NotInBuild("IsExistRetailId"); }

        /// <summary>OnMobine/MobileService.cs:225 in SetSaveItemList</summary>
        public static int SetSaveItemList(string operId, string ItemId) { throw NotInBuild("SetSaveItemList"); }

        /// <summary>ShopService/ShopWCFService.4.cs:659 in updateOnDeliveryStatus</summary>
        public static string updateOnDeliveryStatus(RetailEntity Retail, ref string outPrintRetailId, bool isSendMsg, string SendMsg, bool isNew) { throw NotInBuild("updateOnDeliveryStatus"); }

        /// <summary>ShopService/ShopWCFService.4.cs:512 in ValiteItemMaxEnquiryQty</summary>
        public static bool ValiteItemMaxEnquiryQty(EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, out string ErroMsg) { throw NotInBuild("ValiteItemMaxEnquiryQty"); }

        /// <summary>ShopService/ShopWCFService.5.cs:940 in WcfIsExistsNoUseSheet</summary>
        public static bool WcfIsExistsNoUseSheet(string BranchId) { throw NotInBuild("WcfIsExistsNoUseSheet"); }
    }
}
