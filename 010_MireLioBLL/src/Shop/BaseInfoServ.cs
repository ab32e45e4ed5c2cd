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
    /// <summary>
    /// 门店基础资料与单据数据 (the shop's data methods behind ShopWCFService and the other services of
    /// MireLio.Realize). The class is not in the tree; its members are those the callers use, in
    /// the forms they call them. The few whose work follows from their callers and from the same
    /// queries elsewhere in the tree run here; the others throw NotSupportedException naming the
    /// member, because their queries and stored procedures are not in the tree.
    /// </summary>
    public class BaseInfoServ : BaseServ
    {
        /// <summary>ShopService/ShopWCFService.4.cs:188 in AddMacAddReq</summary>
        public static string AddMacAddReq(string macAddr, string operId, string branchId, string branchName) { throw NotInBuild("AddMacAddReq"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:510 in ChangeOperPwd</summary>
        public static bool ChangeOperPwd(string OperId, string newPW) { throw NotInBuild("ChangeOperPwd"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:230 in ChangeVipCard</summary>
        public static int ChangeVipCard(string NewVipId, string OldVipId, string DispenseBranch, string OperId, string Poundage, string DutyTime) { throw NotInBuild("ChangeVipCard"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:564 in ChangeVipCardByBak</summary>
        public static int ChangeVipCardByBak(string NewVipId, string OldVipId, string Integral, string DispenseBranch, string OperId, string BalanceAmt, string Num1) { throw NotInBuild("ChangeVipCardByBak"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:489 in ChangeVipPwd</summary>
        public static bool ChangeVipPwd(string vipId, string newPW) { throw NotInBuild("ChangeVipPwd"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1187 in CheckBranchItemIdByZC</summary>
        public static bool CheckBranchItemIdByZC(Dictionary<string, string> searchParam) { throw NotInBuild("CheckBranchItemIdByZC"); }

        /// <summary>ShopService/ShopWCFService.4.cs:634 in updateOnDeliveryStatus</summary>
        public static int checkOnDelivery(string VoucherId) { throw NotInBuild("checkOnDelivery"); }

        /// <summary>ShopService/ShopWCFService.4.cs:646 in updateOnDeliveryStatus</summary>
        public static int checkOnDeliveryOrderStatus(string Id, string type, bool isNew) { throw NotInBuild("checkOnDeliveryOrderStatus"); }

        /// <summary>
        /// 连接测试: one round trip to the database
        /// </summary>
        public static void ConnectionTest()
        {
            Db.GetScalar("select 1");
        }

        /// <summary>ShopService/ShopWCFService.4.cs:876 in CutoverVipInfo</summary>
        public static string CutoverVipInfo(string key) { throw NotInBuild("CutoverVipInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:685 in DeletePosSheetInfo</summary>
        public static bool DeletePosSheetInfo(string sheetType, string SheetId) { throw NotInBuild("DeletePosSheetInfo"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:402 in DeleteVipPhotoInfo</summary>
        public static bool DeleteVipPhotoInfo(string VipId) { throw NotInBuild("DeleteVipPhotoInfo"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:249 in DeLost</summary>
        public static bool DeLost(string vipId, string OperId, string BranchId, string Reason) { throw NotInBuild("DeLost"); }

        /// <summary>OnMobine/MobileService.cs:253 in DelSaveItemList</summary>
        public static int DelSaveItemList(string operId, string ItemId) { throw NotInBuild("DelSaveItemList"); }

        /// <summary>Finance/FinanceService.cs:47 in doOFSql</summary>
        public static System.IO.Stream doOFSql(FinanceEntity entity) { throw NotInBuild("doOFSql"); }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        public static void Exec(string sql)
        {
            Db.Exec(sql);
        }

        /// <summary>ShopService/ShopWCFService.5.cs:1087 in ExistsApproveReceiving</summary>
        public static bool ExistsApproveReceiving(string deliveryId) { throw NotInBuild("ExistsApproveReceiving"); }

        /// <summary>ShopService/ShopWCFService.6.cs:442 in ExistsRechargeStagingLimitFlow</summary>
        public static bool ExistsRechargeStagingLimitFlow(string vipId) { throw NotInBuild("ExistsRechargeStagingLimitFlow"); }

        /// <summary>ShopService/ShopWCFService.5.cs:227 in ExistsVoucherId</summary>
        public static bool ExistsVoucherId(string table, string voucherId, string SheetId) { throw NotInBuild("ExistsVoucherId"); }

        /// <summary>ShopService/ShopWCFService.4.cs:273 in GetCheckAccountFlag</summary>
        public static bool GetAccountFlag(string BranchId, string OperId, string Datetime) { throw NotInBuild("GetAccountFlag"); }

        /// <summary>ShopService/ShopWCFService.5.cs:952 in GetAlliedShopSheetNeedPayAmt</summary>
        public static double GetAlliedShopSheetNeedPayAmt(string banchId, string operId) { throw NotInBuild("GetAlliedShopSheetNeedPayAmt"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:322 in GetAllPOSTrancing</summary>
        public static string GetAllPOSTrancing(string LastDateTime, out string MaxDateTime) { throw NotInBuild("GetAllPOSTrancing"); }

        /// <summary>ShopService/ShopWCFService.cs:44 in GetAssistantEntityList</summary>
        public static DataSet GetAssistant(int flowId, out int maxFlowId, string branchId) { throw NotInBuild("GetAssistant"); }

        /// <summary>ShopService/ShopWCFService.6.cs:408 in GetAuthOperatorByType</summary>
        public static DataTable GetAuthOperatorByType(string type, string branchId, string operId) { throw NotInBuild("GetAuthOperatorByType"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1017 in GetAutoReplementList</summary>
        public static DataTable GetAutoReplementList(string BranchId, string Mode, string BeginDate, string EndDate) { throw NotInBuild("GetAutoReplementList"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:51 in GetPriceTagItemListByParame</summary>
        public static Stream GetBarcodeItemListByParame(string operId, string branchId, string specFlag, string SpecDate) { throw NotInBuild("GetBarcodeItemListByParame"); }

        /// <summary>ShopService/ShopWCFService.6.cs:386 in GetBarcodePrintDataBrServices</summary>
        public static string GetBarcodePrintDataBrServices(string itemIdList, string branchId, string sheetId) { throw NotInBuild("GetBarcodePrintDataBrServices"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1246 in GetBaseInfoByIdOrName</summary>
        public static DataSet GetBaseInfoByIdOrName(string type, string filter, string state, string where) { throw NotInBuild("GetBaseInfoByIdOrName"); }

        /// <summary>ShopService/ShopWCFService.4.cs:899 in GetBatchListByParam</summary>
        public static DataTable GetBatchListByParam(string operId, string beginDate, string endDate, string branchId, string sheetType) { throw NotInBuild("GetBatchListByParam"); }

        /// <summary>ShopService/ShopWCFService.4.cs:910 in GetBatchListItemId</summary>
        public static DataTable GetBatchListItemId(string sheetId) { throw NotInBuild("GetBatchListItemId"); }

        /// <summary>ShopService/ShopWCFService.5.cs:149 in GetBOM</summary>
        public static DataTable GetBOM(string Id, string BranchId) { throw NotInBuild("GetBOM"); }

        /// <summary>ShopService/ShopWCFService.5.cs:186 in GetBOMEntry</summary>
        public static DataTable GetBOMEntry(string Id) { throw NotInBuild("GetBOMEntry"); }

        /// <summary>ShopService/ShopWCFService.cs:110 in GetBranchEntityList</summary>
        public static DataSet GetBranch(int flowId, out int maxFlowId) { throw NotInBuild("GetBranch"); }

        /// <summary>ShopService/O2OShopWCFService.cs:63 in getCustomInfo</summary>
        public static DataTable getbranchCustomInfo(string macAddr) { throw NotInBuild("getbranchCustomInfo"); }

        /// <summary>ShopService/ShopWCFService.3.cs:411 in GetBranchEntityListByAround</summary>
        public static DataSet GetBranchEntityByAround(string posStorageId, string BranchId, string BranchName) { throw NotInBuild("GetBranchEntityByAround"); }

        /// <summary>ShopService/ShopWCFService.3.cs:236 in GetBranchItemShelfName</summary>
        public static String GetBranchItemShelfName(String ItemId, String BranchId) { throw NotInBuild("GetBranchItemShelfName"); }

        /// <summary>ShopService/ShopWCFService.3.cs:242 in GetBranchStockNum</summary>
        public static double GetBranchStockNum(String ItemId, String BranchId) { throw NotInBuild("GetBranchStockNum"); }

        /// <summary>ShopService/ShopWCFService.6.cs:37 in GetBulkItemEntryEntityList</summary>
        public static DataSet GetBulkItemEntryEntityList(int flowId, out int maxFlowId) { throw NotInBuild("GetBulkItemEntryEntityList"); }

        /// <summary>ShopService/ShopWCFService.6.cs:237 in GetBulkItemStocktInfo</summary>
        public static List<BulkItemStocktakingEntryEntity> GetBulkItemStocktInfo(string operId, string branchId, List<BulkItemStocktakingEntryEntity> bulkItems, DateTime OperDate, ref List<string> messages) { throw NotInBuild("GetBulkItemStocktInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1022 in GetBulletinContent</summary>
        public static DataTable GetBulletinContent(string BranchId, int MaxFlowId) { throw NotInBuild("GetBulletinContent"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:613 in GetCashierDaysum</summary>
        public static DataTable GetCashierDaysum(string OperId, string BeginDate, string EndDate, string BranchId) { throw NotInBuild("GetCashierDaysum"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:591 in GetCashStatistics</summary>
        public static DataTable GetCashStatistics(string OperId, string BeginDate, string EndDate, string BranchId) { throw NotInBuild("GetCashStatistics"); }

        /// <summary>OnMobine/MobileService.cs:282 in GetClsToItemList</summary>
        public static DataTable GetClsToItemList(string ItemClsId, string operId, string Page) { throw NotInBuild("GetClsToItemList"); }

        /// <summary>ShopService/ShopWCFService.cs:134 in GetCurrencyEntityList</summary>
        public static DataSet GetCurrency(int flowId, out int maxFlowId) { throw NotInBuild("GetCurrency"); }

        /// <summary>ShopService/ShopWCFService.3.cs:347 in GetCusInfoByMobile</summary>
        public static DataSet GetCusInfoByMobile(string Mobile) { throw NotInBuild("GetCusInfoByMobile"); }

        /// <summary>ShopService/ShopWCFService.cs:344 in GetCustomerEntityList</summary>
        public static DataSet GetCustomer(int flowId, out int maxFlowId) { throw NotInBuild("GetCustomer"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1020 in GetCustomerListByParam</summary>
        public static DataTable GetCustomerListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam) { throw NotInBuild("GetCustomerListByParam"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1000 in GetDCBranchListByParam</summary>
        public static DataTable GetDCBranchListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam) { throw NotInBuild("GetDCBranchListByParam"); }

        /// <summary>OnMobine/MobileService.cs:323 in GetDelivery</summary>
        public static DataTable GetDelivery(string operId, string Id) { throw NotInBuild("GetDelivery"); }

        /// <summary>ShopService/ShopWCFService.5.cs:964 in GetDeliveryAmtByList</summary>
        public static double GetDeliveryAmtByList(string BranchId, string DestBranchId, List<SheetDetail> sheetDetailList, string SheetType) { throw NotInBuild("GetDeliveryAmtByList"); }

        /// <summary>OnMobine/MobileService.cs:334 in GetDeliveryEntry</summary>
        public static DataTable GetDeliveryEntry(string operId, string Id) { throw NotInBuild("GetDeliveryEntry"); }

        /// <summary>OnMobine/MobileService.cs:80 in LoginIn</summary>
        public static string GetDeliverySetting() { throw NotInBuild("GetDeliverySetting"); }

        /// <summary>ShopService/ShopWCFService.cs:158 in GetDictTableEntityList</summary>
        public static DataSet GetDictTable(int flowId, out int maxFlowId) { throw NotInBuild("GetDictTable"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1251 in GetDictTableByType</summary>
        public static DataSet GetDictTableByType(string type) { throw NotInBuild("GetDictTableByType"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1306 in GetDoubleScreenFileEntity</summary>
        public static DataSet GetDoubleScreenFileEntity(int flowId, out int maxFlowId, string branchId) { throw NotInBuild("GetDoubleScreenFileEntity"); }

        /// <summary>ShopService/ShopWCFService.6.cs:165 in GetDownLoadPicture</summary>
        public static DataTable GetDownLoadPicture(List<string> files) { throw NotInBuild("GetDownLoadPicture"); }

        /// <summary>ShopService/ShopWCFService.6.cs:340 in GetDownLoadSysSetting</summary>
        public static DataSet GetDownLoadSysSetting() { throw NotInBuild("GetDownLoadSysSetting"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1149 in GetDutyTimeBeginEndDate</summary>
        public static DataTable GetDutyTimeBeginEndDate(string BeginDutyTime, string EndDutyTime, string OperId, string BranchId) { throw NotInBuild("GetDutyTimeBeginEndDate"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1172 in GetEnquiryRequestRecord</summary>
        public static bool GetEnquiryRequestRecord(Dictionary<string, string> searchParam) { throw NotInBuild("GetEnquiryRequestRecord"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1075 in GetEnquiryTemplate</summary>
        public static DataTable GetEnquiryTemplate(string TemplateId, string TemplateName) { throw NotInBuild("GetEnquiryTemplate"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1282 in GetEvtatixFullOrSoldOutByBranchId</summary>
        public static DataTable GetEvtatixFullOrSoldOutByBranchId(string branchId) { throw NotInBuild("GetEvtatixFullOrSoldOutByBranchId"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1038 in GetFirstTranToXml</summary>
        public static DataSet GetFirstTranToXml(string sqlStr) { throw NotInBuild("GetFirstTranToXml"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:156 in GetFreshItemInfo</summary>
        public static DataTable GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode) { throw NotInBuild("GetFreshItemInfo"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:145 in GetFreshItemInfoByType</summary>
        public static DataTable GetFreshItemInfo(string BranchId, string ItemClsId, string SupplierId, string BarCode, string Type) { throw NotInBuild("GetFreshItemInfo"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:141 in GetFreshItemInfoByType</summary>
        public static DataTable GetFreshItemInfoBySheet(string BarCode, string BranchId) { throw NotInBuild("GetFreshItemInfoBySheet"); }

        /// <summary>ShopService/ShopWCFService.3.cs:430 in GetGiftCertificateEntity</summary>
        public static DataSet GetGiftCertificateEntity(string GiftCardNo, string GiftTicketType) { throw NotInBuild("GetGiftCertificateEntity"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1222 in GetGiftTicket</summary>
        public static List<GiftTicketClsEntity> GetGiftTicket(string VipId, string BranchId) { throw NotInBuild("GetGiftTicket"); }

        /// <summary>ShopService/ShopWCFService.cs:645 in GetGiftTicketClsEntityList</summary>
        public static DataSet GetGiftTicketCls(int flowId, out int maxFlowId) { throw NotInBuild("GetGiftTicketCls"); }

        /// <summary>ShopService/O2OShopWCFService.cs:80 in getCustomInfo</summary>
        public static DataTable getheadCustomInfo() { throw NotInBuild("getheadCustomInfo"); }

        /// <summary>OnMobine/MobileService.cs:214 in GetHotItemList</summary>
        public static DataTable GetHotItemList(string Page, string operId) { throw NotInBuild("GetHotItemList"); }

        /// <summary>Finance/FinanceService.cs:38 in getinterfacedata</summary>
        public static System.IO.Stream getinterfacedata(string branchNo, string endDate, string memo, string mode, string sheetno, string sheetType, string startDate) { throw NotInBuild("getinterfacedata"); }

        /// <summary>ShopService/ShopWCFService.2.cs:311 in GetInvoicePrintTemplateEntityList</summary>
        public static DataSet GetInvoicePrintTemplate(int flowId, out int maxFlowId) { throw NotInBuild("GetInvoicePrintTemplate"); }

        /// <summary>OnMobine/MobileService.cs:70 in LoginIn</summary>
        public static string GetIsHasGrant(string Id, ref string Error) { throw NotInBuild("GetIsHasGrant"); }

        /// <summary>ShopService/ShopWCFService.cs:182 in GetItemEntityList</summary>
        public static DataSet GetItem(int flowId, out int maxFlowId, string branchId) { throw NotInBuild("GetItem"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:271 in GetItemAttributeList</summary>
        public static Stream GetItemAttributeList(string flag) { throw NotInBuild("GetItemAttributeList"); }

        /// <summary>ShopService/ShopWCFService.cs:248 in GetItemBarcodeEntityList</summary>
        public static DataSet GetItemBarcode(int flowId, out int maxFlowId) { throw NotInBuild("GetItemBarcode"); }

        /// <summary>ShopService/ShopWCFService.cs:272 in GetItemBarcodeUnitEntityList</summary>
        public static DataSet GetItemBarcodeUnit(int flowId, out int maxFlowId) { throw NotInBuild("GetItemBarcodeUnit"); }

        /// <summary>ShopService/ShopWCFService.cs:296 in GetItemBarcodeUnitBranchEntityList</summary>
        public static DataSet GetItemBarcodeUnitBranch(int flowId, out int maxFlowId, string branchId) { throw NotInBuild("GetItemBarcodeUnitBranch"); }

        /// <summary>ShopService/ShopWCFService.cs:224 in GetItemBranchEntityList</summary>
        public static DataSet GetItemBranch(int flowId, out int maxFlowId, string branchId) { throw NotInBuild("GetItemBranch"); }

        /// <summary>ShopService/ShopWCFService.cs:393 in GetItemBrandEntityList</summary>
        public static DataSet GetItemBrand(int flowId, out int maxFlowId) { throw NotInBuild("GetItemBrand"); }

        /// <summary>ShopService/ShopWCFService.cs:419 in GetItemClsEntityList</summary>
        public static DataSet GetItemCls(int flowId, out int maxFlowId) { throw NotInBuild("GetItemCls"); }

        /// <summary>OnMobine/MobileService.cs:167 in GetItemClsLevels</summary>
        public static string GetItemClsLevels() { throw NotInBuild("GetItemClsLevels"); }

        /// <summary>OnMobine/MobileService.cs:269 in GetItemClsList</summary>
        public static string GetItemClsLevelsSet() { throw NotInBuild("GetItemClsLevelsSet"); }

        /// <summary>OnMobine/MobileService.cs:270 in GetItemClsList</summary>
        public static DataTable GetItemClsList(string ItemClsLevels) { throw NotInBuild("GetItemClsList"); }

        /// <summary>ShopService/ShopWCFService.6.cs:297 in GetItemDeliveryPrice</summary>
        public static double GetItemDeliveryPrice(string sheetType, string branchId, string dcBranchId, string itemId, string barCode) { throw NotInBuild("GetItemDeliveryPrice"); }

        /// <summary>ShopService/ShopWCFService.cs:445 in GetItemPicEntityList</summary>
        public static DataSet GetItemPic(int flowId, out int maxFlowId) { throw NotInBuild("GetItemPic"); }

        /// <summary>ShopService/ShopWCFService.5.cs:433 in GetItemPurchasePrice</summary>
        public static double GetItemPurchasePrice(string sheetType, string supplierId, string branchId, string itemId, string barCode) { throw NotInBuild("GetItemPurchasePrice"); }

        /// <summary>ShopService/ShopWCFService.5.cs:411 in GetItemSalesPrice</summary>
        public static double GetItemSalesPrice(string sheetType, string customerId, string branchId, string itemId, string barCode) { throw NotInBuild("GetItemSalesPrice"); }

        /// <summary>ShopService/ShopWCFService.cs:320 in GetItemSupEntityList</summary>
        public static DataSet GetItemSup(int flowId, out int maxFlowId) { throw NotInBuild("GetItemSup"); }

        /// <summary>OnMobine/MobileService.cs:190 in GetLatelyDate</summary>
        public static DataTable GetLatelyDate(string operId) { throw NotInBuild("GetLatelyDate"); }

        /// <summary>OnMobine/MobileService.cs:202 in GetLatelyItemList</summary>
        public static DataTable GetLatelyItemList(string Year, string operId) { throw NotInBuild("GetLatelyItemList"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:283 in GetllBalanceDate</summary>
        public static Stream GetllBalanceDate(string ls_now, string ls_LastBalanceDatetime, string BranchNo) { throw NotInBuild("GetllBalanceDate"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:551 in GetNoneMatterCardBranchVip</summary>
        public static DataSet GetNoneMatterCardBranchVip(int flowId, out int maxFlowId) { throw NotInBuild("GetNoneMatterCardBranchVip"); }

        /// <summary>ShopService/ShopWCFService.5.cs:982 in GetNoStockFlag</summary>
        public static bool GetNoStockFlag(string BranchId, string ItemId, double ActualQty) { throw NotInBuild("GetNoStockFlag"); }

        /// <summary>ShopService/ShopWCFService.6.cs:536 in GetObnoRioAIItem</summary>
        public static DataTable GetObnoRioAIItem(string branchId) { throw NotInBuild("GetObnoRioAIItem"); }

        /// <summary>ShopService/ShopWCFService.4.cs:500 in GetOnLineCount</summary>
        public static void GetOnLineCount(string BranchId, string OperDate, ref int orderCount, ref int returnOrderCount) { throw NotInBuild("GetOnLineCount"); }

        /// <summary>ShopService/ShopWCFService.cs:468 in GetOperatorEntityList</summary>
        public static DataSet GetOperator(int flowId, out int maxFlowId, string branchId) { throw NotInBuild("GetOperator"); }

        /// <summary>ShopService/ShopWCFService.2.cs:281 in GetOverAlllimitEntityList</summary>
        public static DataSet GetOverAlllimit(int flowId, out int maxFlowId) { throw NotInBuild("GetOverAlllimit"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:274 in GetOverAlllimitFlag</summary>
        public static bool GetOverAlllimitFlag(string LastDateTime) { throw NotInBuild("GetOverAlllimitFlag"); }

        /// <summary>ShopService/ShopWCFService.cs:492 in GetPaymentEntityList</summary>
        public static DataSet GetPayment(int flowId, out int maxFlowId) { throw NotInBuild("GetPayment"); }

        /// <summary>ShopService/ShopWCFService.3.cs:248 in GetPosBranchAndDeliveryStock</summary>
        public static double GetPosBranchAndDeliveryStock(String ItemId, String BranchId, ref double DeliveryQty) { throw NotInBuild("GetPosBranchAndDeliveryStock"); }

        /// <summary>ShopService/ShopWCFService.3.cs:594 in GetPosFlow</summary>
        public static SysSettingEntity GetPosFlow(string branchId, string posId) { throw NotInBuild("GetPosFlow"); }

        /// <summary>ShopService/ShopWCFService.3.cs:470 in GetPosIdByBranchIdAndMac</summary>
        public static string GetPosIdByBranchIdAndMac(string BranchId, string LoginIp) { throw NotInBuild("GetPosIdByBranchIdAndMac"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1032 in GetPosPayMentList</summary>
        public static List<string> GetPosPayMentList() { throw NotInBuild("GetPosPayMentList"); }

        /// <summary>ShopService/ShopWCFService.6.cs:156 in GetPosTransInfo</summary>
        public static string GetPosTransInfo() { throw NotInBuild("GetPosTransInfo"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:61 in GetPriceTagItemCBS</summary>
        public static Stream GetPriceTagItemCBS(string specFlag) { throw NotInBuild("GetPriceTagItemCBS"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:47 in GetPriceTagItemListByParame</summary>
        public static Stream GetPriceTagItemListALL(string operId, string branchId, string specFlag, string SpecDate) { throw NotInBuild("GetPriceTagItemListALL"); }

        /// <summary>ShopService/ShopWCFService.5.cs:127 in GetPurchaseOrderStatus</summary>
        public static string GetPurchaseOrderStatus(string Id) { throw NotInBuild("GetPurchaseOrderStatus"); }

        /// <summary>OnMobine/MobileService.cs:113 in LoginIn</summary>
        public static string GetPwdStr(string operId) { throw NotInBuild("GetPwdStr"); }

        /// <summary>ShopService/ShopWCFService.6.cs:479 in GetRechargeLimitSummary</summary>
        public static DataSet GetRechargeLimitSummary(string vipId, bool isSelectAll) { throw NotInBuild("GetRechargeLimitSummary"); }

        /// <summary>ShopService/ShopWCFService.6.cs:454 in GetRechargeStagingLimitFlow</summary>
        public static DataSet GetRechargeStagingLimitFlow(string vipId) { throw NotInBuild("GetRechargeStagingLimitFlow"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1159 in GetRedStateFlag</summary>
        public static bool GetRedStateFlag(string sheetId, ref string msg) { throw NotInBuild("GetRedStateFlag"); }

        /// <summary>OnMobine/MobileService.cs:293 in GetRequestItemList</summary>
        public static DataTable GetRequestItemList(string ItemId, string Page, string operId) { throw NotInBuild("GetRequestItemList"); }

        /// <summary>ShopService/ShopWCFService.5.cs:924 in GetRetailBranch</summary>
        public static DataTable GetRetailBranch(string where) { throw NotInBuild("GetRetailBranch"); }

        /// <summary>ShopService/ShopWCFService.5.cs:993 in GetRetailByDeposit</summary>
        public static DataTable GetRetailByDeposit(string SheetId) { throw NotInBuild("GetRetailByDeposit"); }

        /// <summary>ShopService/ShopWCFService.5.cs:762 in GetRetailItemTableBySheet</summary>
        public static DataSet GetRetailItemTableBySheet(string SheetId) { throw NotInBuild("GetRetailItemTableBySheet"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1203 in GetRetailPayListById</summary>
        public static DataSet GetRetailPayListById(string id) { throw NotInBuild("GetRetailPayListById"); }

        /// <summary>ShopService/ShopWCFService.6.cs:214 in GetRetailSheetNo</summary>
        public static DataSet GetRetailSheetNo(string leftsheetNo, DateTime operDate) { throw NotInBuild("GetRetailSheetNo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:778 in GetRetailTableBySheet</summary>
        public static DataSet GetRetailTableBySheet(string SheetId) { throw NotInBuild("GetRetailTableBySheet"); }

        /// <summary>ShopService/ShopWCFService.5.cs:169 in GetReturnReason</summary>
        public static DataTable GetReturnReason(string ReasonStr) { throw NotInBuild("GetReturnReason"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:653 in GetSaleSum</summary>
        public static DataTable GetSaleSum(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId) { throw NotInBuild("GetSaleSum"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:677 in GetSaleSumByAssistant</summary>
        public static DataTable GetSaleSumByAssistant(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId) { throw NotInBuild("GetSaleSumByAssistant"); }

        /// <summary>OnMobine/MobileService.cs:242 in GetSaveItemList</summary>
        public static DataTable GetSaveItemList(string operId) { throw NotInBuild("GetSaveItemList"); }

        /// <summary>
        /// 服务器日期 (the database server time, yyyy-MM-dd HH:mm:ss)
        /// </summary>
        public static string GetServerDateTime()
        {
            return BaseUtil.VarToStr(Db.GetScalar("select convert(varchar(19), getdate(), 120)"));
        }

        /// <summary>ShopService/ShopWCFService.4.cs:326 in GetSheetNo</summary>
        public static void GetSheetNo(string sheetType, string OperBranchId, out string result) { throw NotInBuild("GetSheetNo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:974 in GetSumAliedShopAdvReceiptAmt</summary>
        public static double GetSumAliedShopAdvReceiptAmt(string BranchId, string DCBranchId) { throw NotInBuild("GetSumAliedShopAdvReceiptAmt"); }

        /// <summary>ShopService/ShopWCFService.cs:369 in GetSupplierEntityList</summary>
        public static DataSet GetSupplier(int flowId, out int maxFlowId) { throw NotInBuild("GetSupplier"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1056 in GetSupplier</summary>
        public static DataTable GetSupplier(string selectBranchId, string selectBranchName) { throw NotInBuild("GetSupplier"); }

        /// <summary>ShopService/ShopWCFService.5.cs:102 in GetSupplierSalesman</summary>
        public static string GetSupplierSalesman(string supplierId) { throw NotInBuild("GetSupplierSalesman"); }

        /// <summary>ShopService/ShopWCFService.2.cs:199 in GetSysHotKeyConfigEntityList</summary>
        public static List<SysHotKeyConfigEntity> GetSysHotKeyConfigEntityList() { throw NotInBuild("GetSysHotKeyConfigEntityList"); }

        /// <summary>ShopService/ShopWCFService.2.cs:226 in GetSysMacAddrEntityList</summary>
        public static DataSet GetSysMacAddr(int flowId, out int maxFlowId) { throw NotInBuild("GetSysMacAddr"); }

        /// <summary>ShopService/ShopWCFService.2.cs:254 in GetPOSTemplateEntityList</summary>
        public static DataSet GetSysPOSTemplate(int flowId, out int maxFlowId) { throw NotInBuild("GetSysPOSTemplate"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1137 in GetPOSTemplatePicEntityList</summary>
        public static DataSet GetSysPOSTemplatePic(int flowId, out int maxFlowId) { throw NotInBuild("GetSysPOSTemplatePic"); }

        /// <summary>ShopService/ShopWCFService.cs:516 in GetSysSettingEntityList</summary>
        public static DataSet GetSysSetting(int flowId, out int maxFlowId) { throw NotInBuild("GetSysSetting"); }

        /// <summary>
        /// 获取软件授权信息: refused, the authorisation data is not read in this build
        /// </summary>
        public static bool GetSysSoftWareAuthInfo(ref string message)
        {
            // The authorisation check stays in force: nothing here reads or passes it.
            message = "未获取到软件授权信息";
            return false;
        }

        /// <summary>ShopService/ShopWCFService.5.cs:50 in GetTableBySql</summary>
        public static DataTable GetTableBySql(Dictionary<string, string> searchParam) { throw NotInBuild("GetTableBySql"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1188 in GetTkRetailPayListById</summary>
        public static DataSet GetTkRetailPayListById(string id) { throw NotInBuild("GetTkRetailPayListById"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1039 in GetTransferBranch</summary>
        public static DataTable GetTransferBranch(string BranchId, string SelectBranchId, string SelectBranchName) { throw NotInBuild("GetTransferBranch"); }

        /// <summary>ShopService/ShopWCFService.cs:542 in GetUnitEntityList</summary>
        public static DataSet GetUnit(int flowId, out int maxFlowId) { throw NotInBuild("GetUnit"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1002 in GetUserClassInfo</summary>
        public static DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId) { throw NotInBuild("GetUserClassInfo"); }

        /// <summary>ShopService/ShopWCFService.cs:566 in GetVipEntityList</summary>
        public static DataSet GetVip(int flowId, out int maxFlowId) { throw NotInBuild("GetVip"); }

        /// <summary>
        /// 获取加密后的会员卡余额 (as VipDao.GetVipBalance)
        /// </summary>
        public static string GetVipBalance(string vipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            string result = BaseUtil.VarToStr(Db.GetScalar("select EncryptBalance from Vip where Id=@VipId"));
            Db.ClearParameters();
            return result;
        }

        /// <summary>ShopService/ShopWCFService.3.cs:319 in GetVipBaseInfo</summary>
        public static DataSet GetVipBaseInfo(string VipId) { throw NotInBuild("GetVipBaseInfo"); }

        /// <summary>ShopService/ShopWCFService.4.cs:103 in GetVipBaseIntegralEntityList</summary>
        public static DataSet GetVipBaseIntegralEntityList(int flowId, out int maxFlowId) { throw NotInBuild("GetVipBaseIntegralEntityList"); }

        /// <summary>ShopService/ShopWCFService.4.cs:835 in GetVipByInputStr</summary>
        public static DataTable GetVipByInputStr(string key, bool isIdentity, bool isNotByName, string Retail_Vip_ReaderCardFlag, string arg) { throw NotInBuild("GetVipByInputStr"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:478 in GetEntityListMaxFlowIds</summary>
        public static DataTable GetVipCashFlow(string BeginDate, string EndDate, string operId, string VipId) { throw NotInBuild("GetVipCashFlow"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:628 in GetVipChangeFlow</summary>
        public static DataTable GetVipChangeFlow(string VipId, string BeginDate, string EndDate, string BranchId, string OperId) { throw NotInBuild("GetVipChangeFlow"); }

        /// <summary>ShopService/ShopWCFService.cs:614 in GetVipClsEntityList</summary>
        public static DataSet GetVipCls(int flowId, out int maxFlowId) { throw NotInBuild("GetVipCls"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:1021 in GetVipClsBranchGrantEntityList</summary>
        public static DataSet GetVipClsBranchGrant(int flowId, out int maxFlowId) { throw NotInBuild("GetVipClsBranchGrant"); }

        /// <summary>ShopService/ShopWCFService.5.cs:752 in GetVipClsCardFlagName</summary>
        public static string GetVipClsCardFlagName(string vipClsCardFlag) { throw NotInBuild("GetVipClsCardFlagName"); }

        /// <summary>ShopService/ShopWCFService.cs:618 in GetVipClsEntityList</summary>
        public static DataSet GetVipClsDiscountEntity(string VipClsId) { throw NotInBuild("GetVipClsDiscountEntity"); }

        /// <summary>ShopService/ShopWCFService.4.cs:59 in GetVipClsItemClsGrantEntityList</summary>
        public static DataSet GetVipClsItemClsGrant(int flowId, out int maxFlowId) { throw NotInBuild("GetVipClsItemClsGrant"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:466 in GetEntityListMaxFlowIds</summary>
        public static DataTable GetVipConsumeDetailEntity(string VipId, string begindate, string EndDate, string BranchId, string OperId) { throw NotInBuild("GetVipConsumeDetailEntity"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:524 in GetVipConsumeItem</summary>
        public static DataTable GetVipConsumeItem(string VipId) { throw NotInBuild("GetVipConsumeItem"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:700 in GetVipConsumeItemDaySum</summary>
        public static int GetVipConsumeItemDaySum(string VipId, string ItemId) { throw NotInBuild("GetVipConsumeItemDaySum"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1365 in GetVipCostUserCount</summary>
        public static DataTable GetVipCostUserCount(string sheetNo, ref string errorStr) { throw NotInBuild("GetVipCostUserCount"); }

        /// <summary>ShopService/ShopWCFService.4.cs:81 in GetVipCreditBranchGrantEntityList</summary>
        public static DataSet GetVipCreditBranchGrant(int flowId, out int maxFlowId) { throw NotInBuild("GetVipCreditBranchGrant"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1027 in GetVipDayMonthRetailNum</summary>
        public static void GetVipDayMonthRetailNum(bool isGift, string ItemId, string Barcode, string VipId, string PromotionId, out double VipDayLimitNum, out double VipMonthLimitNum, out double VipBetweenLimitNum, out int LimitedTimes) { throw NotInBuild("GetVipDayMonthRetailNum"); }

        /// <summary>ShopService/ShopWCFService.5.cs:998 in GetVipDepositFlow</summary>
        public static DataTable GetVipDepositFlow(string BranchId, string str, string dtStart, string dtEnd) { throw NotInBuild("GetVipDepositFlow"); }

        /// <summary>ShopService/ShopWCFService.cs:201 in GetVipGradientIntegralList</summary>
        public static DataTable GetVipGradientIntegralList() { throw NotInBuild("GetVipGradientIntegralList"); }

        /// <summary>ShopService/ShopWCFService.4.cs:38 in GetVipGroupRelationEntityList</summary>
        public static DataSet GetVipGroupRelation(int flowId, out int maxFlowId) { throw NotInBuild("GetVipGroupRelation"); }

        /// <summary>ShopService/ShopWCFService.3.cs:504 in GetVipInfoById</summary>
        public static DataTable GetVipInfoById(string VipId) { throw NotInBuild("GetVipInfoById"); }

        /// <summary>ShopService/ShopWCFService.3.cs:532 in GetVipInfoByIdInBak</summary>
        public static DataTable GetVipInfoByIdInBak(string VipId) { throw NotInBuild("GetVipInfoByIdInBak"); }

        /// <summary>ShopService/ShopWCFService.3.cs:559 in GetVipInfoByMobile</summary>
        public static DataTable GetVipInfoByMobile(string VipId) { throw NotInBuild("GetVipInfoByMobile"); }

        /// <summary>ShopService/ShopWCFService.6.cs:512 in GetVipLimitCashFlow</summary>
        public static DataSet GetVipLimitCashFlow(string retailId) { throw NotInBuild("GetVipLimitCashFlow"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1241 in GetVipList</summary>
        public static DataSet GetVipList(string where) { throw NotInBuild("GetVipList"); }

        /// <summary>ShopService/ShopWCFService.4.cs:148 in GetVipMultipleIntegralEntityList</summary>
        public static DataSet GetVipMultipleIntegral(int flowId, out int maxFlowId) { throw NotInBuild("GetVipMultipleIntegral"); }

        /// <summary>ShopService/ShopWCFService.4.cs:858 in GetVipOldByInputStr</summary>
        public static DataTable GetVipOldByInputStr(string key) { throw NotInBuild("GetVipOldByInputStr"); }

        /// <summary>ShopService/ShopWCFService.cs:590 in GetVipPhotoEntityList</summary>
        public static DataSet GetVipPhoto(int flowId, out int maxFlowId) { throw NotInBuild("GetVipPhoto"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:394 in GetVipPhotoInfo</summary>
        public static DataTable GetVipPhotoInfo(string VipId) { throw NotInBuild("GetVipPhotoInfo"); }

        /// <summary>ShopService/ShopWCFService.6.cs:116 in GetVipPointList</summary>
        public static DataSet GetVipPoint(string VipId, string BranchId) { throw NotInBuild("GetVipPoint"); }

        /// <summary>ShopService/ShopWCFService.6.cs:147 in GetVipPointTip</summary>
        public static string GetVipPointTip(string VipId, string BranchId) { throw NotInBuild("GetVipPointTip"); }

        /// <summary>ShopService/ShopWCFService.4.cs:126 in GetVipReferComSettingEntityList</summary>
        public static DataSet GetVipReferComSettingEntityList(int flowId, out int maxFlowId) { throw NotInBuild("GetVipReferComSettingEntityList"); }

        /// <summary>ShopService/ShopWCFService.5.cs:988 in GetVipRetailIndentByStr</summary>
        public static DataTable GetVipRetailIndentByStr(string str, out string VipId) { throw NotInBuild("GetVipRetailIndentByStr"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:705 in GetVipTimesOnRechargeScheme</summary>
        public static int GetVipTimesOnRechargeScheme(string VipId, string ItemId) { throw NotInBuild("GetVipTimesOnRechargeScheme"); }

        /// <summary>
        /// 执行SQL语句, 返回结果表
        /// </summary>
        public static DataTable GetVoucherCTTable(string SQL)
        {
            return Db.GetTable(SQL);
        }

        /// <summary>ShopService/ShopWCFService.4.cs:1154 in GetVoucherListByParam</summary>
        public static DataTable GetVoucherListByParam(Dictionary<string, string> searchParam) { throw NotInBuild("GetVoucherListByParam"); }

        /// <summary>ShopService/ShopWCFService.5.cs:67 in GetVoucherTable</summary>
        public static DataTable GetVoucherTable(Dictionary<string, string> selectParam) { throw NotInBuild("GetVoucherTable"); }

        /// <summary>ShopService/ShopWCFService.6.cs:190 in GetWXReturnPayInfo</summary>
        public static DataSet GetWXReturnPayInfo(string sheetId) { throw NotInBuild("GetWXReturnPayInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1172 in GetZFBRetailEntry</summary>
        public static DataSet GetZFBRetailEntry(string SheetId, string PayType) { throw NotInBuild("GetZFBRetailEntry"); }

        /// <summary>ShopService/ShopWCFService.5.cs:880 in GiftUseById</summary>
        public static string GiftUseById(List<string> GiftList, string VipId, string retailSheetId) { throw NotInBuild("GiftUseById"); }

        /// <summary>ShopService/ShopWCFService.6.cs:366 in HasMuApproveOneLever</summary>
        public static bool HasMuApproveOneLever(string branchId, string sheetType, string approveOper, ref string errorMsg) { throw NotInBuild("HasMuApproveOneLever"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:125 in ImportItemInfo</summary>
        public static Stream ImportItemInfo(string ItemList) { throw NotInBuild("ImportItemInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:390 in InsertCustSettle</summary>
        public static bool InsertCustSettle(SalesTicket salesTicket, List<ElleRio.Sheet.RetailPayEntity> listPay, ZFBRetailEntryEntity evtatixInfo) { throw NotInBuild("InsertCustSettle"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1126 in InsertEvtatixRefundQuestionEntity</summary>
        public static List<EvtatixRefundQuestionEntity> InsertEvtatixRefundQuestionEntity(List<EvtatixRefundQuestionEntity> list) { throw NotInBuild("InsertEvtatixRefundQuestionEntity"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1121 in InsertSysLogEntity</summary>
        public static List<SysLogEntity> InsertSysLogEntity(List<SysLogEntity> list) { throw NotInBuild("InsertSysLogEntity"); }

        /// <summary>ShopService/ShopWCFService.5.cs:737 in WcfInsertUserLog</summary>
        public static bool InsertUserLog(Dictionary<string, string> data, string BranchId) { throw NotInBuild("InsertUserLog"); }

        /// <summary>ShopService/ShopWCFService.5.cs:720 in InsertVipCashFlowAndUpdateBalance</summary>
        public static void InsertVipCashFlowAndUpdateBalance(VipCashFlowEntity vipCashFlow) { throw NotInBuild("InsertVipCashFlowAndUpdateBalance"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:407 in InsertVipPhotoInfo</summary>
        public static bool InsertVipPhotoInfo(VipPhotoEntity VipId) { throw NotInBuild("InsertVipPhotoInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:890 in IsCredit</summary>
        public static bool IsCredit(string vipId, string operId) { throw NotInBuild("IsCredit"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1133 in IsEffectiveBatch</summary>
        public static bool IsEffectiveBatch(string batchId) { throw NotInBuild("IsEffectiveBatch"); }

        /// <summary>APPService/APPWCFService.cs:78 in GetAPPXML</summary>
        public static bool IsExistCustId(string custId) { throw NotInBuild("IsExistCustId"); }

        /// <summary>
        /// 手机号是否已被其他会员使用 (as VipDao.IsExistMobile)
        /// </summary>
        public static bool IsExistMobile(string vipId, string mobile)
        {
            Db.ClearParameters();
            Db.AddStrP("Mobile", mobile);
            Db.AddStrP("Id", vipId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(Id) from dbo.Vip where Mobile=@Mobile and Id!=@Id"));
            Db.ClearParameters();
            return count > 0;
        }

        /// <summary>ShopService/ShopWCFService.5.cs:849 in IsExistRetailId</summary>
        public static string IsExistRetailId(string sheetId, double Amount, string VipId) { throw NotInBuild("IsExistRetailId"); }

        /// <summary>
        /// 是否首次充值: no cash flow names the member yet (as VipDao.isFirstDeposit)
        /// </summary>
        public static bool isFirstDeposit(string vipId)
        {
            Db.ClearParameters();
            Db.AddStrP("VipId", vipId);
            int count = BaseUtil.VarToInt(Db.GetScalar("select count(VipId) from dbo.VipCashFlow where charindex(@VipId,Memo) >0"));
            Db.ClearParameters();
            return count == 0;
        }

        /// <summary>ShopService/ShopWCFService.5.cs:1154 in IsPosVoucherHasQuote</summary>
        public static bool IsPosVoucherHasQuote(string sheetType, string voucherId, ref string msg) { throw NotInBuild("IsPosVoucherHasQuote"); }

        /// <summary>ShopService/ShopWCFService.4.cs:285 in updateBranchMac</summary>
        public static bool isUpdateBranchMac(string macAddr, string BranchId) { throw NotInBuild("isUpdateBranchMac"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:494 in ChangeOperPwd</summary>
        public static bool IsWeakPwd() { throw NotInBuild("IsWeakPwd"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1074 in ItemReceive</summary>
        public static bool ItemReceive(string BranchId, string POSStorageId, string OperId, Dictionary<string, double> dic) { throw NotInBuild("ItemReceive"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:71 in TestConn</summary>
        public static string Login(string operId) { throw NotInBuild("Login"); }

        /// <summary>ShopService/ShopWCFService.4.cs:199 in MacAddrIsApproving</summary>
        public static string MacAddrIsApproving(string localMacAddrList) { throw NotInBuild("MacAddrIsApproving"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:244 in MakeLost</summary>
        public static bool MakeLost(string vipId, string OperId, string BranchId, string Reason) { throw NotInBuild("MakeLost"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:239 in MergeVipCard</summary>
        public static int MergeVipCard(string MainVipId, string MainVipBalance, string ChildVipIds, string BranchId, string OperId, string DutyTime) { throw NotInBuild("MergeVipCard"); }

        /// <summary>ShopService/ShopWCFService.5.cs:904 in NowMaxGiftId</summary>
        public static string NowMaxGiftId(string sysId, string posId, string nowDate) { throw NotInBuild("NowMaxGiftId"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:264 in OpenNoneMatterCard</summary>
        public static VipMEntity OpenNoneMatterCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds) { throw NotInBuild("OpenNoneMatterCard"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:259 in OpenVipCard</summary>
        public static bool OpenVipCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds) { throw NotInBuild("OpenVipCard"); }

        /// <summary>PrintPriceTag/PrintPriceTagService.cs:34 in PriceTagDataType</summary>
        public static Stream PriceTagDataType() { throw NotInBuild("PriceTagDataType"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:388 in ReturnCard</summary>
        public static bool ReturnCard(string vipId, double deposit, double balanceAmt, double returnPayAmt, double integral, double totalConsAmt, string operId, string operBranchId, string DutyTime) { throw NotInBuild("ReturnCard"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1262 in ReturnVipConsumeItem</summary>
        public static bool ReturnVipConsumeItem(string VipId, string OperId, string OperBranchId, List<VipConsumeItemEntity> returnList) { throw NotInBuild("ReturnVipConsumeItem"); }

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

        /// <summary>ShopService/ShopWCFService.5.cs:869 in saveGiftTicketActivityEntry</summary>
        public static bool saveGiftTicketActivityEntry(List<PromotionGiftEntity> pGiftEntityList, List<RetailEntryEntity> retailEntityList, string flag) { throw NotInBuild("saveGiftTicketActivityEntry"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1256 in SaveNewItemApplyEntity</summary>
        public static bool SaveNewItemApplyEntity(NewItemApplyEntity newItem, ref string errMsg) { throw NotInBuild("SaveNewItemApplyEntity"); }

        /// <summary>ShopService/ShopWCFService.3.cs:488 in SavePos</summary>
        public static int SavePos(string BranchId, string POSId, string MachineName, string LoginIp, out string POSId2) { throw NotInBuild("SavePos"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1320 in SearchOperatorByWeixinId</summary>
        public static DataTable SearchOperatorByWeixinId(string WeixinId) { throw NotInBuild("SearchOperatorByWeixinId"); }

        /// <summary>ShopService/ShopWCFService.3.cs:455 in SearchPos</summary>
        public static String SearchPos(string BranchId, string LoginIp) { throw NotInBuild("SearchPos"); }

        /// <summary>ShopService/ShopWCFService.5.cs:795 in WcfSearchReturnRetail</summary>
        public static DataSet SearchReturnRetail(string RetailId, string StorageId) { throw NotInBuild("SearchReturnRetail"); }

        /// <summary>ShopService/ShopWCFService.4.cs:171 in SelectOperId</summary>
        public static string SelectOperId(string OperId, string Password) { throw NotInBuild("SelectOperId"); }

        /// <summary>ShopService/ShopWCFService.4.cs:412 in SelectRetailIndent</summary>
        public static DataTable SelectRetailIndent(string O2OId, string BranchIds) { throw NotInBuild("SelectRetailIndent"); }

        /// <summary>ShopService/ShopWCFService.4.cs:431 in SelectRetailIndentEntry</summary>
        public static DataTable SelectRetailIndentEntry(string SheetId) { throw NotInBuild("SelectRetailIndentEntry"); }

        /// <summary>ShopService/ShopWCFService.6.cs:431 in SendAuthCode</summary>
        public static int SendAuthCode(string OperId, string VipId, string VerCode, string BranchName, string MessageType, string OperateTypeName) { throw NotInBuild("SendAuthCode"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1012 in ServerMultiVersion_Type</summary>
        public static string ServerMultiVersion_Type() { throw NotInBuild("ServerMultiVersion_Type"); }

        /// <summary>OnMobine/MobileService.cs:178 in SetItemClsLevels</summary>
        public static void SetItemClsLevels(string Levels) { throw NotInBuild("SetItemClsLevels"); }

        /// <summary>OnMobine/MobileService.cs:225 in SetSaveItemList</summary>
        public static int SetSaveItemList(string operId, string ItemId) { throw NotInBuild("SetSaveItemList"); }

        /// <summary>ShopService/ShopWCFService.4.cs:819 in TestPrintPriceTag</summary>
        public static string TestPrintPriceTag(string operId, string BranchId) { throw NotInBuild("TestPrintPriceTag"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1293 in UpdateEvtatixItemStockFlag</summary>
        public static bool UpdateEvtatixItemStockFlag(string branchId, string itemId) { throw NotInBuild("UpdateEvtatixItemStockFlag"); }

        /// <summary>
        /// 更新订单状态, 并记下各行已完成数量 (as RetailIndentDao.UpdateIndentState)
        /// </summary>
        public static void UpdateIndentState(string Id, string State, RetailEntity entity)
        {
            Db.ClearParameters();
            Db.AddStrP("State", State);
            Db.AddStrP("Id", Id);
            Db.Exec("update RetailIndent set State=@State,PickUpDate=getdate() where Id=@Id update RetailIndentEntry set lastFinishQty=ActualQty where SheetId=@Id");
            Db.ClearParameters();
        }

        /// <summary>OnMobine/MobileService.cs:97 in LoginIn</summary>
        public static string UpdateLoginStr(string OperId) { throw NotInBuild("UpdateLoginStr"); }

        /// <summary>ShopService/ShopWCFService.4.cs:659 in updateOnDeliveryStatus</summary>
        public static string updateOnDeliveryStatus(RetailEntity Retail, ref string outPrintRetailId, bool isSendMsg, string SendMsg, bool isNew) { throw NotInBuild("updateOnDeliveryStatus"); }

        /// <summary>ShopService/ShopWCFService.4.cs:738 in updateOnLineStatus</summary>
        public static bool updateOnLineStatus(string Ids, string Flag, string BranchMo, bool isNew, ref string retailId, string Memo, string PosId) { throw NotInBuild("updateOnLineStatus"); }

        /// <summary>ShopService/ShopWCFService.4.cs:806 in updatePayment</summary>
        public static bool updatePayment(string Ids) { throw NotInBuild("updatePayment"); }

        /// <summary>OnMobine/MobileService.cs:151 in UpdatePwd</summary>
        public static int UpdatePwd(string operId, string OldPwd, string NewPwd) { throw NotInBuild("UpdatePwd"); }

        /// <summary>ShopService/ShopWCFService.4.cs:750 in updateRefundOnLineStatus</summary>
        public static bool updateRefundOnLineStatus(string Ids, string Flag, string BranchMo) { throw NotInBuild("updateRefundOnLineStatus"); }

        /// <summary>Shop/ShopSheetServ.8.cs:118 in UpdateStateByReturnId</summary>
        public static void UpdateStateByReturnId(string ReturnAmtIdNum) { throw NotInBuild("UpdateStateByReturnId"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:575 in UpdateVipBalanceByIC</summary>
        public static void UpdateVipBalanceByIC(string vipId, double Balance, string Ebalance) { throw NotInBuild("UpdateVipBalanceByIC"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:423 in UpdateVipFaceId</summary>
        public static bool UpdateVipFaceId(string vipId, string faceId) { throw NotInBuild("UpdateVipFaceId"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:412 in UpdateVipPhotoInfo</summary>
        public static bool UpdateVipPhotoInfo(VipPhotoEntity vipPhoto, byte[] str) { throw NotInBuild("UpdateVipPhotoInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1058 in UploadDeposit</summary>
        public static bool UploadDeposit(DepositEntity depositObj) { throw NotInBuild("UploadDeposit"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:254 in UploadPaidVip</summary>
        public static bool UploadPaidVip(VipMEntity vip, string operId, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds) { throw NotInBuild("UploadPaidVip"); }

        /// <summary>ShopService/ShopWCFService.5.cs:859 in UpLoadPosVersion</summary>
        public static void UpLoadPosVersion(string branchId, string posId, string currentVersion) { throw NotInBuild("UpLoadPosVersion"); }

        /// <summary>ShopService/ShopWCFService.6.cs:329 in UpLoadSysSetting</summary>
        public static bool UpLoadSysSetting(List<SysSettingEntity> listUpload) { throw NotInBuild("UpLoadSysSetting"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1272 in ValidateRechargeScheme</summary>
        public static bool ValidateRechargeScheme(string RechargeSchemeId) { throw NotInBuild("ValidateRechargeScheme"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:516 in ValidateUnDepositItem</summary>
        public static bool ValidateUnDepositItem(string SchemeId, string BranchId, string VipId) { throw NotInBuild("ValidateUnDepositItem"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:692 in ValidateVipRetailByItem</summary>
        public static int ValidateVipRetailByItem(string VipId, string ItemId) { throw NotInBuild("ValidateVipRetailByItem"); }

        /// <summary>ShopService/ShopWCFService.4.cs:512 in ValiteItemMaxEnquiryQty</summary>
        public static bool ValiteItemMaxEnquiryQty(EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, out string ErroMsg) { throw NotInBuild("ValiteItemMaxEnquiryQty"); }

        /// <summary>APPService/APPWCFService.cs:542 in VipOpenCardByPaidFlag</summary>
        public static void VipOpenCardByPaidFlag(VipMEntity vipMEntity, string OperId, string today, ref double vipReturnAmt, ref double vipFinalAmt, ref double VipReturnIntegral, ref double vipFinalIntegral, ref string vipGiftTicketIds) { throw NotInBuild("VipOpenCardByPaidFlag"); }

        /// <summary>ShopService/ShopWCFService.6.cs:101 in VipPointExchange</summary>
        public static bool VipPointExchange(string VipId, string BranchId, string OperId, VipPointPromotionEntity PromotionObj, string RTSheetId, List<GiftItem> gift) { throw NotInBuild("VipPointExchange"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1007 in VipProInfoById</summary>
        public static Dictionary<string,string> VipProInfoById(string VipId) { throw NotInBuild("VipProInfoById"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1048 in VipSettleExec</summary>
        public static bool VipSettleExec(XElement VipSettleXml) { throw NotInBuild("VipSettleExec"); }

        /// <summary>ShopService/ShopWCFService.5.cs:940 in WcfIsExistsNoUseSheet</summary>
        public static bool WcfIsExistsNoUseSheet(string BranchId) { throw NotInBuild("WcfIsExistsNoUseSheet"); }

        private static NotSupportedException NotInBuild(string member)
        {
            return new NotSupportedException("BaseInfoServ." + member + ": 本版本不含此数据方法 (its query is not in this build)");
        }
    }
}
