/*
 * Wraps the server's retail endpoints under /posapi/Retail for the client: each method sends one
 * request through HttpUtility and unwraps an ApiResponse envelope. The GET methods build a
 * "key=value&..." string, pass it to SignHelper.Sign, and put the same pairs plus sign after
 * ClientGlobal.BaseAddress. The three POST methods instead serialize a request object as the JSON
 * body and add no sign. Every method throws an Exception carrying the server's Message when Code
 * is not 10, and otherwise returns Data unchanged. The only shared state read is
 * ClientGlobal.BaseAddress, which is read again on each call.
 */
using ElleRio;
using ElleRio.Api;
using ElleRio.Sheet;
using CybeLix.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace CybeLix.Client
{
    public partial class ClientApi
    {
        public DataTable GetVipDepositFlow(string BranchId, string str, string dtStart, string dtEnd)
        {
            // BaseAddress is read fresh on every call rather than cached, so a change to it
            // applies from the next request on; the endpoint path is appended directly after it.
            var baseUrl = ClientGlobal.BaseAddress;
            // The signed text and the query string list the same four pairs, in the same order,
            // with the same values. If a parameter is added, renamed or reordered, it must change
            // in both strings alike, or the sign will not match the query the server receives.
            var sign = SignHelper.Sign($"BranchId={BranchId}&str={str}&dtStart={dtStart}&dtEnd={dtEnd}");
            var url = $"{baseUrl}/posapi/Retail/GetVipDepositFlow?BranchId={BranchId}&str={str}&dtStart={dtStart}&dtEnd={dtEnd}&sign={sign}";
            // The call waits for the reply text; 30000 is the second argument on every GET in this
            // class, and any failure raised inside HttpUtility.Get passes straight out of this
            // method.
            var result = HttpUtility.Get(url, 30000);
            // FloatParseHandling.Decimal makes Json.NET read JSON numbers with a fraction as
            // decimal instead of double. For example, 0.1 reaches the table as exactly 0.1 rather
            // than as the nearest binary double, which keeps money sums exact when rows are added
            // up.
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            // Only Code 10 counts as success. Any other code becomes a plain Exception holding the
            // server's Message, so callers see a refusal as an exception, not as an empty table.
            if (response.Code != 10)
                throw new Exception(response.Message);
            // Data is returned exactly as deserialized; nothing here checks that a table came back
            // or that it has rows.
            return response.Data;
        }
        public DataTable SearchRetailByPrint(string SheetId, string BeginDate, string EndDate, string BranchNo, bool IsHasReturnRetail, string OperId, string SheetType, bool IsOnlineOrder, string POSId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The two bool arguments are interpolated with bool.ToString, so they travel as "True"
            // or "False" in both the sign and the URL. For example, IsHasReturnRetail=true and
            // IsOnlineOrder=false give "...&IsHasReturnRetail=True&...&IsOnlineOrder=False&..." in
            // both places. All nine pairs are signed in the order written, and the URL repeats
            // that order.
            var sign = SignHelper.Sign($"SheetId={SheetId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchNo={BranchNo}&IsHasReturnRetail={IsHasReturnRetail}&OperId={OperId}&SheetType={SheetType}&IsOnlineOrder={IsOnlineOrder}&POSId={POSId}");
            var url = $"{baseUrl}/posapi/Retail/SearchRetailByPrint?SheetId={SheetId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchNo={BranchNo}&IsHasReturnRetail={IsHasReturnRetail}&OperId={OperId}&SheetType={SheetType}&IsOnlineOrder={IsOnlineOrder}&POSId={POSId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The envelope is read with the decimal settings above, so fractional columns in the
            // returned table hold decimal values.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetRetailItemTableBySheet(string SheetId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // A single pair is signed. For example, SheetId "R001" gives the signed text
            // "SheetId=R001" and the query "?SheetId=R001&sign=..." on the
            // GetRetailItemTableBySheet path.
            var sign = SignHelper.Sign($"SheetId={SheetId}");
            var url = $"{baseUrl}/posapi/Retail/GetRetailItemTableBySheet?SheetId={SheetId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetRetailPayTableBySheet(string SheetId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // This uses the same single-pair signing as the item lookup above. The sign input
            // "SheetId=..." is identical, so only the endpoint name in the URL tells these calls
            // apart.
            var sign = SignHelper.Sign($"SheetId={SheetId}");
            var url = $"{baseUrl}/posapi/Retail/GetRetailPayTableBySheet?SheetId={SheetId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetRetailCustomerTableBySheet(string SheetId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The customer lookup signs and sends exactly what the item and pay lookups do; only
            // the path segment differs.
            var sign = SignHelper.Sign($"SheetId={SheetId}");
            var url = $"{baseUrl}/posapi/Retail/GetRetailCustomerTableBySheet?SheetId={SheetId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetRetailTableBySheet(string SheetId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // This is the fourth lookup keyed only by SheetId. For the same sheet, its sign equals
            // the sign of the three calls above.
            var sign = SignHelper.Sign($"SheetId={SheetId}");
            var url = $"{baseUrl}/posapi/Retail/GetRetailTableBySheet?SheetId={SheetId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public bool IsExistEvtatixRetail(string EvtatixId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The key is "EvtatixId". The key text is part of the signed string, so it must stay
            // spelled exactly as the server expects.
            var sign = SignHelper.Sign($"EvtatixId={EvtatixId}");
            var url = $"{baseUrl}/posapi/Retail/IsExistEvtatixRetail?EvtatixId={EvtatixId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The envelope is read as ApiResponse<bool>. With Code 10, Data is the answer. Any
            // other code throws rather than returning false, so callers must handle a thrown
            // exception separately from a false result.
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 判断协电单退货写入是否成功
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool IsExistEvtatixReturnRetail(string Id)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // Here the key is "Id", not the "EvtatixId" used by the neighbouring calls. Because
            // the key text is signed, changing it would change both the sign and the query the
            // server parses.
            var sign = SignHelper.Sign($"Id={Id}");
            var url = $"{baseUrl}/posapi/Retail/IsExistEvtatixReturnRetail?Id={Id}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetEvtatixRetailEntryTableById(string EvtatixId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // This lookup and the two that follow sign the identical text "EvtatixId=..."; they
            // differ only in the endpoint path.
            var sign = SignHelper.Sign($"EvtatixId={EvtatixId}");
            var url = $"{baseUrl}/posapi/Retail/GetEvtatixRetailEntryTableById?EvtatixId={EvtatixId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetEvtatixRetailTableById(string EvtatixId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign($"EvtatixId={EvtatixId}");
            // The request shape is the same as the entry lookup above. Only the result table the
            // server chooses for this path differs.
            var url = $"{baseUrl}/posapi/Retail/GetEvtatixRetailTableById?EvtatixId={EvtatixId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetEvtatixRetailItemTableByEvtatixId(string EvtatixId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign($"EvtatixId={EvtatixId}");
            // This is the third EvtatixId-keyed table call. Its parameter is named EvtatixId like
            // the others, and the signing is the same.
            var url = $"{baseUrl}/posapi/Retail/GetEvtatixRetailItemTableByEvtatixId?EvtatixId={EvtatixId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 获取退货兑换券信息
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        public DataTable GetReturnMoneyById(string SheetId, string branchs)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // branchs goes into the sign and the URL as the same raw text, so whatever list format
            // the caller passes is signed exactly as given. SheetId comes first in both strings.
            var sign = SignHelper.Sign($"SheetId={SheetId}&branchs={branchs}");
            var url = $"{baseUrl}/posapi/Retail/GetReturnMoneyById?SheetId={SheetId}&branchs={branchs}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 通过搜索历史退货ID拿到退货单结果
        /// </summary>
        /// <param name="RetailId"></param>
        /// <param name="StorageId"></param>
        /// <returns></returns>
        public DataTable WcfSearchReturnRetail(string RetailId, string StorageId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // There are two pairs, RetailId then StorageId. This order is both the order signed
            // and the order sent, and swapping them in only one string would break the match.
            var sign = SignHelper.Sign($"RetailId={RetailId}&StorageId={StorageId}");
            var url = $"{baseUrl}/posapi/Retail/WcfSearchReturnRetail?RetailId={RetailId}&StorageId={StorageId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 获取退货可用微信兑换券信息
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public DataTable GetWXReturnPayInfo(string sheetId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The key is lower-case "sheetId" here, unlike the "SheetId" of the sheet lookups. The
            // signed text keeps that case, so normalizing it would change the sign.
            var sign = SignHelper.Sign($"sheetId={sheetId}");
            var url = $"{baseUrl}/posapi/Retail/GetWXReturnPayInfo?sheetId={sheetId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetSaleDetail(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId, string ItemId, string AssistantId, string ItemClsId, string ClsLevel, string ComboFlag)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // Ten pairs are signed. A filter that is empty or null still appears as "Key=" in both
            // strings, because interpolating null yields an empty string. For example, ItemId null
            // gives "&ItemId=&", so every key is sent on every call.
            var sign = SignHelper.Sign($"OperId={OperId}&CashierId={CashierId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&ItemId={ItemId}&AssistantId={AssistantId}&ItemClsId={ItemClsId}&ClsLevel={ClsLevel}&ComboFlag={ComboFlag}");
            var url = $"{baseUrl}/posapi/Retail/GetSaleDetail?OperId={OperId}&CashierId={CashierId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&ItemId={ItemId}&AssistantId={AssistantId}&ItemClsId={ItemClsId}&ClsLevel={ClsLevel}&ComboFlag={ComboFlag}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetDutyTimeBeginEndDate(string BeginDutyTime, string EndDutyTime, string OperId, string BranchId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The duty times arrive as strings the caller has already formatted. They are signed
            // and sent as given, with no parsing or checking of the range.
            var sign = SignHelper.Sign($"BeginDutyTime={BeginDutyTime}&EndDutyTime={EndDutyTime}&OperId={OperId}&BranchId={BranchId}");
            var url = $"{baseUrl}/posapi/Retail/GetDutyTimeBeginEndDate?BeginDutyTime={BeginDutyTime}&EndDutyTime={EndDutyTime}&OperId={OperId}&BranchId={BranchId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetSaleSum(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // GetSaleSum and GetSaleSumByAssistant sign the same five pairs in the same order;
            // only the endpoint path separates their results.
            var sign = SignHelper.Sign($"OperId={OperId}&CashierId={CashierId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}");
            var url = $"{baseUrl}/posapi/Retail/GetSaleSum?OperId={OperId}&CashierId={CashierId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetSaleSumByAssistant(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The parameter list and signing match GetSaleSum exactly, so a change to one usually
            // means the same change to the other.
            var sign = SignHelper.Sign($"OperId={OperId}&CashierId={CashierId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}");
            var url = $"{baseUrl}/posapi/Retail/GetSaleSumByAssistant?OperId={OperId}&CashierId={CashierId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataTable GetCashierDaysum(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // These are the same four pairs as GetPosHandoverDay below, but this call unwraps a
            // single DataTable instead of a DataSet.
            var sign = SignHelper.Sign($"OperId={OperId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}");
            var url = $"{baseUrl}/posapi/Retail/GetCashierDaysum?OperId={OperId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataSet GetPosHandoverDay(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign($"OperId={OperId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}");
            var url = $"{baseUrl}/posapi/Retail/GetPosHandoverDay?OperId={OperId}&BeginDate={BeginDate}&EndDate={EndDate}&BranchId={BranchId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // ApiResponse<DataSet> lets the server return several tables in one envelope. Json.NET
            // builds one DataTable per property of the JSON object, named after that property, and
            // the caller picks tables from the set.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // DutyTime is a caller-formatted string. The four pairs are signed in the order
            // BranchId, StorageId, DutyTime, OperId, and that order must match the URL.
            var sign = SignHelper.Sign($"BranchId={BranchId}&StorageId={StorageId}&DutyTime={DutyTime}&OperId={OperId}");
            var url = $"{baseUrl}/posapi/Retail/GetUserClassInfo?BranchId={BranchId}&StorageId={StorageId}&DutyTime={DutyTime}&OperId={OperId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        public DataSet GetPosHandoverClass(string OperId, string DutyTime, string BranchId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // There are three pairs, with DutyTime between OperId and BranchId. The result is a
            // DataSet, like GetPosHandoverDay.
            var sign = SignHelper.Sign($"OperId={OperId}&DutyTime={DutyTime}&BranchId={BranchId}");
            var url = $"{baseUrl}/posapi/Retail/GetPosHandoverClass?OperId={OperId}&DutyTime={DutyTime}&BranchId={BranchId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 更新O2O订单状态
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public UpdateOnDeliveryStatusResponse UpdateOnDeliveryStatus(UpdateOnDeliveryStatusRequest request)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // POST calls carry no query string and no sign. The whole request object is serialized
            // to JSON and sent as the body.
            var url = $"{baseUrl}/posapi/Retail/UpdateOnDeliveryStatus";
            var bodyJson = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, bodyJson, 30000);
            // No JsonSerializerSettings are passed, so fractional numbers in this response use
            // Json.NET's default double parsing, not the decimal handling of the GET calls.
            var response = JsonConvert.DeserializeObject<ApiResponse<UpdateOnDeliveryStatusResponse>>(result);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 通过退货单ID获取销售小票数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RetailEntity GetRetailEntityById(string id)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // This uses single-pair signing with the key "id" in lower case.
            var sign = SignHelper.Sign($"id={id}");
            var url = $"{baseUrl}/posapi/Retail/GetRetailEntityById?id={id}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Unlike the table calls, the result binds to a typed RetailEntity. JSON fields the
            // type has no member for are ignored, and members with no matching field keep their
            // defaults.
            var response = JsonConvert.DeserializeObject<ApiResponse<RetailEntity>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 单据生成后修改单据支付信息里面的(批发相关)
        /// </summary>
        /// <returns></returns>
        public string InsertRetailPayInfoByPick(InsertRetailPayInfoByPickRequest request)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            var url = $"{baseUrl}/posapi/Retail/InsertRetailPayInfoByPick";
            // The request object is serialized with Json.NET defaults; its property names become
            // the JSON keys the server reads.
            var bodyJson = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, bodyJson, 30000);
            // The string in Data is returned unchanged; this method does not interpret it.
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(result);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 更新销售单退货单ID
        /// </summary>
        /// <returns></returns>
        public bool UpdateStateByReturnId(UpdateStateByReturnIdRequest request)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            var url = $"{baseUrl}/posapi/Retail/UpdateStateByReturnId";
            // The request body is built the same way as in the other POST calls, with no sign and
            // no query string.
            var bodyJson = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, bodyJson, 30000);
            // With Code 10, a false Data comes back as false. Only a non-10 code throws, so
            // callers must check the returned value as well as catch exceptions.
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 获取发货单明细
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        public DataTable GetDeliveryNoteEntryById(string SheetId, string branchs)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The SheetId/branchs signing is the same as in GetReturnMoneyById; only the endpoint
            // path differs.
            var sign = SignHelper.Sign($"SheetId={SheetId}&branchs={branchs}");
            var url = $"{baseUrl}/posapi/Retail/GetDeliveryNoteEntryById?SheetId={SheetId}&branchs={branchs}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 查询订单信息
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        public DataTable GetRetailIndentEntityById(string SheetId, string branchs)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // The same pair and order are used as in the delivery-note and return-money calls, so
            // for the same inputs all three produce the same sign.
            var sign = SignHelper.Sign($"SheetId={SheetId}&branchs={branchs}");
            var url = $"{baseUrl}/posapi/Retail/GetRetailIndentEntityById?SheetId={SheetId}&branchs={branchs}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 判断此单号是否重复，或线上单或协电单
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        public string IsExistRetailId(string sheetId, double Amount, string VipId)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // Amount is formatted once with the invariant culture, so the sign and the URL carry the
            // same text, with a point for decimals as the server reads it.
            var amountText = Amount.ToString(CultureInfo.InvariantCulture);
            // Here sheetId is lower-case in the key. With sheetId "A1", Amount 12.5 and an empty
            // VipId, the signed text is "sheetId=A1&Amount=12.5&VipId=". A whole amount such as
            // 100 is written "100", with no decimal part.
            var sign = SignHelper.Sign($"sheetId={sheetId}&Amount={amountText}&VipId={VipId}");
            var url = $"{baseUrl}/posapi/Retail/IsExistRetailId?sheetId={sheetId}&Amount={amountText}&VipId={VipId}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // Data is read as a string, not a bool. It is returned unchanged, and any meaning in
            // its value is left to the caller.
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
        /// <summary>
        /// 获取自动单号
        /// </summary>
        /// <returns></returns>
        public DataTable GetRetailSheetNo(string leftsheetNo, DateTime operDate)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // operDate is a DateTime interpolated with its default ToString, so its text follows
            // the current culture's date and time format. The sign and the URL still agree,
            // because both use the same interpolation within one call.
            var sign = SignHelper.Sign($"leftsheetNo={leftsheetNo}&operDate={operDate}");
            var url = $"{baseUrl}/posapi/Retail/GetRetailSheetNo?leftsheetNo={leftsheetNo}&operDate={operDate}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The returned table is read with decimal float handling, like the other table calls.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 通过单号来获取支付宝支付的信息
        /// </summary>
        /// <returns></returns>
        public List<ZFBRetailEntryEntity> GetZFBRetailEntry(string SheetId, string PayType)
        {
            var baseUrl = ClientGlobal.BaseAddress;
            // There are two pairs, SheetId then PayType, both placed as raw text in the sign and
            // the URL.
            var sign = SignHelper.Sign($"SheetId={SheetId}&PayType={PayType}");
            var url = $"{baseUrl}/posapi/Retail/GetZFBRetailEntry?SheetId={SheetId}&PayType={PayType}&sign={sign}";
            var result = HttpUtility.Get(url, 30000);
            var settings = new JsonSerializerSettings
            {
                FloatParseHandling = FloatParseHandling.Decimal
            };
            // The envelope's Data is a JSON array bound to List<ZFBRetailEntryEntity>, so an empty
            // array yields an empty list.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<ZFBRetailEntryEntity>>>(result, settings);
            if (response.Code != 10)
                throw new Exception(response.Message);
            return response.Data;
        }
    }
}
