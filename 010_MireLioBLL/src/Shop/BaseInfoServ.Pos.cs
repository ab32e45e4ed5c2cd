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
    /// <summary>BaseInfoServ: branches and MAC addresses, operators, POS flows and handovers, online orders, SQL sent by the POS.</summary>
    public partial class BaseInfoServ
    {
        /// <summary>ShopService/ShopWCFService.4.cs:188 in AddMacAddReq</summary>
        public static string AddMacAddReq(string macAddr, string operId, string branchId, string branchName) { throw NotInBuild("AddMacAddReq"); }

        /// <summary>Finance/FinanceService.cs:47 in doOFSql</summary>
        public static System.IO.Stream doOFSql(FinanceEntity entity) { throw NotInBuild("doOFSql"); }

        /// <summary>ShopService/ShopWCFService.6.cs:408 in GetAuthOperatorByType</summary>
        public static DataTable GetAuthOperatorByType(string type, string branchId, string operId) { throw NotInBuild("GetAuthOperatorByType"); }

        /// <summary>ShopService/O2OShopWCFService.cs:63 in getCustomInfo</summary>
        public static DataTable getbranchCustomInfo(string macAddr) { throw NotInBuild("getbranchCustomInfo"); }

        /// <summary>ShopService/ShopWCFService.3.cs:411 in GetBranchEntityListByAround</summary>
        public static DataSet GetBranchEntityByAround(string posStorageId, string BranchId, string BranchName) { throw NotInBuild("GetBranchEntityByAround"); }

        /// <summary>ShopService/ShopWCFService.svc.cs:591 in GetCashStatistics</summary>
        public static DataTable GetCashStatistics(string OperId, string BeginDate, string EndDate, string BranchId) { throw NotInBuild("GetCashStatistics"); }

        /// <summary>ShopService/ShopWCFService.4.cs:1000 in GetDCBranchListByParam</summary>
        public static DataTable GetDCBranchListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam) { throw NotInBuild("GetDCBranchListByParam"); }

        /// <summary>PosApi/Controllers/OnlineController.cs:275 in GetErrorOnlineStatus</summary>
        public static string GetErrorOnlineStatus(string sheet_no) { throw NotInBuild("GetErrorOnlineStatus"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1038 in GetFirstTranToXml</summary>
        public static DataSet GetFirstTranToXml(string sqlStr) { throw NotInBuild("GetFirstTranToXml"); }

        /// <summary>ShopService/O2OShopWCFService.cs:80 in getCustomInfo</summary>
        public static DataTable getheadCustomInfo() { throw NotInBuild("getheadCustomInfo"); }

        /// <summary>Finance/FinanceService.cs:38 in getinterfacedata</summary>
        public static System.IO.Stream getinterfacedata(string branchNo, string endDate, string memo, string mode, string sheetno, string sheetType, string startDate) { throw NotInBuild("getinterfacedata"); }

        /// <summary>OnMobine/MobileService.cs:70 in LoginIn</summary>
        public static string GetIsHasGrant(string Id, ref string Error) { throw NotInBuild("GetIsHasGrant"); }

        /// <summary>OnMobine/MobileService.cs:190 in GetLatelyDate</summary>
        public static DataTable GetLatelyDate(string operId) { throw NotInBuild("GetLatelyDate"); }

        /// <summary>ShopService/ShopWCFService.4.cs:500 in GetOnLineCount</summary>
        public static void GetOnLineCount(string BranchId, string OperDate, ref int orderCount, ref int returnOrderCount) { throw NotInBuild("GetOnLineCount"); }

        /// <summary>ShopService/ShopWCFService.3.cs:594 in GetPosFlow</summary>
        public static SysSettingEntity GetPosFlow(string branchId, string posId) { throw NotInBuild("GetPosFlow"); }

        /// <summary>PosApi/Controllers/RetailController.cs:488 in GetPosHandoverClass</summary>
        public static DataSet GetPosHandoverClass(string OperId, string DutyTime, string BranchId) { throw NotInBuild("GetPosHandoverClass"); }

        /// <summary>PosApi/Controllers/RetailController.cs:475 in GetPosHandoverDay</summary>
        public static DataSet GetPosHandoverDay(string OperId, string BeginDate, string EndDate, string BranchId) { throw NotInBuild("GetPosHandoverDay"); }

        /// <summary>ShopService/ShopWCFService.6.cs:156 in GetPosTransInfo</summary>
        public static string GetPosTransInfo() { throw NotInBuild("GetPosTransInfo"); }

        /// <summary>ShopService/ShopWCFService.5.cs:1159 in GetRedStateFlag</summary>
        public static bool GetRedStateFlag(string sheetId, ref string msg) { throw NotInBuild("GetRedStateFlag"); }

        /// <summary>ShopService/ShopWCFService.5.cs:50 in GetTableBySql</summary>
        public static DataTable GetTableBySql(Dictionary<string, string> searchParam) { throw NotInBuild("GetTableBySql"); }

        /// <summary>ShopService/ShopWCFService.6.cs:190 in GetWXReturnPayInfo</summary>
        public static DataSet GetWXReturnPayInfo(string sheetId) { throw NotInBuild("GetWXReturnPayInfo"); }

        /// <summary>ShopService/ShopWCFService.4.cs:285 in updateBranchMac</summary>
        public static bool isUpdateBranchMac(string macAddr, string BranchId) { throw NotInBuild("isUpdateBranchMac"); }

        /// <summary>ShopService/ShopWCFService.4.cs:199 in MacAddrIsApproving</summary>
        public static string MacAddrIsApproving(string localMacAddrList) { throw NotInBuild("MacAddrIsApproving"); }

        /// <summary>ShopService/ShopWCFService.4.cs:412 in SelectRetailIndent</summary>
        public static DataTable SelectRetailIndent(string O2OId, string BranchIds) { throw NotInBuild("SelectRetailIndent"); }

        /// <summary>ShopService/ShopWCFService.4.cs:431 in SelectRetailIndentEntry</summary>
        public static DataTable SelectRetailIndentEntry(string SheetId) { throw NotInBuild("SelectRetailIndentEntry"); }

        /// <summary>ShopService/ShopWCFService.6.cs:431 in SendAuthCode</summary>
        public static int SendAuthCode(string OperId, string VipId, string VerCode, string BranchName, string MessageType, string OperateTypeName) { throw NotInBuild("SendAuthCode"); }

        /// <summary>OnMobine/MobileService.cs:97 in LoginIn</summary>
        public static string UpdateLoginStr(string OperId) { throw NotInBuild("UpdateLoginStr"); }

        /// <summary>ShopService/ShopWCFService.4.cs:738 in updateOnLineStatus</summary>
        public static bool updateOnLineStatus(string Ids, string Flag, string BranchMo, bool isNew, ref string retailId, string Memo, string PosId) { throw NotInBuild("updateOnLineStatus"); }

        /// <summary>ShopService/ShopWCFService.4.cs:806 in updatePayment</summary>
        public static bool updatePayment(string Ids) { throw NotInBuild("updatePayment"); }

        /// <summary>ShopService/ShopWCFService.4.cs:750 in updateRefundOnLineStatus</summary>
        public static bool updateRefundOnLineStatus(string Ids, string Flag, string BranchMo) { throw NotInBuild("updateRefundOnLineStatus"); }
    }
}
