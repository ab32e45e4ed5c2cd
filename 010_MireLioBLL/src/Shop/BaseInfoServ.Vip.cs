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
    /// <summary>BaseInfoServ: VIP, cards, points, gift tickets, vouchers, deposits.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>ShopService/ShopWCFService.svc.cs:564 in ChangeVipCardByBak</summary>
        public static int ChangeVipCardByBak(string NewVipId, string OldVipId, string Integral, string DispenseBranch, string OperId, string BalanceAmt, string Num1) { throw NotInBuild("ChangeVipCardByBak"); }

        /// <summary>ShopService/ShopWCFService.4.cs:876 in CutoverVipInfo</summary>
        public static string CutoverVipInfo(string key) { throw NotInBuild("CutoverVipInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:227 in ExistsVoucherId</summary>
        public static bool ExistsVoucherId(string table, string voucherId, string SheetId) { throw NotInBuild("ExistsVoucherId"); }

        /// <summary>ShopService/ShopWCFService.3.cs:430 in GetGiftCertificateEntity</summary>
        public static DataSet GetGiftCertificateEntity(string GiftCardNo, string GiftTicketType) { throw NotInBuild("GetGiftCertificateEntity"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1222 in GetGiftTicket</summary>
        public static List<GiftTicketClsEntity> GetGiftTicket(string VipId, string BranchId) { throw NotInBuild("GetGiftTicket"); }

        /// <summary>OnMobine/MobileService.cs:113 in LoginIn</summary>
        public static string GetPwdStr(string operId) { throw NotInBuild("GetPwdStr"); }

        /// <summary>ShopService/ShopWCFService.5.cs:993 in GetRetailByDeposit</summary>
        public static DataTable GetRetailByDeposit(string SheetId) { throw NotInBuild("GetRetailByDeposit"); }

        /// <summary>ShopService/ShopWCFService.4.cs:835 in GetVipByInputStr</summary>
        public static DataTable GetVipByInputStr(string key, bool isIdentity, bool isNotByName, string Retail_Vip_ReaderCardFlag, string arg) { throw NotInBuild("GetVipByInputStr"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:700 in GetVipConsumeItemDaySum</summary>
        public static int GetVipConsumeItemDaySum(string VipId, string ItemId) { throw NotInBuild("GetVipConsumeItemDaySum"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1365 in GetVipCostUserCount</summary>
        public static DataTable GetVipCostUserCount(string sheetNo, ref string errorStr) { throw NotInBuild("GetVipCostUserCount"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1027 in GetVipDayMonthRetailNum</summary>
        public static void GetVipDayMonthRetailNum(bool isGift, string ItemId, string Barcode, string VipId, string PromotionId, out double VipDayLimitNum, out double VipMonthLimitNum, out double VipBetweenLimitNum, out int LimitedTimes) { throw NotInBuild("GetVipDayMonthRetailNum"); }

        /// <summary>ShopService/ShopWCFService.5.cs:998 in GetVipDepositFlow</summary>
        public static DataTable GetVipDepositFlow(string BranchId, string str, string dtStart, string dtEnd) { throw NotInBuild("GetVipDepositFlow"); }

        /// <summary>ShopService/ShopWCFService.3.cs:532 in GetVipInfoByIdInBak</summary>
        public static DataTable GetVipInfoByIdInBak(string VipId) { throw NotInBuild("GetVipInfoByIdInBak"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1241 in GetVipList</summary>
        public static DataSet GetVipList(string where) { throw NotInBuild("GetVipList"); }

        /// <summary>ShopService/ShopWCFService.4.cs:858 in GetVipOldByInputStr</summary>
        public static DataTable GetVipOldByInputStr(string key) { throw NotInBuild("GetVipOldByInputStr"); }

        /// <summary>ShopService/ShopWCFService.6.cs:116 in GetVipPointList</summary>
        public static DataSet GetVipPoint(string VipId, string BranchId) { throw NotInBuild("GetVipPoint"); }

        /// <summary>ShopService/ShopWCFService.6.cs:147 in GetVipPointTip</summary>
        public static string GetVipPointTip(string VipId, string BranchId) { throw NotInBuild("GetVipPointTip"); }

        /// <summary>ShopService/ShopWCFService.5.cs:988 in GetVipRetailIndentByStr</summary>
        public static DataTable GetVipRetailIndentByStr(string str, out string VipId) { throw NotInBuild("GetVipRetailIndentByStr"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:705 in GetVipTimesOnRechargeScheme</summary>
        public static int GetVipTimesOnRechargeScheme(string VipId, string ItemId) { throw NotInBuild("GetVipTimesOnRechargeScheme"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1154 in GetVoucherListByParam</summary>
        public static DataTable GetVoucherListByParam(Dictionary<string, string> searchParam) { throw NotInBuild("GetVoucherListByParam"); }

        /// <summary>ShopService/ShopWCFService.5.cs:67 in GetVoucherTable</summary>
        public static DataTable GetVoucherTable(Dictionary<string, string> selectParam) { throw NotInBuild("GetVoucherTable"); }

        /// <summary>ShopService/ShopWCFService.5.cs:880 in GiftUseById</summary>
        public static string GiftUseById(List<string> GiftList, string VipId, string retailSheetId) { throw NotInBuild("GiftUseById"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1154 in IsPosVoucherHasQuote</summary>
        public static bool IsPosVoucherHasQuote(string sheetType, string voucherId, ref string msg) { throw NotInBuild("IsPosVoucherHasQuote"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:239 in MergeVipCard</summary>
        public static int MergeVipCard(string MainVipId, string MainVipBalance, string ChildVipIds, string BranchId, string OperId, string DutyTime) { throw NotInBuild("MergeVipCard"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:264 in OpenNoneMatterCard</summary>
        public static VipMEntity OpenNoneMatterCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds) { throw NotInBuild("OpenNoneMatterCard"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:259 in OpenVipCard</summary>
        public static bool OpenVipCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds) { throw NotInBuild("OpenVipCard"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1262 in ReturnVipConsumeItem</summary>
        public static bool ReturnVipConsumeItem(string VipId, string OperId, string OperBranchId, List<VipConsumeItemEntity> returnList) { throw NotInBuild("ReturnVipConsumeItem"); }

        /// <summary>ShopService/ShopWCFService.5.cs:869 in saveGiftTicketActivityEntry</summary>
        public static bool saveGiftTicketActivityEntry(List<PromotionGiftEntity> pGiftEntityList, List<RetailEntryEntity> retailEntityList, string flag) { throw NotInBuild("saveGiftTicketActivityEntry"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:575 in UpdateVipBalanceByIC</summary>
        public static void UpdateVipBalanceByIC(string vipId, double Balance, string Ebalance) { throw NotInBuild("UpdateVipBalanceByIC"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1058 in UploadDeposit</summary>
        public static bool UploadDeposit(DepositEntity depositObj) { throw NotInBuild("UploadDeposit"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:254 in UploadPaidVip</summary>
        public static bool UploadPaidVip(VipMEntity vip, string operId, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds) { throw NotInBuild("UploadPaidVip"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1272 in ValidateRechargeScheme</summary>
        public static bool ValidateRechargeScheme(string RechargeSchemeId) { throw NotInBuild("ValidateRechargeScheme"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:516 in ValidateUnDepositItem</summary>
        public static bool ValidateUnDepositItem(string SchemeId, string BranchId, string VipId) { throw NotInBuild("ValidateUnDepositItem"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:692 in ValidateVipRetailByItem</summary>
        public static int ValidateVipRetailByItem(string VipId, string ItemId) { throw NotInBuild("ValidateVipRetailByItem"); }

        /// <summary>APPService/APPWCFService.cs:542 in VipOpenCardByPaidFlag</summary>
        public static void VipOpenCardByPaidFlag(VipMEntity vipMEntity, string OperId, string today, ref double vipReturnAmt, ref double vipFinalAmt, ref double VipReturnIntegral, ref double vipFinalIntegral, ref string vipGiftTicketIds) { throw NotInBuild("VipOpenCardByPaidFlag"); }

        /// <summary>ShopService/ShopWCFService.6.cs:101 in VipPointExchange</summary>
        public static bool VipPointExchange(string VipId, string BranchId, string OperId, VipPointPromotionEntity PromotionObj, string RTSheetId, List<GiftItem> gift) { throw NotInBuild("VipPointExchange"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1007 in VipProInfoById</summary>
        public static Dictionary<string,string> VipProInfoById(string VipId) { throw NotInBuild("VipProInfoById"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1048 in VipSettleExec</summary>
        public static bool VipSettleExec(XElement VipSettleXml) { throw NotInBuild("VipSettleExec"); }
    }
}
