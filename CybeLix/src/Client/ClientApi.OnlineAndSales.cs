/*
 * Calls the server's POS endpoints for online orders, cashiers, payments, promotions and retail
 * sales, one method per endpoint, and every method takes the same path. A GET method builds its
 * query pairs, signs them with SignHelper, adds the result as the sign parameter to a URL under
 * ClientGlobal.BaseAddress, and calls HttpUtility.Get. A POST method serializes its request object
 * as the JSON body and sends no sign. Each reply is read as ApiResponse<T>; any code other than
 * ApiCode.成功 is thrown as a plain Exception carrying the server's message, and otherwise Data is
 * returned. The only state the methods share is ClientGlobal.BaseAddress, and they need no call
 * order.
 */
using ElleRio;
using ElleRio.Api;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Result;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;

namespace CybeLix.Client
{
    public partial class ClientApi
    {

        #region 联机商品申请
        /// <summary>
        /// 根据ID删除单据数据
        /// </summary>
        /// <returns></returns>
        public MsgBoolResponse DeleteNewItemApplyEntity(string flowId)
        {
            // The base address is read again on each call, so a change to ClientGlobal.BaseAddress
            // takes effect from the next request.
            string url = ClientGlobal.BaseAddress;
            // The signed text repeats the query's name=value pairs with the same names in the same
            // order. A parameter added to the URL must also be added here, and the reverse.
            string key = SignHelper.Sign($"flowId={flowId}");
            url = $"{url}/posapi/Item/DeleteNewItemApplyEntity?flowId={flowId}&sign={key}";
            // The call is synchronous: the caller's thread waits for HttpUtility.Get, which is
            // passed 30000 as its timeout argument.
            string result = HttpUtility.Get(url, 30000);
            // No serializer settings are passed, so MsgBoolResponse is read with Newtonsoft's
            // defaults. A reply that is not valid JSON throws from the deserializer before the
            // code is checked.
            var response = JsonConvert.DeserializeObject<ApiResponse<MsgBoolResponse>>(result);

            // Any code other than success throws a plain System.Exception with the server's text
            // as its message, and Data is not read in that case.
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // Data is returned unchecked, so a success reply that leaves it out gives null.
            return response.Data;
        }

        /// <summary>
        /// 获取售货单集合
        /// </summary>
        /// <returns></returns>
        public List<OnLineDeliveryNote> GetOnLineDeliveryLst(string BranchId, string O2oOrderno, bool isNew)
        {
            string url = ClientGlobal.BaseAddress;
            // isNew is put into the text through bool.ToString, so it is signed and sent as True
            // or False. For example, BranchId 01, O2oOrderno X and isNew true give the signed text
            // BranchId=01&O2oOrderno=X&isNew=True.
            string key = SignHelper.Sign($"BranchId={BranchId}&O2oOrderno={O2oOrderno}&isNew={isNew}");
            url = $"{url}/posapi/Online/GetOnLineDeliveryLst?BranchId={BranchId}&O2oOrderno={O2oOrderno}&isNew={isNew}&sign={key}";
            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            // With Decimal float handling, a JSON number with a fraction is parsed as decimal
            // rather than double wherever the target type leaves the choice to the reader. An
            // amount such as 0.1 then keeps its exact value instead of a binary approximation.
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<List<OnLineDeliveryNote>>>(result, jsonSerialize);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }
            // The list can be empty, or null if the success reply has no Data, so callers that
            // iterate over it should allow for both.
            return response.Data;
        }

        /// <summary>
        /// 获取联机订单集合
        /// </summary>
        /// <returns></returns>
        public List<OnLineOrder> GetOnLineOrderLst(string BranchId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"BranchId={BranchId}");
            // BranchId is the only value sent and signed.
            url = $"{url}/posapi/Online/GetOnLineOrderLst?BranchId={BranchId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // The same decimal reading as in GetOnLineDeliveryLst is applied to each OnLineOrder
            // in the list.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<OnLineOrder>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 改变单据的联机状态（配送/堂食 确认上传服务器）
        /// </summary>
        /// <returns></returns>
        public UpdateOnLineStatusResponse UpdateOnLineStatus(UpdateOnlineStatusRequest request)
        {
            string url = ClientGlobal.BaseAddress;
            url = $"{url}/posapi/Online/UpdateOnLineStatus";
            // A POST endpoint carries the whole request object as JSON in the body and has no sign
            // parameter, so there is no signed text to keep in step here.
            string json = JsonConvert.SerializeObject(request);
            // HttpUtility.Post gets the JSON text and the same 30000 timeout argument that the GET
            // calls use.
            string result = HttpUtility.Post(url, json, 30000);
            // The reply is parsed with default settings, without the Decimal float handling used
            // by the GET queries.
            var response = JsonConvert.DeserializeObject<ApiResponse<UpdateOnLineStatusResponse>>(result);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 获取联机退订单集合
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public List<OnLineOrder> GetOnLineRefundOrderLst(string BranchId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"BranchId={BranchId}");
            // This follows GetOnLineOrderLst exactly except for the endpoint, and refund orders
            // come back in the same OnLineOrder type.
            url = $"{url}/posapi/Online/GetOnLineRefundOrderLst?BranchId={BranchId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<List<OnLineOrder>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 修改联机退订单状态
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public bool updateRefundOnLineStatus(string Ids, string Flag, string BranchMo)
        {
            string url = ClientGlobal.BaseAddress;
            // Ids is signed and sent as one string. Any separators it holds go into both the
            // signed text and the URL exactly as the caller built them.
            string key = SignHelper.Sign($"Ids={Ids}&Flag={Flag}&BranchMo={BranchMo}");
            url = $"{url}/posapi/Online/updateRefundOnLineStatus?Ids={Ids}&Flag={Flag}&BranchMo={BranchMo}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // The bool comes from Data, so a success reply with no Data also gives false.
            return response.Data;
        }

        /// <summary>
        /// 获取线上零售单单
        /// </summary>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public List<OnLineRetailIndent> GetOnLineRetailIndentLst(string BranchId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"BranchId={BranchId}");
            // BranchId is the only signed pair.
            url = $"{url}/posapi/Online/GetOnLineRetailIndentLst?BranchId={BranchId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // Each OnLineRetailIndent is read with decimal parsing for numbers whose type is left
            // open.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<OnLineRetailIndent>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 校验联机自提单单机单是否存在
        /// </summary>
        /// <param name="O2oOrderno"></param>
        /// <returns></returns>
        public bool CheckO2OInfoByPick(string O2oOrderno)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"O2oOrderno={O2oOrderno}");
            // O2oOrderno is both the only query value and the only signed pair.
            url = $"{url}/posapi/Online/CheckO2OInfoByPick?O2oOrderno={O2oOrderno}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // A false result can mean the server answered false, or that it reported success
            // without sending Data.
            return response.Data;
        }

        /// <summary>
        /// 移动端POS获取联机收取待办件数
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="OperDate"></param>
        /// <returns></returns>
        public GetOnLineCountResponse GetOnLineCount(string BranchId, string OperDate)
        {
            string url = ClientGlobal.BaseAddress;
            // OperDate is sent as the caller's string with no formatting here, so the caller
            // decides the date format, and the same text is signed.
            string key = SignHelper.Sign($"BranchId={BranchId}&OperDate={OperDate}");
            url = $"{url}/posapi/Online/GetOnLineCount?BranchId={BranchId}&OperDate={OperDate}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // GetOnLineCountResponse is read with the decimal setting, like the list queries.
            var response = JsonConvert.DeserializeObject<ApiResponse<GetOnLineCountResponse>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 查询线上单据有效性
        /// </summary>
        /// <returns></returns>
        public string GetErrorOnlineStatus(string sheet_no)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"sheet_no={sheet_no}");
            // The name sheet_no, underscore included, is used both in the signed text and in the
            // query.
            url = $"{url}/posapi/Online/GetErrorOnlineStatus?sheet_no={sheet_no}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // The string is returned as the server sent it, and is null if Data is missing.
            return response.Data;
        }

        /// <summary>
        /// 线上退订点击收货前查询该单是否已被操作
        /// </summary>
        /// <returns></returns>
        public bool CheckOnReceiving(string sheet_no)
        {
            string url = ClientGlobal.BaseAddress;
            // The argument is signed and sent under the name o2oId, not sheet_no, because the
            // signed name has to be the same as the query name.
            string key = SignHelper.Sign($"o2oId={sheet_no}");
            url = $"{url}/posapi/Online/CheckOnReceiving?o2oId={sheet_no}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }
        #endregion

        #region 收银员POS

        /// <summary>
        /// 修改收银员密码
        /// </summary>
        /// <returns></returns>
        public int ChangeOperPwd(ChangeOperPwdRequest request)
        {
            string url = ClientGlobal.BaseAddress;
            url = $"{url}/posapi/Operator/ChangeOperPwd";
            // The request goes out in the JSON body rather than the URL, so none of its fields go
            // through SignHelper.
            string json = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, json, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<int>>(result);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // The int Data is returned as it is, and it is 0 when the success reply leaves it out.
            return response.Data;
        }

        /// <summary>
        /// 从内存缓存中获取登录收银员信息
        /// </summary>
        /// <returns></returns>
        public OperatorEntity LoginUserFromInsertCache(string OperId, string BranchId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"OperId={OperId}&BranchId={BranchId}");
            // OperId and BranchId are signed in the same order as they appear in the query.
            url = $"{url}/posapi/Operator/LoginUserFromInsertCache?OperId={OperId}&BranchId={BranchId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<OperatorEntity>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // A success reply can still carry a null OperatorEntity, so callers check for null
            // before they use it.
            return response.Data;
        }

        /// <summary>
        /// 根据微信编号获取收银员信息
        /// </summary>
        /// <returns></returns>
        public OperatorEntity SearchOperatorByWeixinId(string WeixinId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"WeixinId={WeixinId}");
            // WeixinId is the only value sent and signed.
            url = $"{url}/posapi/Operator/SearchOperatorByWeixinId?WeixinId={WeixinId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<OperatorEntity>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 获取合作商业务员
        /// </summary>
        /// <returns></returns>
        public string GetSupplierSalesman(string supplierId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"supplierId={supplierId}");
            // supplierId is the only signed pair, with the same casing as its query name.
            url = $"{url}/posapi/Operator/GetSupplierSalesman?supplierId={supplierId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // The string Data is passed back without being interpreted.
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 跟后台同步收银员数据
        /// </summary>
        /// <returns></returns>
        public SyncListResponse<OperatorEntity> GetOperatorEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            // The parameter named key is used as a query value, so the signature is held in
            // signKey instead. For example, flowId 5, key k and branchId 01 give the signed text
            // flowId=5&key=k&branchId=01.
            string signKey = SignHelper.Sign($"flowId={flowId}&key={key}&branchId={branchId}");
            url = $"{url}/posapi/Operator/GetOperatorEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={signKey}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // The reply is wrapped twice, ApiResponse around SyncListResponse around
            // OperatorEntity, and only the outer code is checked here.
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<OperatorEntity>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 核对收银员账号
        /// </summary>
        /// <param name="OperId"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        public string SelectOperId(string OperId, string Password)
        {
            string url = ClientGlobal.BaseAddress;
            // The password may hold '&', which SignHelper.Sign would split, so the names are given
            // here lower-case in the server's sorted order and the text is hashed whole.
            string key = SignHelper.MD5Encrypt($"operid={OperId}&password={Password}");
            // Both values are escaped for the URL, so a password such as p&q=1 reaches the server
            // as p%26q%3D1 and is not split into extra query pairs. A null value becomes an empty
            // string, the same empty text that a null gives in the signed string.
            url = $"{url}/posapi/Operator/SelectOperId?OperId={Uri.EscapeDataString(OperId ?? "")}&Password={Uri.EscapeDataString(Password ?? "")}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // The server's string answer is returned without being interpreted, and it is null if
            // Data is missing.
            return response.Data;
        }

        /// <summary>
        /// 根据操作权限获取店长店员
        /// </summary>
        /// <returns></returns>
        public List<OperatorEntity> GetAuthOperatorByType(string type, string branchId, string operId)
        {
            string url = ClientGlobal.BaseAddress;
            // type, branchId and operId are signed and sent in that order.
            string key = SignHelper.Sign($"type={type}&branchId={branchId}&operId={operId}");
            url = $"{url}/posapi/Operator/GetAuthOperatorByType?type={type}&branchId={branchId}&operId={operId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // The list of OperatorEntity can be empty, or null if Data is missing.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<OperatorEntity>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }
        #endregion

        #region 销售支付
        /// <summary>
        /// 更新支付信息
        /// </summary>
        /// <returns></returns>
        public bool UpdatePayment(UpdatePaymentRequest request)
        {
            string url = ClientGlobal.BaseAddress;
            url = $"{url}/posapi/Payment/UpdatePayment";
            // The payment update goes out as the serialized request in the POST body, with no
            // signature.
            string json = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, json, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // A success reply without Data gives false, the same as an explicit false from the
            // server.
            return response.Data;
        }

        /// <summary>
        /// 获取支付方式配置(支付方式所有列表)
        /// </summary>
        /// <returns></returns>
        public List<string> GetPosPayMentList()
        {
            string url = ClientGlobal.BaseAddress;
            // There are no parameters, so the signature is computed over empty text and sign is
            // the only value the query carries.
            string key = SignHelper.Sign("");
            url = $"{url}/posapi/Payment/GetPosPayMentList?&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<List<string>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // Each payment method comes back as a plain string.
            return response.Data;
        }

        /// <summary>
        /// 根据条件获取单据支付方式记录
        /// </summary>
        /// <returns></returns>
        public List<RetailPayEntity> GetRetailPayListById(string id)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"id={id}");
            // id is signed and sent under the lower-case name id.
            url = $"{url}/posapi/Payment/GetRetailPayListById?id={id}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // The RetailPayEntity records are read with decimal parsing, so payment amounts whose
            // type is left open are not rounded through double.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<RetailPayEntity>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// Sends flowId, key and branchId, signed in that order, to the payment endpoint and
        /// returns the SyncListResponse of PaymentEntity from Data. It follows
        /// GetOperatorEntityList, including the signKey local that keeps the key parameter apart
        /// from the signature.
        /// </summary>
        public SyncListResponse<PaymentEntity> GetPaymentEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string signKey = SignHelper.Sign($"flowId={flowId}&key={key}&branchId={branchId}");
            // The flowId int is put into the text through int.ToString, so 5 is signed and sent as
            // 5.
            url = $"{url}/posapi/Payment/GetPaymentEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={signKey}";
            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<PaymentEntity>>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }
        #endregion

        #region 销售优惠活动

        /// <summary>
        /// Fetches PromotionEntity records through the same flowId, key and branchId query used by
        /// the payment and operator sync calls, and returns Data wrapped in SyncListResponse.
        /// </summary>
        public SyncListResponse<PromotionEntity> GetPromotionEntity(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string signKey = SignHelper.Sign($"flowId={flowId}&key={key}&branchId={branchId}");
            url = $"{url}/posapi/Promotion/GetPromotionEntity?flowId={flowId}&key={key}&branchId={branchId}&sign={signKey}";
            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // Only the outer ApiResponse code is checked here, and anything inside
            // SyncListResponse is left to the caller.
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<PromotionEntity>>>(result, jsonSerialize);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }
        /// <summary>
        /// Does the same for OverAlllimitEntity records on the promotion endpoint, with identical
        /// signing and error handling.
        /// </summary>
        public SyncListResponse<OverAlllimitEntity> GetOverAlllimitEntityList(int flowId, string key, string branchId)
        {
            string url = ClientGlobal.BaseAddress;
            string signKey = SignHelper.Sign($"flowId={flowId}&key={key}&branchId={branchId}");
            url = $"{url}/posapi/Promotion/GetOverAlllimitEntityList?flowId={flowId}&key={key}&branchId={branchId}&sign={signKey}";
            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // Numbers whose type is left open are read as decimal, as in the other sync queries.
            var response = JsonConvert.DeserializeObject<ApiResponse<SyncListResponse<OverAlllimitEntity>>>(result, jsonSerialize);
            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 查询会员促销次数
        /// </summary>
        /// <returns></returns>
        public int GetVipPromotionLimitedUsedTimes(string PromotionSheetId, string vipId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"PromotionSheetId={PromotionSheetId}&vipId={vipId}");
            // PromotionSheetId and vipId are signed and sent in that order, with their casing kept
            // exactly.
            url = $"{url}/posapi/Promotion/GetVipPromotionLimitedUsedTimes?PromotionSheetId={PromotionSheetId}&vipId={vipId}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<int>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // A missing Data gives 0, which callers cannot tell apart from a count of zero.
            return response.Data;
        }
        #endregion

        #region 销售接口

        /// <summary>
        /// 获取线下订单号
        /// </summary>
        /// <returns></returns>
        public string GetSheetIdService(string key)
        {
            string url = ClientGlobal.BaseAddress;
            // key is a query parameter here as well, so the signature is held in signKey.
            string signKey = SignHelper.Sign($"key={key}");
            url = $"{url}/posapi/Retail/GetSheetIdService?key={key}&sign={signKey}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<string>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // The string Data is returned as the server sent it, and is null if it is missing.
            return response.Data;
        }

        /// <summary>
        /// 上传零售单
        /// </summary>
        /// <returns></returns>
        public InsertRetailEntityResponse InsertRetailEntity(InsertRetailEntityRequest request)
        {
            string url = ClientGlobal.BaseAddress;
            url = $"{url}/posapi/Retail/InsertRetailEntity";
            // The retail request is sent whole as JSON in the body, and the response type carries
            // whatever the server sends back for the upload.
            string json = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, json, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<InsertRetailEntityResponse>>(result);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // Only the code is checked, so a success reply without Data gives null.
            return response.Data;
        }

        /// <summary>
        /// 上传停车优惠券销售流水
        /// </summary>
        /// <returns></returns>
        public InsertCouponRetailResponse InsertCouponRetail(CouponRetailEntity request)
        {
            string url = ClientGlobal.BaseAddress;
            url = $"{url}/posapi/Retail/InsertCouponRetail";
            // The CouponRetailEntity is serialized as the body, with no signature.
            string json = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, json, 30000);
            var response = JsonConvert.DeserializeObject<ApiResponse<InsertCouponRetailResponse>>(result);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // InsertCouponRetailResponse is read with default settings and passed back as it is.
            return response.Data;
        }

        /// <summary>
        /// 预约交定金
        /// </summary>
        /// <returns></returns>
        public bool UploadDeposit(DepositEntity request)
        {
            string url = ClientGlobal.BaseAddress;
            url = $"{url}/posapi/Retail/UploadDeposit";
            string json = JsonConvert.SerializeObject(request);
            // The deposit entity is posted with the same 30000 timeout argument used by every
            // other call here.
            string result = HttpUtility.Post(url, json, 30000);

            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // The bool from Data is returned, and it is false if the server omits Data on success.
            return response.Data;
        }

        /// <summary>
        /// Fetches data for a SheetId that the server returns as a table. Data is read straight
        /// into a DataTable, so the columns and rows come from the JSON rather than from a type
        /// declared here.
        /// </summary>
        public DataTable GetRetailByDeposit(string SheetId)
        {
            string url = ClientGlobal.BaseAddress;
            string key = SignHelper.Sign($"SheetId={SheetId}");
            url = $"{url}/posapi/Retail/GetRetailByDeposit?SheetId={SheetId}&sign={key}";
            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            // Newtonsoft's DataTable support builds the table from the JSON array in Data, with
            // the Decimal float handling set just above.
            var response = JsonConvert.DeserializeObject<ApiResponse<DataTable>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            return response.Data;
        }

        /// <summary>
        /// 查询日结账是否发生
        /// </summary>
        /// <returns></returns>
        public bool GetCheckAccountFlag(string branchId, string operId, string datetime)
        {
            string url = ClientGlobal.BaseAddress;
            // branchId, operId and datetime are signed and sent in that order, and datetime is
            // used exactly as the caller formatted it.
            string key = SignHelper.Sign($"branchId={branchId}&operId={operId}&datetime={datetime}");
            url = $"{url}/posapi/Retail/GetCheckAccountFlag?branchId={branchId}&operId={operId}&datetime={datetime}&sign={key}";

            string result = HttpUtility.Get(url, 30000);
            JsonSerializerSettings jsonSerialize = new JsonSerializerSettings();
            jsonSerialize.FloatParseHandling = FloatParseHandling.Decimal;
            var response = JsonConvert.DeserializeObject<ApiResponse<bool>>(result, jsonSerialize);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // false comes back both when the server answers false and when a success reply has no
            // Data.
            return response.Data;
        }

        /// <summary>
        /// 上传收款与日结账流水
        /// </summary>
        /// <returns></returns>
        public List<PayAndCheckAccountFlowEntity> InsertPayAndCheckAccountFlowByPos(InsertPayAndCheckAccountFlowByPosRequest request)
        {
            string url = ClientGlobal.BaseAddress;
            url = $"{url}/posapi/Retail/InsertPayAndCheckAccountFlowByPos";
            string json = JsonConvert.SerializeObject(request);
            string result = HttpUtility.Post(url, json, 30000);
            // The reply is parsed with default settings, so numbers whose type is left open are
            // read as double here, unlike in the GET queries.
            var response = JsonConvert.DeserializeObject<ApiResponse<List<PayAndCheckAccountFlowEntity>>>(result);

            if (response.Code != (int)ApiCode.成功)
            {
                throw new Exception(response.Message);
            }

            // The list from the server is passed back as it is, and it is null if Data is missing.
            return response.Data;
        }
        #endregion
    }
}
