/*
 * Wraps the server's posapi Retail and Sheet endpoints as blocking calls that return typed lists,
 * tables, data sets, strings or flags. Most methods follow one path: read
 * ClientGlobal.BaseAddress, build the query text, sign that same text with SignHelper.Sign, send a
 * GET with the result appended as sign, then unwrap an ApiResponse envelope. The POST methods
 * instead serialize a request object or dictionary into the body and attach no sign. Every method
 * treats Code 10 as success and throws an Exception carrying the server's Message otherwise, so
 * callers only ever see failures as exceptions. The base address is read fresh on each call, and
 * no other state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleRio;
using ElleRio.Api;
using System.Data;
using ElleRio.BaseInfo;
using Newtonsoft.Json;
using ElleRio.Sheet;
using Quanerel.Core;

namespace CybeLix.Client
{
    public partial class ClientApi
    {
        /// <summary>
        /// Fetches the pay lines for one retail record by id. It returns response.Data as
        /// deserialized, with no further check, so an absent Data field reaches the caller as null
        /// rather than as an empty list.
        /// </summary>
        public List<RetailPayEntity> GetTkRetailPayListById(string id)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // The signed text is the query string without its sign pair, prefixed by an empty
            // string. For id "A1" it is "id=A1". The same pair, in the same order, is written into
            // the URL so the server can rebuild the text it verifies. Values are inserted as they
            // are, without URL encoding, in both places.
            var sign = SignHelper.Sign(string.Format("{0}id={1}", "", id));
            var url = string.Format("{0}/posapi/Retail/GetTkRetailPayListById?id={1}&sign={2}", baseAddress, id, sign);

            // Blocks the calling thread until the response arrives. Every GET and POST in this
            // class passes the same 30000 value as the HttpUtility timeout argument.
            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            // Reading JSON fractions as decimal keeps amounts such as 0.1 exact wherever Json.NET
            // picks a numeric type itself, as it does for DataTable columns. The POST methods
            // below deserialize without this setting.
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<List<RetailPayEntity>>>(result, setting);
            // Code 10 is the only success value. For any other code, the server's Message becomes
            // the exception text and any Data is discarded.
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Returns currency records wrapped in a SyncListResponse. flowId, key and branchId are
        /// only forwarded, so what they select is decided on the server.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.CurrencyEntity> GetCurrencyEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // The order flowId, key, branchId here must match the order in the URL below. For
            // flowId 5, key "k" and branchId "01", the signed text is
            // "flowId=5&key=k&branchId=01".
            var sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId));
            var url = string.Format("{0}/posapi/Retail/GetCurrencyEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.CurrencyEntity>>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Same three-parameter signed GET as GetCurrencyEntityList, sent to the POS template
        /// endpoint and returning POSTemplateEntity items.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.POSTemplateEntity> GetPOSTemplateEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId));
            var url = string.Format("{0}/posapi/Retail/GetPOSTemplateEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.POSTemplateEntity>>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Same three-parameter signed GET, returning invoice print template entries in a
        /// SyncListResponse.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.InvoicePrintTemplateEntity> GetInvoicePrintTemplateEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId));
            var url = string.Format("{0}/posapi/Retail/GetInvoicePrintTemplateEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.InvoicePrintTemplateEntity>>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Takes no arguments and returns the server's JMDRetailEntity list as sent.
        /// </summary>
        public List<JMDRetailEntity> GetJMDRetailEntity()
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // With no parameters, "{0}" filled with "" yields an empty string, so no request data
            // goes into this sign.
            var sign = SignHelper.Sign(string.Format("{0}", ""));
            // The query starts with "?&" because the sign pair is appended after an empty
            // parameter list.
            var url = string.Format("{0}/posapi/Retail/GetJMDRetailEntity?&sign={1}", baseAddress, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Sheet.JMDRetailEntity>>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Signs and sends only flowId. The returned SyncListResponse carries RetailSynEntity items
        /// from the Sheet namespace.
        /// </summary>
        public SyncListResponse<ElleRio.Sheet.RetailSynEntity> GetRetailSynEntity(int flowId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}flowId={1}", "", flowId));
            var url = string.Format("{0}/posapi/Retail/GetRetailSynEntity?flowId={1}&sign={2}", baseAddress, flowId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.Sheet.RetailSynEntity>>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Unlike GetRetailSynEntity, this returns a plain list selected by rndSeed, branchId and
        /// key. The signature covers all three values in that order.
        /// </summary>
        public List<RetailSynEntity> GetRetailSynEntityFromBranch(string rndSeed, string branchId, string key)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}rndSeed={1}&branchId={2}&key={3}", "", rndSeed, branchId, key));
            var url = string.Format("{0}/posapi/Retail/GetRetailSynEntityFromBranch?rndSeed={1}&branchId={2}&key={3}&sign={4}", baseAddress, rndSeed, branchId, key, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Sheet.RetailSynEntity>>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Returns the server's boolean for the scheme, branch and VIP ids. A false answer arrives
        /// as Data false with Code 10, while a failed call throws, so callers can tell the two
        /// cases apart.
        /// </summary>
        public bool ValidateUnDepositItem(string SchemeId, string BranchId, string VipId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}SchemeId={1}&BranchId={2}&VipId={3}", "", SchemeId, BranchId, VipId));
            var url = string.Format("{0}/posapi/Retail/ValidateUnDepositItem?SchemeId={1}&BranchId={2}&VipId={3}&sign={4}", baseAddress, SchemeId, BranchId, VipId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// BeginDate and EndDate are plain strings, so whatever format the caller uses is signed
        /// and sent verbatim; the server alone interprets it.
        /// </summary>
        public DataTable GetCashStatistics(string OperId, string BeginDate, string EndDate, string BranchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}OperId={1}&BeginDate={2}&EndDate={3}&BranchId={4}", "", OperId, BeginDate, EndDate, BranchId));
            var url = string.Format("{0}/posapi/Retail/GetCashStatistics?OperId={1}&BeginDate={2}&EndDate={3}&BranchId={4}&sign={5}", baseAddress, OperId, BeginDate, EndDate, BranchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            // Json.NET rebuilds the DataTable from the JSON rows and infers column types from the
            // first row's values. With decimal float handling, fractional amounts become decimal
            // columns.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// BranchIds is one string sent as a single query value. Any separator the caller puts
        /// inside it is passed through and signed unchanged.
        /// </summary>
        public DataTable SelectRetailIndent(string O2OId, string BranchIds)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}O2OId={1}&BranchIds={2}", "", O2OId, BranchIds));
            var url = string.Format("{0}/posapi/Retail/SelectRetailIndent?O2OId={1}&BranchIds={2}&sign={3}", baseAddress, O2OId, BranchIds, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Fetches the entry rows for one sheet id as a DataTable, using the same signed GET and
        /// Code 10 check as the other lookups.
        /// </summary>
        public DataTable SelectRetailIndentEntry(string SheetId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}SheetId={1}", "", SheetId));
            var url = string.Format("{0}/posapi/Retail/SelectRetailIndentEntry?SheetId={1}&sign={2}", baseAddress, SheetId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Returns a DataSet, so several tables can come back in one call. Json.NET maps each
        /// top-level JSON property to a table named after that property.
        /// </summary>
        public DataSet wcf_RetailIndentInfo(string RetailId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}RetailId={1}", "", RetailId));
            var url = string.Format("{0}/posapi/Retail/wcf_RetailIndentInfo?RetailId={1}&sign={2}", baseAddress, RetailId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Same DataSet result as wcf_RetailIndentInfo, but the record is looked up by O2OId
        /// instead of RetailId.
        /// </summary>
        public DataSet RetailIndentO2OInfo(string O2OId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}O2OId={1}", "", O2OId));
            var url = string.Format("{0}/posapi/Retail/RetailIndentO2OInfo?O2OId={1}&sign={2}", baseAddress, O2OId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<DataSet>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Same signed three-parameter GET as the other template lists, returning template picture
        /// entries.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.POSTemplatePicEntity> GetPOSTemplatePicEntityList(int flowId, string key, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", "", flowId, key, branchId));
            var url = string.Format("{0}/posapi/Retail/GetPOSTemplatePicEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", baseAddress, flowId, key, branchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<ElleRio.Api.SyncListResponse<ElleRio.BaseInfo.POSTemplatePicEntity>>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Returns cashier summary rows for an operator, duty time and branch. IsDaySum is the only
        /// non-string query value in this class besides flowId.
        /// </summary>
        public DataTable GetCashierDaysumDate(string OperId, string DutyTime, string BranchId, bool IsDaySum)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            // A bool formats as "True" or "False". With IsDaySum true, the signed text ends in
            // "&IsDaySum=True" and the URL carries the same spelling, so any change to how it is
            // formatted must be made in both strings.
            var sign = SignHelper.Sign(string.Format("{0}OperId={1}&DutyTime={2}&BranchId={3}&IsDaySum={4}", "", OperId, DutyTime, BranchId, IsDaySum));
            var url = string.Format("{0}/posapi/Retail/GetCashierDaysumDate?OperId={1}&DutyTime={2}&BranchId={3}&IsDaySum={4}&sign={5}", baseAddress, OperId, DutyTime, BranchId, IsDaySum, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Encrypts every value of the caller's dictionary in place, then POSTs the dictionary as a
        /// JSON object. Because the caller's instance is changed, passing the same dictionary twice
        /// sends values that have been encrypted twice.
        /// </summary>
        public DataTable GetTableBySql(Dictionary<string, string> request)
        {
            // ElementAt restarts an enumeration on each pass, and only existing keys are
            // reassigned. The loop therefore never adds or removes entries while walking the
            // dictionary, and an empty dictionary is posted as "{}".
            for (int i = 0; i < request.Count; i++)
            {
                var item = request.ElementAt(i);
                // Each value goes through StreamUtil.Encrypt with the fixed key string shown. The
                // dictionary keys are sent in plain text.
                request[item.Key] = StreamUtil.Encrypt(item.Value, "CHANGEME");
            }
            string baseAddress = ClientGlobal.BaseAddress;
            // This endpoint takes no sign, so the JSON body is the whole payload.
            var url = baseAddress + "/posapi/Sheet/GetTableBySql";
            var postdata = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, postdata, 30000);
            // Deserialized without the decimal setting, so fractional numbers in the returned
            // table use Json.NET's default double handling.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Returns the server's flag for deleting the sheet identified by type and id. Only a code
        /// other than 10 raises an exception; a false flag does not.
        /// </summary>
        public bool DeletePosSheetInfo(string sheetType, string SheetId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}sheetType={1}&SheetId={2}", "", sheetType, SheetId));
            var url = string.Format("{0}/posapi/Sheet/DeletePosSheetInfo?sheetType={1}&SheetId={2}&sign={3}", baseAddress, sheetType, SheetId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Asks the server for a sheet number for the given sheet type and operating branch, and
        /// returns the string exactly as it was sent.
        /// </summary>
        public string GetSheetNo(string sheetType, string OperBranchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}sheetType={1}&OperBranchId={2}", "", sheetType, OperBranchId));
            var url = string.Format("{0}/posapi/Sheet/GetSheetNo?sheetType={1}&OperBranchId={2}&sign={3}", baseAddress, sheetType, OperBranchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Forwards branch, sheet type and approving operator, and returns the server's
        /// MsgBoolResponse object unchanged.
        /// </summary>
        public MsgBoolResponse HasMuApproveOneLever(string branchId, string sheetType, string approveOper)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}branchId={1}&sheetType={2}&approveOper={3}", "", branchId, sheetType, approveOper));
            var url = string.Format("{0}/posapi/Sheet/HasMuApproveOneLever?branchId={1}&sheetType={2}&approveOper={3}&sign={4}", baseAddress, branchId, sheetType, approveOper, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Serializes the typed request object as the POST body, so the property names Json.NET
        /// writes are the names the server receives.
        /// </summary>
        public DataTable GetVoucherCTTable(GetVoucherCTTableRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var url = baseAddress + "/posapi/Sheet/GetVoucherCTTable";
            var postdata = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, postdata, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Signed GET keyed by voucherId and branchId. For voucherId "V1" and branchId "01", the
        /// signed text is "voucherId=V1&amp;branchId=01".
        /// </summary>
        public DataTable GetStockPretakingItemList(string voucherId, string branchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}voucherId={1}&branchId={2}", "", voucherId, branchId));
            var url = string.Format("{0}/posapi/Sheet/GetStockPretakingItemList?voucherId={1}&branchId={2}&sign={3}", baseAddress, voucherId, branchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Takes the same dictionary shape as GetTableBySql but sends the values as given, without
        /// encrypting them or altering the caller's dictionary.
        /// </summary>
        public DataTable GetVoucherTable(Dictionary<string, string> request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var url = baseAddress + "/posapi/Sheet/GetVoucherTable";
            var postdata = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, postdata, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Forwards sheet type and voucher id, and returns the server's MsgBoolResponse as
        /// deserialized.
        /// </summary>
        public MsgBoolResponse IsPosVoucherHasQuote(string sheetType, string voucherId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}sheetType={1}&voucherId={2}", "", sheetType, voucherId));
            var url = string.Format("{0}/posapi/Sheet/IsPosVoucherHasQuote?sheetType={1}&voucherId={2}&sign={3}", baseAddress, sheetType, voucherId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Signed GET with only sheetId; the result is the server's MsgBoolResponse for that sheet.
        /// </summary>
        public MsgBoolResponse GetRedStateFlag(string sheetId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}sheetId={1}", "", sheetId));
            var url = string.Format("{0}/posapi/Sheet/GetRedStateFlag?sheetId={1}&sign={2}", baseAddress, sheetId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Forwards table, voucherId and SheetId as signed query values and returns the server's
        /// bool.
        /// </summary>
        public bool ExistsVoucherId(string table, string voucherId, string SheetId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}table={1}&voucherId={2}&SheetId={3}", "", table, voucherId, SheetId));
            var url = string.Format("{0}/posapi/Sheet/ExistsVoucherId?table={1}&voucherId={2}&SheetId={3}&sign={4}", baseAddress, table, voucherId, SheetId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Posts the delivery receiving request as JSON and returns the server's bool. A code other
        /// than 10 throws before Data is read.
        /// </summary>
        public bool SaveAndApproveDeliveryReceiving(SaveAndApproveDeliveryReceivingRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var url = baseAddress + "/posapi/Sheet/SaveAndApproveDeliveryReceiving";
            var postdata = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, postdata, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Same unsigned POST pattern, sending the returning request to its own endpoint.
        /// </summary>
        public bool SaveAndApproveDeliveryReturning(SaveAndApproveDeliveryReturningRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var url = baseAddress + "/posapi/Sheet/SaveAndApproveDeliveryReturning";
            var postdata = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, postdata, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Posts a SaveAndApproveDeliveryReBackRequest to the SaveAndApproveDeliveryReturnRequest
        /// endpoint and returns the server's bool.
        /// </summary>
        public bool SaveAndApproveDeliveryReturnRequest(SaveAndApproveDeliveryReBackRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var url = baseAddress + "/posapi/Sheet/SaveAndApproveDeliveryReturnRequest";
            var postdata = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, postdata, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Signed GET with only BranchId, returning the server's bool for that branch.
        /// </summary>
        public bool WcfIsExistsNoUseSheet(string BranchId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}BranchId={1}", "", BranchId));
            var url = string.Format("{0}/posapi/Sheet/WcfIsExistsNoUseSheet?BranchId={1}&sign={2}", baseAddress, BranchId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Data is typed as double, so Json.NET reads the number straight into a double. The
        /// decimal setting therefore adds no precision to this amount.
        /// </summary>
        public double GetAlliedShopSheetNeedPayAmt(string banchId, string operId)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}banchId={1}&operId={2}", "", banchId, operId));
            var url = string.Format("{0}/posapi/Sheet/GetAlliedShopSheetNeedPayAmt?banchId={1}&operId={2}&sign={3}", baseAddress, banchId, operId, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<double>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Posts the enquiry request and returns the amount as a double. No decimal setting is
        /// applied on this path.
        /// </summary>
        public double GetDeliveryAmtByList(SheetEnquiryRequest request)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var url = baseAddress + "/posapi/Sheet/GetDeliveryAmtByList";
            var postdata = JsonConvert.SerializeObject(request);
            var result = HttpUtility.Post(url, postdata, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<double>>(result);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
        /// <summary>
        /// Mode, like the two dates, is a free string that is signed and sent as given. The server
        /// decides which values it accepts.
        /// </summary>
        public DataTable GetAutoReplementList(string BranchId, string Mode, string BeginDate, string EndDate)
        {
            string baseAddress = ClientGlobal.BaseAddress;
            var sign = SignHelper.Sign(string.Format("{0}BranchId={1}&Mode={2}&BeginDate={3}&EndDate={4}", "", BranchId, Mode, BeginDate, EndDate));
            var url = string.Format("{0}/posapi/Sheet/GetAutoReplementList?BranchId={1}&Mode={2}&BeginDate={3}&EndDate={4}&sign={5}", baseAddress, BranchId, Mode, BeginDate, EndDate, sign);

            var result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, setting);
            if (response.Code != 10)
            {
                throw new Exception(response.Message);
            }
            return response.Data;
        }
    }
}
