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
    /// <summary>BaseInfoServ: items, item classes, price tags, pictures.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>PrintPriceTag/PrintPriceTagService.cs:51 in GetPriceTagItemListByParame</summary>
        public static Stream GetBarcodeItemListByParame(string operId, string branchId, string specFlag, string SpecDate) { throw NotInBuild("GetBarcodeItemListByParame"); }

        /// <summary>ShopService/ShopWCFService.6.cs:386 in GetBarcodePrintDataBrServices</summary>
        public static string GetBarcodePrintDataBrServices(string itemIdList, string branchId, string sheetId) { throw NotInBuild("GetBarcodePrintDataBrServices"); }

        /// <summary>ShopService/ShopWCFService.6.cs:237 in GetBulkItemStocktInfo</summary>
        public static List<BulkItemStocktakingEntryEntity> GetBulkItemStocktInfo(string operId, string branchId, List<BulkItemStocktakingEntryEntity> bulkItems, DateTime OperDate, ref List<string> messages) { throw NotInBuild("GetBulkItemStocktInfo"); }

        /// <summary>OnMobine/MobileService.cs:282 in GetClsToItemList</summary>
        public static DataTable GetClsToItemList(string ItemClsId, string operId, string Page) { throw NotInBuild("GetClsToItemList"); }

        /// <summary>ShopService/ShopWCFService.6.cs:165 in GetDownLoadPicture</summary>
        public static DataTable GetDownLoadPicture(List<string> files) { throw NotInBuild("GetDownLoadPicture"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1282 in GetEvtatixFullOrSoldOutByBranchId</summary>
        public static DataTable GetEvtatixFullOrSoldOutByBranchId(string branchId) { throw NotInBuild("GetEvtatixFullOrSoldOutByBranchId"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:156 in GetFreshItemInfo</summary>
        public static DataTable GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode) { throw NotInBuild("GetFreshItemInfo"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:145 in GetFreshItemInfoByType</summary>
        public static DataTable GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode, string Type) { throw NotInBuild("GetFreshItemInfo"); }

        /// <summary>OnMobine/MobileService.cs:214 in GetHotItemList</summary>
        public static DataTable GetHotItemList(string Page, string operId) { throw NotInBuild("GetHotItemList"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:271 in GetItemAttributeList</summary>
        public static Stream GetItemAttributeList(string flag) { throw NotInBuild("GetItemAttributeList"); }

        /// <summary>OnMobine/MobileService.cs:167 in GetItemClsLevels</summary>
        public static string GetItemClsLevels() { throw NotInBuild("GetItemClsLevels"); }

        /// <summary>OnMobine/MobileService.cs:269 in GetItemClsList</summary>
        public static string GetItemClsLevelsSet() { throw NotInBuild("GetItemClsLevelsSet"); }

        /// <summary>OnMobine/MobileService.cs:270 in GetItemClsList</summary>
        public static DataTable GetItemClsList(string ItemClsLevels) { throw NotInBuild("GetItemClsList"); }

        /// <summary>ShopService/ShopWCFService.5.cs:411 in GetItemSalesPrice</summary>
        public static double GetItemSalesPrice(string sheetType, string customerId, string branchId, string itemId, string barCode) { throw NotInBuild("GetItemSalesPrice"); }

        /// <summary>OnMobine/MobileService.cs:202 in GetLatelyItemList</summary>
        public static DataTable GetLatelyItemList(string Year, string operId) { throw NotInBuild("GetLatelyItemList"); }

        /// <summary>ShopService/ShopWCFService.6.cs:536 in GetObnoRioAIItem</summary>
        public static DataTable GetObnoRioAIItem(string branchId) { throw NotInBuild("GetObnoRioAIItem"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:61 in GetPriceTagItemCBS</summary>
        public static Stream GetPriceTagItemCBS(string specFlag) { throw NotInBuild("GetPriceTagItemCBS"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:47 in GetPriceTagItemListByParame</summary>
        public static Stream GetPriceTagItemListALL(string operId, string branchId, string specFlag, string SpecDate) { throw NotInBuild("GetPriceTagItemListALL"); }

        /// <summary>ShopService/ShopWCFService.5.cs:169 in GetReturnReason</summary>
        public static DataTable GetReturnReason(string ReasonStr) { throw NotInBuild("GetReturnReason"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:34 in PriceTagDataType</summary>
        public static Stream PriceTagDataType() { throw NotInBuild("PriceTagDataType"); }

        /// <summary>OnMobine/MobileService.cs:178 in SetItemClsLevels</summary>
        public static void SetItemClsLevels(string Levels) { throw NotInBuild("SetItemClsLevels"); }

        /// <summary>ShopService/ShopWCFService.4.cs:819 in TestPrintPriceTag</summary>
        public static string TestPrintPriceTag(string operId, string BranchId) { throw NotInBuild("TestPrintPriceTag"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1293 in UpdateEvtatixItemStockFlag</summary>
        public static bool UpdateEvtatixItemStockFlag(string branchId, string itemId) { throw NotInBuild("UpdateEvtatixItemStockFlag"); }
    }
}
