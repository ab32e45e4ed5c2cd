/*
 * Wraps remote POS service endpoints as synchronous methods on ClientApi. Each method builds a
 * request against ClientGlobal.BaseAddress, sends it through HttpUtility and unwraps an
 * ApiResponse envelope. Query-style calls use HttpUtility.Get and append a sign computed by
 * SignHelper.Sign over ClientGlobal.SecretKey followed by the same name=value pairs placed in the
 * URL. Body-style calls serialize the request object to JSON with Newtonsoft.Json and use
 * HttpUtility.Post without a sign. Every method compares the envelope's Code with (int)ApiCode.成功,
 * throws a plain Exception carrying the envelope's Message on any other code, and otherwise
 * returns Data unchanged. No state is kept between calls; ClientGlobal.BaseAddress and
 * ClientGlobal.SecretKey are read on every call, so they must be set before the first one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CybeLix;
using ElleRio.Api;
using Quanerel.Core;
using ElleRio.Result;
using ElleRio;

namespace CybeLix.Client
{
    public partial class ClientApi
    {
        /// <summary>
        /// 获取有效半径内的门店数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public List<ElleRio.BaseInfo.BranchEntity> GetBranchEntityListByAround(GetBranchResponse request)
        {
            // The base address is read on each call rather than cached, so a change to
            // ClientGlobal.BaseAddress takes effect on the next request. The request object
            // becomes the JSON body, and this POST path adds no sign.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Branch/GetBranchEntityListByAround";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            // The 30000 passed here is the timeout argument used by most calls in this file; only
            // GetFirstTranToXml and GetFirstTranToJson pass 1000 * 100, that is 100000.
            string content = HttpUtility.Post(api, body, 30000);
            // No serializer settings are passed, so Newtonsoft's default double parsing applies
            // and the typed BranchEntity properties decide the final numeric types. If content is
            // empty or the literal null, the deserialized response is null, and the Code check
            // below throws a NullReferenceException instead of reporting the server message.
            ApiResponse<List<ElleRio.BaseInfo.BranchEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.BaseInfo.BranchEntity>>>(content);
            // Any code other than (int)ApiCode.成功 becomes an Exception whose message is the
            // server's Message text. Data is ignored in that case, so the caller gets no list at
            // all rather than a partial one.
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            // On success Data is returned exactly as deserialized, and it is null if the envelope
            // carries no data field.
            return response.Data;
        }
        /// <summary>
        /// 获取零售门店
        /// </summary>
        /// <returns></returns>
        public DataTable GetRetailBranch()
        {
            // This endpoint has no query parameters, so the signed text is the secret key alone,
            // formatted through "{0}".
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}", ClientGlobal.SecretKey));
            string api = string.Format("{0}/posapi/Branch/GetRetailBranch?&sign={1}", uri, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            // FloatParseHandling.Decimal makes Newtonsoft read JSON numbers that have a fraction
            // as decimal instead of double wherever the target type does not fix the type. This
            // matters for DataTable, whose converter infers column types from the values it reads.
            // For example, a value of 12.30 arrives in a decimal column rather than a double one.
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            // The settings are passed to DeserializeObject so the decimal handling applies to the
            // whole envelope, including the table in Data.
            ApiResponse<DataTable> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<DataTable>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Posts the SavePosRequest as JSON and returns the SavePosResponse found in Data. Like the
        /// other POST calls here, it sends no sign and uses default float parsing.
        /// </summary>
        public SavePosResponse SavePos(SavePosRequest request)
        {
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Branch/SavePos";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            ApiResponse<SavePosResponse> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SavePosResponse>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Signed GET. The signed text is the secret key immediately followed by
        /// BranchId={BranchId}&amp;LoginIp={LoginIp}, which are the same pairs, in the same order,
        /// as the query string without the sign. With BranchId 001, the text after the key begins
        /// BranchId=001&amp;LoginIp=.
        /// </summary>
        public string SearchPos(string BranchId, string LoginIp)
        {
            string uri = ClientGlobal.BaseAddress;
            // The signed text and the URL are built from the same arguments by matching
            // string.Format placeholders. Renaming or reordering a parameter in only one of the
            // two strings makes the sign cover different text than the query carries.
            string sign = SignHelper.Sign(string.Format("{0}BranchId={1}&LoginIp={2}", ClientGlobal.SecretKey, BranchId, LoginIp));
            string api = string.Format("{0}/posapi/Branch/SearchPos?BranchId={1}&LoginIp={2}&sign={3}", uri, BranchId, LoginIp, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            // Data is typed as string, and the string the server returns is passed back to the
            // caller unchanged.
            ApiResponse<string> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<string>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取配送单需要配送的门店
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public DataTable GetDCBranchListByParam(GetBranchSearchResponse request)
        {
            // This DataTable is deserialized without the decimal setting used by the GET calls, so
            // columns with fractional values are inferred as double rather than decimal.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Branch/GetDCBranchListByParam";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            ApiResponse<DataTable> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<DataTable>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// flowId, key and branchId go into both the signed text and the query, in that order, and
        /// Data comes back as a SyncListResponse of BranchEntity. For example, flowId 0, key k and
        /// branchId B1 give flowId=0&amp;key=k&amp;branchId=B1 after the secret key.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.BranchEntity> GetBranchEntityList(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            // flowId is an int and is rendered by string.Format the same way in both strings, so
            // the signed value and the sent value match.
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/Branch/GetBranchEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.BaseInfo.BranchEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.BranchEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取生效的推荐方案
        /// </summary>
        /// <returns></returns>
        public List<ElleRio.Sheet.RecommendPackageEntity> GetEffectRecommendPackage(string branchId)
        {
            // The sign covers the secret key plus branchId={branchId}, which matches the single
            // query parameter that precedes sign.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}branchId={1}", ClientGlobal.SecretKey, branchId));
            string api = string.Format("{0}/posapi/Branch/GetEffectRecommendPackage?branchId={1}&sign={2}", uri, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<List<ElleRio.Sheet.RecommendPackageEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Sheet.RecommendPackageEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Uses the same flowId/key/branchId signing and query layout as GetBranchEntityList, but
        /// against the RecommendPackageEntity endpoint. The values are not checked: a null key or
        /// branchId is formatted by string.Format as an empty segment, such as key=&amp;branchId=,
        /// in both strings.
        /// </summary>
        public SyncListResponse<ElleRio.Sheet.RecommendPackageEntity> GetRecommendPackageEntity(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/Branch/GetRecommendPackageEntity?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.Sheet.RecommendPackageEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.Sheet.RecommendPackageEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Shares the three-parameter layout; only the endpoint path and the entity type in
        /// SyncListResponse differ from the other sync calls. A change to that layout therefore has
        /// to be repeated in each of them.
        /// </summary>
        public SyncListResponse<ElleRio.Sheet.BranchManageScopeEntity> GetBranchManageScopeEntity(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/Branch/GetBranchManageScopeEntity?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.Sheet.BranchManageScopeEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.Sheet.BranchManageScopeEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Uses the same three-parameter signed query as GetBranchManageScopeEntity. The
        /// deserialized SyncListResponse is returned as is, including null when Data is absent.
        /// </summary>
        public SyncListResponse<ElleRio.Sheet.BranchManageScopeEntryEntity> GetBranchManageScopeEntryEntity(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/Branch/GetBranchManageScopeEntryEntity?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.Sheet.BranchManageScopeEntryEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.Sheet.BranchManageScopeEntryEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取调拨相关门店
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public DataTable GetTransferBranch(GetTransferBranchResponse request)
        {
            // POST with the request as JSON. The DataTable result uses default float parsing,
            // unlike the GET methods that return DataTable, such as GetRetailBranch and
            // GetGiftCertificateEntity.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Branch/GetTransferBranch";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            ApiResponse<DataTable> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<DataTable>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取现在礼票的最大值
        /// </summary>
        /// <returns></returns>
        public string NowMaxGiftId(string sysId, string posId, string nowDate)
        {
            // All three values, including nowDate, are strings passed through unchanged, so
            // whatever date text the caller supplies is exactly what is signed and sent. The
            // reply's Data is returned as a string without being parsed.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}sysId={1}&posId={2}&nowDate={3}", ClientGlobal.SecretKey, sysId, posId, nowDate));
            // This endpoint sits under /posapi/GiftTicket rather than /posapi/Branch, but signing
            // follows the same rule of secret key followed by the query pairs.
            string api = string.Format("{0}/posapi/GiftTicket/NowMaxGiftId?sysId={1}&posId={2}&nowDate={3}&sign={4}", uri, sysId, posId, nowDate, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<string> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<string>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 生成礼票表以及发售券时插入零售表
        /// </summary>
        public bool saveGiftTicketActivityEntry(List<PromotionGiftEntity> request, List<ElleRio.Sheet.RetailEntryEntity> retailEntityList = null, string operBranchId = "")
        {
            // The three arguments are wrapped in one SaveGiftTicketActivityEntryRequest, so they
            // travel together as a single JSON body.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/GiftTicket/saveGiftTicketActivityEntry";
            // A null retailEntityList is replaced by an empty list, so the body always carries a
            // list for RetailEntityList rather than null. operBranchId is copied as given.
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(new SaveGiftTicketActivityEntryRequest { Request = request, RetailEntityList = retailEntityList ?? new List<ElleRio.Sheet.RetailEntryEntity>(), OperBranchId = operBranchId });

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            // Data is the bool the server returns. A missing Data leaves it false, while a
            // non-success Code throws before Data is read.
            ApiResponse<bool> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<bool>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取礼票明细数据
        /// </summary>
        /// <param name="GiftCardNo">卡号</param>
        /// <param name="GiftTicketType">礼票名称</param>
        /// <returns></returns>
        public DataTable GetGiftCertificateEntity(string GiftCardNo, string GiftTicketType)
        {
            // Signs GiftCardNo and then GiftTicketType after the secret key. The DataTable in Data
            // is read with decimal float handling, so columns with fractional values are inferred
            // as decimal.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}GiftCardNo={1}&GiftTicketType={2}", ClientGlobal.SecretKey, GiftCardNo, GiftTicketType));
            string api = string.Format("{0}/posapi/GiftTicket/GetGiftCertificateEntity?GiftCardNo={1}&GiftTicketType={2}&sign={3}", uri, GiftCardNo, GiftTicketType, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<DataTable> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<DataTable>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 查询会员可抵用的礼票装换成kmpos许用的格式
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        public List<GiftTicketClsEntity> GetGiftTicket(string VipId, string BranchId)
        {
            // VipId and then BranchId form the signed suffix VipId={VipId}&BranchId={BranchId}.
            // The returned list is whatever the envelope carries, which may be empty or null.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}VipId={1}&BranchId={2}", ClientGlobal.SecretKey, VipId, BranchId));
            string api = string.Format("{0}/posapi/GiftTicket/GetGiftTicket?VipId={1}&BranchId={2}&sign={3}", uri, VipId, BranchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<List<GiftTicketClsEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<List<GiftTicketClsEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Sync call for GiftTicketClsEntity under /posapi/GiftTicket. It uses the same flowId,
        /// key, branchId signing order as the branch and item sync calls.
        /// </summary>
        public SyncListResponse<GiftTicketClsEntity> GetGiftTicketClsEntityList(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/GiftTicket/GetGiftTicketClsEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<GiftTicketClsEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<GiftTicketClsEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取智能识别菜品数据
        /// </summary>
        /// <param name="branchId">门店Id</param>
        /// <returns></returns>
        public List<ElleRio.BaseInfo.ObnoRioAIRecognitionItem> GetObnoRioAIItem(string branchId)
        {
            // branchId is the only signed parameter. The result list is deserialized into
            // ObnoRioAIRecognitionItem objects from an endpoint under /posapi/Item.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}branchId={1}", ClientGlobal.SecretKey, branchId));
            string api = string.Format("{0}/posapi/Item/GetObnoRioAIItem?branchId={1}&sign={2}", uri, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<List<ElleRio.BaseInfo.ObnoRioAIRecognitionItem>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.BaseInfo.ObnoRioAIRecognitionItem>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        #region 一键生鲜接口

        /// <summary>
        /// 购物车一键生鲜接口（TOP10）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public DataSet GetFirstTranToXml(GetFirstTranToXmlRequest request) {
            // Sends the request as JSON and expects Data to be an object that Newtonsoft's DataSet
            // converter can read: one property per table, each holding an array of row objects.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Item/GetFirstTranToXml";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            // This call and GetFirstTranToJson pass 1000 * 100, i.e. 100000, as the timeout
            // argument, more than three times the 30000 used elsewhere in the file.
            string content = CybeLix.HttpUtility.Post(api, body, 1000 * 100);
            ApiResponse<DataSet> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<DataSet>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 通用接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string GetFirstTranToJson(GetFirstTranToJsonRequest request) {
            // The endpoint path is not fixed. It comes from request.RequestApi and is joined to
            // the base address with no separator, so it needs its own leading slash, as in
            // /posapi/Item/GetFirstTranToXml. A null RequestApi leaves only the base address as
            // the URL.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + request.RequestApi;
            // The whole request, RequestApi included, is serialized as the body, so the path also
            // travels inside the JSON.
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 1000 * 100);
            // Data is deserialized as a string and returned raw; any structured content inside it
            // is left for the caller to parse.
            ApiResponse<string> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<string>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取门店商品实时库存
        /// </summary>
        /// <param name="ItemId">商品编码</param>
        /// <param name="BranchId">门店Id</param>
        /// <returns></returns>
        public double GetBranchStockNum(string ItemId, string BranchId)
        {
            // Signed with ItemId and then BranchId. Data is deserialized as double, so a missing
            // Data yields 0, the same value as a reported stock of zero.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}ItemId={1}&BranchId={2}", ClientGlobal.SecretKey, ItemId, BranchId));
            string api = string.Format("{0}/posapi/Item/GetBranchStockNum?ItemId={1}&BranchId={2}&sign={3}", uri, ItemId, BranchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<double> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<double>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取门店商品配置最大询价数
        /// </summary>
        /// <param name="ItemId">商品编码</param>
        /// <param name="BranchId">门店Id</param>
        /// <returns></returns>
        public double GetPosItemMaxEnquiryQty(string ItemId, string BranchId)
        {
            // Uses the same ItemId/BranchId signing and double result as GetBranchStockNum; only
            // the endpoint differs. Because the target type is double, the decimal float setting
            // does not change the returned type.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}ItemId={1}&BranchId={2}", ClientGlobal.SecretKey, ItemId, BranchId));
            string api = string.Format("{0}/posapi/Item/GetPosItemMaxEnquiryQty?ItemId={1}&BranchId={2}&sign={3}", uri, ItemId, BranchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<double> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<double>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取商品货架编码
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public string GetBranchItemShelfName(string ItemId, string BranchId)
        {
            // Uses the same signed ItemId/BranchId query. The shelf text comes back as the
            // envelope's string Data and is null when the server sends none.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}ItemId={1}&BranchId={2}", ClientGlobal.SecretKey, ItemId, BranchId));
            string api = string.Format("{0}/posapi/Item/GetBranchItemShelfName?ItemId={1}&BranchId={2}&sign={3}", uri, ItemId, BranchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<string> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<string>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 菜品验收接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public bool ItemReceive(ItemReceiveRequest request)
        {
            // Posts the ItemReceiveRequest without a sign and returns the server's bool. A false
            // Data is returned normally; only a non-success Code throws.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Item/ItemReceive";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            ApiResponse<bool> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<bool>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 获取菜品近九天数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public List<ElleRio.Stock.StockEntity> GetStockEntity(GetStockEntityResponse request)
        {
            // POSTs the request as JSON. The list of StockEntity is read with default double
            // parsing, and the typed properties on StockEntity decide the numeric types.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Item/GetStockEntity";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            ApiResponse<List<ElleRio.Stock.StockEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<List<ElleRio.Stock.StockEntity>>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 保存生鲜菜品新品
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public MsgBoolResponse SaveNewItemApplyEntity(ElleRio.BaseInfo.NewItemApplyEntity request)
        {
            // Posts the NewItemApplyEntity itself as the body, not a wrapper. The MsgBoolResponse
            // in Data is returned without its contents being examined, so a rejection reported
            // only inside it does not throw here.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Item/SaveNewItemApplyEntity";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            ApiResponse<MsgBoolResponse> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 单个菜品查库存接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public GetBulkItemStocktInfoResponse GetBulkItemStocktInfo(GetBulkItemStocktInfoRequest request)
        {
            // A single POST returning GetBulkItemStocktInfoResponse. Like the other POSTs in this
            // file, it has no sign and passes the 30000 timeout argument.
            string uri = ClientGlobal.BaseAddress;
            string api = uri + "/posapi/Item/GetBulkItemStocktInfo";
            string body = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            string content = CybeLix.HttpUtility.Post(api, body, 30000);
            ApiResponse<GetBulkItemStocktInfoResponse> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<GetBulkItemStocktInfoResponse>>(content);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// 根据供应商Id获取询价菜品
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public List<string> GetItemBySupplierId(string SupplierId) {
            // SupplierId is the one signed parameter. Data is a list of strings and is returned
            // unchanged, or as null when absent.
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}SupplierId={1}", ClientGlobal.SecretKey, SupplierId));
            string api = string.Format("{0}/posapi/Item/GetItemBySupplierId?SupplierId={1}&sign={2}", uri, SupplierId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<List<string>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<List<string>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        #endregion

        #region 同步商品相关Service

        /// <summary>
        /// The four item sync calls that follow share one shape. Each signs the secret key followed
        /// by flowId={flowId}&amp;key={key}&amp;branchId={branchId}, sends a GET to /posapi/Item
        /// plus its endpoint name with the same pairs and the sign, and returns a SyncListResponse
        /// typed by the entity.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.ItemEntity> GetItemEntityList(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            // The parameter order in this URL matches the signed text; keep the two in step if a
            // parameter is added or removed.
            string api = string.Format("{0}/posapi/Item/GetItemEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Per-branch item variant of the shared sync shape. Its SyncListResponse carries
        /// ItemBranchEntity, read with decimal float handling.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.ItemBranchEntity> GetItemBranchEntityList(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/Item/GetItemBranchEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemBranchEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemBranchEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Barcode variant of the shared sync shape. Only the endpoint name and the
        /// ItemBarcodeEntity type differ from GetItemEntityList.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.ItemBarcodeEntity> GetItemBarcodeEntityList(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/Item/GetItemBarcodeEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemBarcodeEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemBarcodeEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }

        /// <summary>
        /// Barcode-unit variant of the shared sync shape. As in the other calls, a non-success Code
        /// throws with the server's Message and nothing from Data is returned.
        /// </summary>
        public SyncListResponse<ElleRio.BaseInfo.ItemBarcodeUnitEntity> GetItemBarcodeUnitEntityList(int flowId, string key, string branchId)
        {
            string uri = ClientGlobal.BaseAddress;
            string sign = SignHelper.Sign(string.Format("{0}flowId={1}&key={2}&branchId={3}", ClientGlobal.SecretKey, flowId, key, branchId));
            string api = string.Format("{0}/posapi/Item/GetItemBarcodeUnitEntityList?flowId={1}&key={2}&branchId={3}&sign={4}", uri, flowId, key, branchId, sign);

            string content = CybeLix.HttpUtility.Get(api, 30000);
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
            settings.FloatParseHandling = Newtonsoft.Json.FloatParseHandling.Decimal;
            ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemBarcodeUnitEntity>> response = Newtonsoft.Json.JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<ElleRio.BaseInfo.ItemBarcodeUnitEntity>>>(content, settings);
            if (response.Code != (int)ApiCode.成功)
                throw new Exception(response.Message);
            return response.Data;
        }
        #endregion
    }
}
